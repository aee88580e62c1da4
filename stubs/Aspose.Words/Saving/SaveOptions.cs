// Stand-in for Aspose.Words (a paid document library): the save options; RTF is the one format.
namespace Aspose.Words.Saving
{
    public abstract class SaveOptions
    {
    }

    public class RtfSaveOptions : SaveOptions
    {
    }
}
