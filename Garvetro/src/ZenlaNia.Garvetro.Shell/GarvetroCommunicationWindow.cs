using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The hidden window titled "GarvetroCommunicationWindow": the pickers (browser, PDF reader) look it up by its title to
	/// see that the desktop program runs, and <see cref="PickerBridge"/> hands it their requests (<see cref="PerformMessage(PickerActionType, string, IntPtr)"/>),
	/// which it carries out on its own (the program's) thread in the active project.
	/// </summary>
	internal partial class GarvetroCommunicationWindow : Form
	{
		const string FormatPrefix = "ImportFormat:";
		static GarvetroCommunicationWindow _window;
		Reference _lastReference;

		GarvetroCommunicationWindow()
		{
			Text = "GarvetroCommunicationWindow";
			ShowInTaskbar = false;
		}

		/// <summary>Opens the window (never shown) on the calling thread, which must run the program's message loop.</summary>
		internal static void Open()
		{
			if (_window != null) return;
			_window = new GarvetroCommunicationWindow();
			_window.CreateHandle();
		}

		internal static void CloseWindow()
		{
			_window?.Dispose();
			_window = null;
		}

		/// <summary>A request of the PDF reader's picker: <paramref name="message"/> is the registered window message that it names.</summary>
		internal static void PerformMessage(uint message, string content, IntPtr clientId)
		{
			if (message == NativeMethods.RegisterWindowMessage("PickerTitleDataMessage")) PerformMessage(PickerActionType.AddReferenceTitleData, content, clientId);
			else if (message == NativeMethods.RegisterWindowMessage("PickerImportMessage") || message == NativeMethods.RegisterWindowMessage("PickerHunterImportMessage")) PerformMessage(PickerActionType.Import, content, clientId);
			else throw new NotSupportedException("The picker's message " + message + " is not known.");
		}

		/// <summary>
		/// A picker's request with its text: Import (a first line "ImportFormat: html" for a web page, "xml" for the picker's
		/// reference records, else the name of the transformer that reads the rest, e.g. RIS) or AddReferenceTitleData (a
		/// first line naming the field: Abstract, TableOfContents, Keywords, QuotationText, or for an image in base64
		/// QuotationImage, CoverFilePath) into the reference that the picker made last.
		/// </summary>
		internal static void PerformMessage(PickerActionType action, string content, IntPtr clientId)
		{
			var window = _window ?? throw new InvalidOperationException("The communication window is not open.");
			window.Invoke((MethodInvoker)(() => window.Perform(action, content ?? string.Empty)));
		}

		void Perform(PickerActionType action, string content)
		{
			var project = Program.ActiveProjectShell?.Project ?? throw new InvalidOperationException("No project is open for the picker's " + action + ".");
			var lines = content.Split(new[] { "\r\n" }, 2, StringSplitOptions.None);
			var first = lines[0].Trim();
			var rest = lines.Length > 1 ? lines[1] : string.Empty;

			switch (action)
			{
				case PickerActionType.Import:
					// The picker's references go into a project of the import's own; the user reviews them in the import form and
					// accepts them into the open project (AcceptImportDialog). Title data then goes to the last one accepted.
					var import = new Project { Name = project.Name };
					var format = first.StartsWith(FormatPrefix, StringComparison.OrdinalIgnoreCase) ? first.Substring(FormatPrefix.Length).Trim() : string.Empty;
					if (format.Length == 0) rest = content;
					if (format.Equals("html", StringComparison.OrdinalIgnoreCase)) ImportWebPage(import, rest);
					else if (format.Equals("xml", StringComparison.OrdinalIgnoreCase)) ImportXml(import, rest);
					else
					{
						Reference imported = null;
						ImportText(import, format, rest, ref imported);
						if (imported == null) throw new NotSupportedException("The picker's import (" + format + ") gave no reference.");
					}
					var accepted = new System.Collections.Generic.HashSet<Reference>(project.References);
					using (var form = new ImportForm(Program.ActiveProjectShell, import.References))
						form.ShowDialog(Program.ActiveProjectShell.PrimaryMainForm);
					_lastReference = project.References.LastOrDefault(reference => !accepted.Contains(reference));
					break;

				case PickerActionType.AddReferenceTitleData:
					var reference = _lastReference != null && project.References.Contains(_lastReference) ? _lastReference : throw new InvalidOperationException("No reference to add the picker's " + first + " to.");
					AddTitleData(reference, first, rest);
					break;

				default:
					throw new NotSupportedException("The picker's request " + action + " is not known.");
			}
		}

		/// <summary>Imports a text with the transformer named by <paramref name="format"/> (the engine's transformers).</summary>
		partial void ImportText(Project project, string format, string text, ref Reference imported);

		/// <summary>A web page as an internet document: the picker sends its "title: ", "URL: " and "lastModified: " lines.</summary>
		static Reference ImportWebPage(Project project, string page)
		{
			var reference = new Reference(project, ReferenceType.InternetDocument);
			foreach (var line in page.Split('\n'))
			{
				if (line.StartsWith("title: ", StringComparison.Ordinal)) reference.Title = line.Substring(7).Trim();
				else if (line.StartsWith("URL: ", StringComparison.Ordinal)) reference.OnlineAddress = line.Substring(5).Trim();
				else if (line.StartsWith("lastModified: ", StringComparison.Ordinal)) reference.Date = line.Substring(14).Trim();
			}
			reference.AccessDate = DateTime.Today.ToShortDateString();
			return project.References.Add(reference);
		}

		/// <summary>
		/// The picker's reference records (References/Reference, as the catalogue search gave them): the reference type, the
		/// persons as authors, and each element that names a text field of the reference (Title, Year, Isbn, Doi...).
		/// </summary>
		static Reference ImportXml(Project project, string xml)
		{
			Reference last = null;
			foreach (var record in XDocument.Parse(xml).Root.Elements("Reference"))
			{
				var reference = new Reference(project, ReferenceType.GetReferenceType((string)record.Element("ReferenceTypeId")));
				foreach (var element in record.Elements())
				{
					if (element.Name.LocalName == "Persons")
					{
						foreach (var person in element.Elements("Person"))
							reference.Authors.Add(new Person(project, (string)person.Element("LastName"), (string)person.Element("FirstName")));
						continue;
					}
					if (element.HasElements || element.Name.LocalName == "Id" || element.Name.LocalName == "ReferenceTypeId") continue;
					var property = typeof(Reference).GetProperty(element.Name.LocalName, BindingFlags.Public | BindingFlags.Instance);
					if (property?.CanWrite != true) continue;
					if (property.PropertyType == typeof(string)) property.SetValue(reference, element.Value);
					else if (property.PropertyType == typeof(Isbn)) property.SetValue(reference, new Isbn(element.Value));
				}
				last = project.References.Add(reference);
			}
			return last ?? throw new InvalidDataException("The picker's records hold no reference.");
		}

		/// <summary>The picker's image (base64) as a JPEG file in the folder, named after its entity; its file name.</summary>
		static string SaveImage(string folder, string name, string base64)
		{
			Directory.CreateDirectory(folder);
			var fileName = name + ".jpg";
			using (var image = Image.FromStream(new MemoryStream(Convert.FromBase64String(base64))))
				image.Save(Path.Combine(folder, fileName), ImageFormat.Jpeg);
			return fileName;
		}

		static void AddTitleData(Reference reference, string field, string text)
		{
			switch (field)
			{
				case "Abstract":
					reference.Abstract.Text = string.IsNullOrEmpty(reference.Abstract.Text) ? text : reference.Abstract.Text + "\r\n" + text;
					break;
				case "TableOfContents":
					reference.TableOfContents.Text = string.IsNullOrEmpty(reference.TableOfContents.Text) ? text : reference.TableOfContents.Text + "\r\n" + text;
					break;
				case "Keywords":
					foreach (var keyword in text.Split(new[] { ';', ',', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(item => item.Trim()).Where(item => item.Length > 0))
						reference.Keywords.Add(new Keyword(reference.Project, keyword));
					break;
				case "QuotationText":
					reference.Quotations.Add(new KnowledgeItem(reference, QuotationType.DirectQuotation) { Text = text });
					break;
				case "QuotationImage":
					var quotation = new KnowledgeItem(reference, QuotationType.DirectQuotation) { KnowledgeItemType = KnowledgeItemType.File };
					quotation.Address = SaveImage(reference.Project.Addresses.GetFolderPath(GarvetroFolder.Attachments), quotation.Id.ToString(), text);
					reference.Quotations.Add(quotation);
					break;
				case "CoverFilePath":
					reference.CoverPath = SaveImage(reference.Project.Addresses.GetFolderPath(GarvetroFolder.Covers), reference.Id.ToString(), text);
					break;
				default:
					throw new NotSupportedException("The picker's field " + field + " is not known.");
			}
		}
	}
}
