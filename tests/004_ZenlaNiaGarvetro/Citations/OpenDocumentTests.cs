using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Citations.OpenDocument;

namespace Garvetro.Tests.Citations
{
    public class OpenDocumentTests
    {
        const string Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0", Text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";

        internal static void WriteOdt(string path, string body)
        {
            var content = "<office:document-content xmlns:office=\"" + Office + "\" xmlns:text=\"" + Text + "\"><office:body><office:text>" + body + "</office:text></office:body></office:document-content>";
            var styles = "<office:document-styles xmlns:office=\"" + Office + "\"><office:styles/></office:document-styles>";
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (var part in new[] { Tuple.Create("mimetype", "application/vnd.oasis.opendocument.text"), Tuple.Create("content.xml", content), Tuple.Create("styles.xml", styles) })
                {
                    zip.PutNextEntry(new ZipEntry(part.Item1));
                    var bytes = System.Text.Encoding.UTF8.GetBytes(part.Item2);
                    zip.Write(bytes, 0, bytes.Length);
                }
            }
        }

        [Fact]
        public void ReadsPlaceholdersInBodyAndFootnotesAndWritesTheDocumentBack()
        {
            var path = Path.Combine(Path.GetTempPath(), "odt-" + Guid.NewGuid().ToString("N") + ".odt");
            var target = path + ".out.odt";
            WriteOdt(path, "<text:p>As <text:span>shown {Miller</text:span> 2019} here.<text:note text:note-class=\"footnote\"><text:note-citation>1</text:note-citation><text:note-body><text:p>{#2}</text:p></text:note-body></text:note></text:p>");
            try
            {
                using (var document = new OpenDocumentDoc())
                {
                    document.ReadFile(path);
                    var placeholders = document.GetRange().FindPlaceholders();
                    Assert.Single(placeholders);
                    Assert.Equal("{Miller 2019}", placeholders[0].Text);
                    Assert.Equal("{#2}", ((IStoryRange)document.Footnotes[0]).Range.FindPlaceholders()[0].Text);

                    placeholders[0].Text = "(Miller 2019)";
                    document.Save(target);
                }

                using (var zip = new ZipFile(target))
                using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry("content.xml"))))
                {
                    var xml = new System.Xml.XmlDocument();
                    xml.LoadXml(reader.ReadToEnd());
                    Assert.Equal("As shown (Miller 2019) here.1{#2}", xml.DocumentElement.InnerText);
                    Assert.DoesNotContain("garvetro-range-id", xml.OuterXml);
                }
            }
            finally
            {
                File.Delete(path);
                File.Delete(target);
            }
        }
    }
}
