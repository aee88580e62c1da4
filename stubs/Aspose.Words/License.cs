// Stand-in for Aspose.Words (a paid document library): its licence. The stand-in has no evaluation
// limits, so a licence changes nothing; none ships with the program.
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        /// <summary>
        /// Reads the licence from the stream; a missing licence (null) leaves the library as it is.
        /// </summary>
        public void SetLicense(Stream stream)
        {
            if (stream == null) return;
            using (var reader = new StreamReader(stream)) reader.ReadToEnd();
        }
    }
}
