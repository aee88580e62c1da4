/*
 * Imports a Bibliographix database into the current project as references, thoughts and
 * quotations. ImportAll first turns the chosen file into a path a TurboDB-style provider can open:
 * .bx9 and .bx7 databases are copied to a temporary location and their Autor column is widened,
 * and other files are read as a descriptor naming the data table. The main table then goes through
 * ReadReferences. The ideas table goes through ReadIdeas and the zitate table through
 * ReadQuotations, in that order. ReadReferences must run first because it fills the
 * ID-to-reference table that quotations look up. Per-row state in the instance fields is shared by
 * ReadReferences, GetReferenceType and AddSpecificField.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FenviRia.TurboDB;
using Gibraltar.Agent;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Metadata;
//using ZenlaNia.Garvetro.Shell; (nothing of it is used here)
//using ZenlaNia.Collections.Specialized; (nothing of it is used here)

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// One instance handles one import run. The hashtables and per-row fields are never cleared
	/// between calls to ImportAll, so each run expects a fresh instance.
	/// </summary>
	public class BibliographixImport : ImportSession
	{
		#region Fields

		/// <summary>
		/// Removes one leading or trailing ".", ";", ":", "," or "/" on each line. Multiline makes
		/// ^ and $ match at every line break, so ";Meier/Schulz." becomes "Meier/Schulz".
		/// </summary>
		private static Regex _importFieldAllFieldsCleanupRegex = new Regex(@"^(\.|;|:|,|/)|(\.|;|:|,|/)$", RegexOptions.Multiline);
		/// <summary>
		/// Matches an editor marker preceded by whitespace, such as the " hrsg." in "Meier hrsg.".
		/// The match is case-sensitive, so " Hrsg." does not match.
		/// </summary>
		private static Regex _importFieldEditorRegex = new Regex(@"\s(ed\.|hrsg\.|herausgeber|editor|hg\.|hg\.|ed\.)");
		public static Guid Id = new Guid("2E958FC8-B0FD-4a32-9912-55F24EC9DD36");
		/// <summary>
		/// Builds one Transformer on first access and shares it among all instances. The file
		/// dialog filter is resolved with the UI language current at that first access.
		/// </summary>
		private static Lazy<Transformer> _dummyTransformer = new Lazy<Transformer> ( () => {
																						   var  transformer = new Transformer();
																						   transformer.Id = Id;
																						   transformer.Name = "Bibliographix";
																						   transformer.RecordLayout = new RecordLayout();
																						   transformer.RecordLayout.Format = ImportRecordFormat.Application;

																						   transformer.FileImportSettings = new TransformerFileImportSettings();
																						   transformer.FileImportSettings.AddSupportedFileTypeString(ZenlaNia.Resources.FileDialogFilters.Bibliographix, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
																						   transformer.FileImportSettings.HelpContext = new TransformerHelpContext();
																						   transformer.FileImportSettings.HelpContext.HelpContextEx = HelpContext.ImportWizardBibliographix;
																						   return transformer;
																					   } );
		
		private PersonTextParserSettings  _personTextParserSettings = new PersonTextParserSettings();
		
		/// <summary>
		/// Maps a normalized key to the reference that can act as a parent. The key is the first 30
		/// word characters of the lower-cased title, or the digits of the ISBN when one is set.
		/// Children are linked through this table, and a later parent with the same key replaces
		/// the earlier one.
		/// </summary>
		private Hashtable       _parentReferenceTable   = new Hashtable();
		private FileImportDataExchangeProperty  _fileImportProperty;
		/// <summary>
		/// Set per table from the presence of a Sonstiges2 column. When true, AddSpecificField
		/// skips the Exzerpt, Notizen and Sonstiges text, because ReadReferences reads their binary
		/// "2" columns instead.
		/// </summary>
		private bool        _isVersion5;
		/// <summary>
		/// Container title taken from the Sammelband column of the current row. It is reset at the
		/// start of each row and used after all columns to find or create the parent.
		/// </summary>
		private string        _parentReferenceTitle  = string.Empty;
		/// <summary>
		/// Maps the Bibliographix ID string to its Reference. It is filled by the ID column and
		/// read by ReadQuotations through LiteraturID.
		/// </summary>
		private Hashtable       _referenceIdTable = new Hashtable();
		/// <summary>
		/// Type given to a newly created parent. GetReferenceType sets it only for Kapitel and
		/// Konferenz, so for other types it keeps the last value set by an earlier row.
		/// </summary>
		private ReferenceTypeId      _parentReferenceTypeId = ReferenceTypeId.BookEdited;
		/// <summary>
		/// The reference being built for the current row. AddSpecificField writes every field into
		/// it.
		/// </summary>
		private Reference       _reference;
		private string        _bibliographixReferenceType = string.Empty;
		/// <summary>
		/// True when the row's Typ is empty or "Idee". Such rows produce no reference in
		/// ReadReferences.
		/// </summary>
		private bool        _referenceIsThought;
		#endregion

		#region Constructors

		/// <summary>
		/// The property is later cast to FileImportDataExchangeProperty in ImportAll and
		/// AddFileLink, so an import needs that type here.
		/// </summary>
		public BibliographixImport(DataExchangeProperty query) {
			Name = ZenlaNia.Resources.Strings.ImportExportWizard_Option_ImportBibliographix;
			DataExchangeProperty = query;
		}

		#endregion

		#region Properties

		public static Transformer Transformer {
			get { return  _dummyTransformer.Value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Resolves a Bibliographix file path and adds it as an electronic address, unless an
		/// identical one already exists. A "..\files" path is resolved against the folder that
		/// holds the imported file, dropping the leading "..\": "..\files\a.pdf" becomes "&lt;that
		/// folder&gt;\files\a.pdf". A "#default" path is resolved against the project's attachments
		/// folder. Any other path is stored as given.
		/// </summary>
		private void AddFileLink(Reference reference, string filePath) {
			string  actualFileName;
			if (filePath.StartsWith(@"..\files")) {
				// When the field holds more than a path, the first run of two whitespace
				// characters ends the path. Anything from a "[" onward is then cut, so
				// "..\files\a.pdf  [note]" yields "..\files\a.pdf".
				if (Regex.IsMatch(filePath, @"^...files.+?\s\s", RegexOptions.Multiline)) {
					actualFileName = Regex.Match(filePath, @"(?<PATH>^...files.+?)\s\s", RegexOptions.Multiline).Groups["PATH"].Value.Trim();
					actualFileName = Regex.Replace(actualFileName, @"\[.+", string.Empty);
					filePath = actualFileName;
				}
				var  startPointDir = new DirectoryInfo(((FileImportDataExchangeProperty) DataExchangeProperty).FileName);
				filePath = Path.Combine(startPointDir.Parent.FullName, filePath.Substring(3));
			}
			else if (filePath.StartsWith("#default")) {
				var  startPointDir = new DirectoryInfo(((FileImportDataExchangeProperty) DataExchangeProperty).FileName);
				var  updir = Project.Addresses.GetFolderPath(GarvetroFolder.Attachments);
				// Removes "#default" and the following separator, so "#default\scan.pdf" leaves
				// "scan.pdf".
				var  trimDir = filePath.StartsWith("#default") ? filePath.Remove(0, 9) : filePath.Remove(0, 3);
				filePath = Path.Combine(updir, trimDir);
			}

			// Compares only electronic addresses, by exact, case-sensitive string, so one file is
			// linked once even if several columns name it.
			using (var  enumerator = reference.Locations.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					var  current = enumerator.Current;
					if (current.LocationType != LocationType.ElectronicAddress)
						continue;
					if (current.Address == filePath)
						return;
				}
			}

			reference.Locations.Add(LocationType.ElectronicAddress, filePath, "");
		}

		/// <summary>
		/// Copies one named column value into _reference. Blank values are ignored and others are
		/// trimmed. Column names not listed in the switch have no effect. Any exception inside a
		/// case is logged and ends only that field, so the row and the remaining columns still
		/// import.
		/// </summary>
		private void AddSpecificField(string specificFieldName, string text) {
			if (string.IsNullOrEmpty(text.Trim()))
				return;
			text = text.Trim();
			// RTF values are turned into plain text before the switch. If the conversion throws,
			// the warning is logged and the raw text goes on.
			if (RtfUtility.IsRtf(text) == true && (specificFieldName != "Exzerpt" || specificFieldName != "Sonstiges" || specificFieldName != "Notizen")) {
				try {
					text = RtfUtility.RtfToPlainText(text.TrimEnd('\n', '\r'));
				}
				catch (Exception ex) { Log.Warning(ex, string.Empty, ex.Message, null); }
			}

			try {
				switch (specificFieldName) {
					// The ID is stored for quotation lookup, and a numeric ID also becomes the
					// sequence number: "42" gives 42. A non-numeric ID only logs a warning. A
					// duplicate ID makes Hashtable.Add throw, so the outer catch logs it and the
					// sequence number is left unset.
					case "ID":
						_referenceIdTable.Add(text, _reference);
						try {
							_reference._valueData.SequenceNumber = Convert.ToInt32(text);
						}
						catch (Exception ex) { Log.Warning(ex, string.Empty, ex.Message, "Reference.SequenceNumber failed: {0}", text); }
						break;
					case "Exzerpt":
						// Older tables carry the excerpt here. Version 5 tables supply it through
						// Exzerpt2 in ReadReferences.
						if (!_isVersion5) {
							try {
								if (RtfUtility.IsRtf(text))
									text = RtfUtility.RtfToPlainText(text);

								_reference.Abstract.Text = text;
							} catch (Exception ex) { Log.Warning(ex, string.Empty, ex.Message, null); }
						}

						// An excerpt that is a "..\files" path also becomes a file link, whatever
						// the version.
						if (text.StartsWith(@"..\files"))
							AddFileLink(_reference, text);
						break;
					case "Notizen":
					case "Sonstiges":
						try {
							if (!_isVersion5) {
								if (RtfUtility.IsRtf(text))
									text = RtfUtility.RtfToPlainText(text);

								text = text.Trim();
								if (!string.IsNullOrEmpty(text)) {
									// Notes and other remarks both accumulate in Notes, each
									// followed by a newline.
									_reference.Notes += text + "\n";
								}
							}
						} catch (Exception ex) { Log.Warning(ex, string.Empty, ex.Message, null); }
						break;
					case "Original":
						_reference.OriginalPublication = text;
						break;
					case "PDF":
						AddFileLink(_reference, text);
						break;
					case "URL":
						_reference.OnlineAddress = text;
						break;
					case "KurzTitel":
						_reference.ShortTitle = text;
						_reference.ShortTitleUpdateType = UpdateType.Manual;
						break;
					case "Alternativzitat":
						_reference.Notes += "\r\n" + text;
						break;
					case "ISBN":
						_reference.Isbn = text;
						break;
					case "Signatur":
						var  library = new Location(_reference, LocationType.Library, "", "");
						library.CallNumber = text;
						_reference.Locations.Add(library);
						break;
					case "Datum":
						_reference.Date = text;
						break;
					// For court decisions the whole author text becomes one organization.
					// Otherwise an editor marker routes the names to Editors and its absence to
					// Authors. Names are split on ";" when the text contains one, and on "/"
					// otherwise. For example, "Meier; Schulz hrsg." has its trailing "." removed
					// and becomes editors split at ";".
					case "Autor":
						if (_reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.CourtDecision) {
							_reference.Organizations.Add(text);
							break;
						}

						if (_importFieldEditorRegex.IsMatch(text)) {
							text = _importFieldAllFieldsCleanupRegex.Replace(text, string.Empty);
							if (!(text.IndexOf(";") == -1))
								_reference.Editors.AddRange(PersonTextParser.ParseJoinedPersonNames(text, ";", Project));
							else
								_reference.Editors.AddRange(PersonTextParser.ParseJoinedPersonNames(text, "/", Project));
						}
						else {
							if (!(text.IndexOf(";") == -1))
								_reference.Authors.AddRange(PersonTextParser.ParseJoinedPersonNames(text, ";", Project));
							else
								_reference.Authors.AddRange(PersonTextParser.ParseJoinedPersonNames(text, "/", Project));
						}
						break;
					case "Titel":
						_reference.Title = text;
						break;
					case "Untertitel":
						_reference.Subtitle = text;
						break;
					case "Jahr":
						_reference.Year = text;
						break;
					case "Schlagwoerter":
						// The separator passed to the keyword parser is a single space.
						_reference.Keywords.AddRange(KeywordTextParser.Parse(text, " ",Project));
						break;
					case "Uebersetzer":
						_reference.OthersInvolved.AddRange(PersonTextParser.ParseJoinedPersonNames(text, ";", Project));
						break;
					case "Originaltitel":
						_reference.TitleInOtherLanguages = text;
						break;
					case "Reihenband":
						_reference.Volume = text;
						break;
					case "Herausgeber":
						text = _importFieldAllFieldsCleanupRegex.Replace(text, string.Empty);
						if (!(text.IndexOf(";") == -1))
							_reference.Editors.AddRange(PersonTextParser.ParseJoinedPersonNames(text, ";", Project));
						else
							_reference.Editors.AddRange(PersonTextParser.ParseJoinedPersonNames(text, "/", Project));
						break;
					// For an Unknown type the value becomes the series title. For any other type
					// it is kept as the container title, which drives parent lookup or creation
					// after the row's columns.
					case "Sammelband":
						if (_reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Unknown) {
							_reference.SeriesTitle = new SeriesTitle(Project, text);
						}
						else {
							_parentReferenceTitle = text;
						}
						break;
					case "Zeitschrift":
						// Only types with a periodical core field take a journal. The name is
						// looked up first in the project's periodicals, then among references
						// already imported in this run. A new Periodical is created only when both
						// lookups fail, so articles of one journal share one object.
						if (!_reference.HasCoreField(ReferenceTypeCoreFieldId.Periodical))
							break;

						if (Project.Periodicals.ContainsKey(text)) {
							_reference.Periodical = Project.Periodicals[text];
						}
						else {
							foreach (var  reference in References) {
								if (reference.Periodical != null && reference.Periodical.Name == text) {
									_reference.Periodical = reference.Periodical;
									break;
								}
							}
							if (_reference.Periodical == null)
								_reference.Periodical = new Periodical(Project, text);
						}
						break;
					case "Verlag":
						// For a thesis the publisher column names the institution, so it goes to
						// Organizations.
						if (_reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Thesis)
							_reference.Organizations.AddRange(PersonTextParser.ParseJoinedPersonNames(text, Project));
						else
							_reference.Publishers.AddRange(PublisherTextParser.Parse(text, Project));
						break;
					case "Ort":
						_reference.PlaceOfPublication = PlaceOfPublicationTextParser.ConvertCommasToSemicolons(text);
						break;
					case "ReihenTitel":
						text = text.Trim(new[] { '.', ';', ',' });
						if (!string.IsNullOrEmpty(text.Trim()))
							_reference.SeriesTitle = new SeriesTitle(Project, text);
						break;
					case "ReihenNummer":
						// Journal, newspaper and Unknown types take the series number as Number;
						// all other types take it as Volume.
						if ((_reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.JournalArticle) || (_reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Unknown) || (_reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.NewspaperArticle))
							_reference.Number = text;
						else
							_reference.Volume = text;
						break;
					case "Seiten":
						// Types with a page range core field get a page range. All others store
						// the text as the page count.
						if (_reference.HasCoreField(ReferenceTypeCoreFieldId.PageRange))
							_reference.PageRange = _reference.PageRange.Update(text);
						else
							_reference.PageCount = text;
						break;
					case "Land":
						_reference.Language = text;
						break;
					case "Patentnummer":
						// The first patent number fills Number. Any later one is appended to Notes
						// on a new line.
						if (string.IsNullOrEmpty(_reference.Number))
							_reference.Number = text;
						else {
							_reference.Notes += "\r\n" + text;
						}
						break;
					case "Gericht":
						_reference.Publishers.AddRange(PublisherTextParser.Parse(text, ";", Project));
						break;
					case "Universitaet":
						_reference.Organizations.AddRange(PersonTextParser.ParseJoinedPersonNames(text, Project));
						break;
					case "Fakultaet":
						_reference.Notes += text;
						break;
					case "Sterne":
						// Appends the rating to the abstract, so "4" adds "\nBewertung: 4;".
						_reference.Abstract.Text += "\nBewertung: " + text + ";";
						break;
					case "ReihenHerausgeber":
						// Works only if the series title was set earlier in the same row, so
						// ReihenTitel must precede ReihenHerausgeber in the column order;
						// otherwise the series editors are dropped.
						if (_reference.SeriesTitle != null)
							_reference.SeriesTitle.Editors.AddRange(PersonTextParser.ParseJoinedPersonNames(text, ";", Project));
						break;
					case "Aktenzeichen":
						_reference.SpecificField5 = text;
						break;
					case "Bevollmaechtigter":
						_reference.SpecificField2 = text;
						break;
					// These columns are read but deliberately change nothing.
					case "Punkte":
						// not necessary
						break;
					//////////////////////////////FIELD IGNORING/////////////////////////////////////
					case "AnzeigeUntertitel":
						// not necessary
						break;
					case "BibTeX":
						// not necessary
						break;
					case "FullTextMatch":
						break;
					case "Projekt":
						break;
				}
			}
			catch (Exception ex) {
				Log.Warning(ex, string.Empty, ex.Message, null);
			}
		}

		/// <summary>
		/// Reads the whole file as UTF-8 and returns the text between "datafile=" and the first
		/// ".dat", so "datafile=biblio.dat" gives "biblio". If ".dat" is missing, the end index is
		/// -1 and Substring throws. ImportAll calls this outside its try block, so the exception
		/// reaches the caller.
		/// </summary>
		private string GetDatabaseName(string path) {
			var  fs = new FileStream(path, FileMode.Open);
			var  binReader = new BinaryReader(fs);
			var  bin = binReader.ReadBytes((int) fs.Length);
			var  result = new StringBuilder();
			result.Append(Encoding.UTF8.GetString(bin));
			var  start = result.ToString().IndexOf("datafile=") + 9;
			var  end = result.ToString().IndexOf(".dat");

			fs.Close();
			binReader.Close();

			return result.ToString().Substring(start, end - start);
		}

		/// <summary>
		/// Builds one thought per row of the ideas table. The Titel column starts the item and sets
		/// its core statement. URL and PDF values are appended as labelled lines, and Ideentext and
		/// Exzerpt are decoded from bytes with Encoding.Default. Columns met before Titel are
		/// skipped for URL and PDF. For the text columns, a missing Titel makes the access on the
		/// null item throw, and the catch logs it. An item without text takes its core statement as
		/// text, and only items with text are added.
		/// </summary>
		private void ReadIdeas(DataTable dataTable) {

			KnowledgeItem  knowledgeItem = null;
			foreach (DataRow dataRow in dataTable.Rows) {
				knowledgeItem = null;
				for (var  i = 0; i < dataTable.Columns.Count; i++) {
					if (dataRow[i] != DBNull.Value) {
						var  text = dataRow[i].ToString();

						switch (dataTable.Columns[i].ColumnName) {
							case "Titel":
								knowledgeItem = new KnowledgeItem(Project);
								knowledgeItem.CoreStatementUpdateType = UpdateType.Manual;
								knowledgeItem.CoreStatement = text;
								break;
							case "URL":
								if (text.Length > 0 && knowledgeItem != null)
									knowledgeItem.Text += "URL: " + text + "\n";
								break;
							case "PDF":
								if (text.Length > 0 && knowledgeItem != null)
									knowledgeItem.Text += "PDF: " + text + "\n";
								break;
							case "Ideentext":
							case "Exzerpt":
								try {
									if (dataRow[i] != DBNull.Value) {
										text = Encoding.Default.GetString((byte[]) dataRow[i]);
										if (RtfUtility.IsRtf(text))
											text = RtfUtility.RtfToPlainText(text);
										text = text.Trim();
										if (!string.IsNullOrEmpty(text)) {
											// Saves the core statement and restores it after Text
											// changes, so the title set from Titel survives
											// whatever the Text setter does to it.
											var  test = knowledgeItem.CoreStatement;
											knowledgeItem.Text += text;
											knowledgeItem.CoreStatement = test;
										}
									}
								}
								catch (Exception ex) { Log.Warning(ex, string.Empty, ex.Message, null); }
								break;
							case "Schlagworter":
								break;
							case "ID":
								break;
						}
					}
				}
				if (knowledgeItem != null) {
					if (string.IsNullOrEmpty(knowledgeItem.Text)) {
						knowledgeItem.Text = knowledgeItem.CoreStatement;
					}
					if (knowledgeItem.Text.Length > 0) {
						ProjectThoughts.Add(knowledgeItem);
					}
				}
			}
		}

		/// <summary>
		/// Turns rows of the zitate table into quotations, abstracts, call numbers and file links
		/// of the references read earlier. Only knowledgeItem is reset per row. The title, text,
		/// page, refID and fileType values keep their previous value when a column is null, so a
		/// null column reuses the value from an earlier row. Column order matters: LiteraturID uses
		/// the title, text and page read before it, and rtffeld and titel use the refID and the
		/// englisch type read before them.
		/// </summary>
		private void ReadQuotations(DataTable dataTable) {

			string  coreStatementText = string.Empty;
			var text = string.Empty;
			string  quotationText = string.Empty;
			string  pageText = string.Empty;

			var  refID = string.Empty;
			var  fileType = string.Empty;
			KnowledgeItem knowledgeItem = null;
			string columnName;

			foreach (DataRow dataRow in dataTable.Rows) {
				knowledgeItem = null;
				for (var  i = 0; i < dataTable.Columns.Count; i++) {
					if (dataRow[i] != DBNull.Value) {

						columnName = dataTable.Columns[i].ColumnName;
						text = dataRow[i].ToString();


						switch (dataTable.Columns[i].ColumnName) {
							case "ZitatTitel":
								coreStatementText = text;
								break;
							case "ZitatText":
								try {
									if (RtfUtility.IsRtf(text))
										text = RtfUtility.RtfToPlainText(text);
									text = text.Trim();
									if ((!string.IsNullOrEmpty(text))) {
										quotationText = text;
									}
								} catch (Exception exception) {
									Log.Error(exception, null, exception.Message, null);
								}
								break;
							case "ZitatSeite":
								pageText = text;
								break;
							case "LiteraturID":
							// A quotation is created only when the ID belongs to an imported
							// reference and both its text and its title are non-empty. The page
							// range is taken from ZitatSeite.
							case "LiteraturID2":
								try {
									refID = text;
									if (_referenceIdTable.ContainsKey(text)) {
										if (quotationText.Length > 0 && coreStatementText.Length > 0) {
											var  reference = (Reference) _referenceIdTable[text];
											knowledgeItem = new KnowledgeItem(reference);
											knowledgeItem.CoreStatementUpdateType = UpdateType.Manual;
											knowledgeItem.CoreStatement = coreStatementText;
											knowledgeItem.Text = quotationText;
											knowledgeItem.PageRange = knowledgeItem.PageRange.Update(pageText);
											reference.Quotations.Add(knowledgeItem);
										}
									}
								} catch (Exception ex) { Log.Warning(ex, string.Empty, ex.Message, null); }
								break;

							case "englisch":
								fileType = text;
								break;
							case "rtffeld":
								// Acts only when the englisch column gave "annotation". When the
								// title is "abstract" in any letter case, the decoded bytes become
								// the reference's abstract; otherwise they become a new quotation.
								// RTF content goes in through TextRtf, so its formatting is kept.
								try {
									if (_referenceIdTable.ContainsKey(refID)) {
										{
											if (fileType == "annotation") {
												if (dataRow[i] != DBNull.Value) {
													var  reference = (Reference) _referenceIdTable[refID];
													text = Encoding.Default.GetString((byte[]) dataRow[i]);
													if (!string.IsNullOrEmpty(coreStatementText) && coreStatementText.ToLowerInvariant() == "abstract") {
														if (RtfUtility.IsRtf(text))
														{
															reference.Abstract.TextRtf = text;
														}
														else {
															reference.Abstract.Text = text;
														}
													}
													else {
														knowledgeItem = new KnowledgeItem(reference);
														knowledgeItem.CoreStatementUpdateType = UpdateType.Manual;
														knowledgeItem.CoreStatement = coreStatementText;
														knowledgeItem.PageRange = knowledgeItem.PageRange.Update(pageText);
														if (RtfUtility.IsRtf(text))
														{
															knowledgeItem.TextRtf = text;
														}
														else {
															knowledgeItem.Text = text;
														}
														reference.Quotations.Add(knowledgeItem);
													}
												}
											}
										}
									}
								}
								catch (Exception exception) {
									Log.Error(exception, null, exception.Message, null);
								}
								break;
							case "titel":
								// The titel column is used three ways. With type "call number" it
								// adds a library location. If this row already built a quotation,
								// it replaces that quotation's core statement. Otherwise a "..\",
								// "#default" or "file" value becomes a file link.
								try {
									if (_referenceIdTable.ContainsKey(refID)) {
										{
											if (text.Length > 0 && fileType == "call number") {
												var  reference = (Reference) _referenceIdTable[refID];
												var  library = new Location(reference, LocationType.Library, "", "");
												library.CallNumber = text;
												reference.Locations.Add(library);
											}
											else if (knowledgeItem != null && text.Length > 0) {
												knowledgeItem.CoreStatement = text;
											}
											else if (text.StartsWith(@"..\") || text.StartsWith("#default") || fileType == "file") {
												var  reference = (Reference) _referenceIdTable[refID];
												AddFileLink(reference, text);
											}
										}
									}
								}
								catch (Exception exception) {
									Log.Error(exception, null, exception.Message, null);
								}
								break;
							case "memo1":
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds one reference per non-idea row of the main table and reports progress per row.
		/// The type is read from Typ before the cancel check, and the columns are then copied.
		/// Afterwards the row's reference is fixed up and linked to a parent. The whole loop sits
		/// in one try, so an exception ends all remaining rows with one logged warning.
		/// </summary>
		private void ReadReferences(DataTable dataTable) {

			ReferenceType  currentReferenceType = null;

			string  textValue = string.Empty;

			OnProgress(dataTable.Rows.Count);

			_isVersion5 = dataTable.Columns.Contains("Sonstiges2");

			try {
				foreach (DataRow dataRow in dataTable.Rows) {
					_referenceIsThought = false;
					_parentReferenceTitle = string.Empty;
					// A table without a Typ column gives index -1. Reading that index throws, and
					// the catch below ends the import of references.
					currentReferenceType = GetReferenceType(dataRow[dataTable.Columns.IndexOf("Typ")].ToString());

					// Cancellation is checked once per row, before the row is built, and leaves
					// already added references in place.
					if (CancelRequested) {
						OnProgress(ProgressStatus.Cancel);
						return;
					}

					if (!_referenceIsThought) {
						_reference = new Reference(Project, currentReferenceType);

						for (var  i = 0; i < dataTable.Columns.Count; i++) {
							if (dataRow[i] != DBNull.Value) {
								var  columnName = dataTable.Columns[i].ColumnName;

								switch (columnName) {
									case "Bild":
										break;
									case "Exzerpt2":
										// Version 5 stores the excerpt as bytes, decoded with
										// Encoding.Default and converted from RTF when needed.
										try {
											textValue = Encoding.Default.GetString((byte[]) dataRow[i]);
											if (RtfUtility.IsRtf(textValue))
												textValue = RtfUtility.RtfToPlainText(textValue);
											_reference.Abstract.Text = textValue;
										} catch (Exception ex) { Log.Warning(ex, string.Empty, ex.Message, null); }
										break;
									case "Notizen2":
									case "Sonstiges2":
										try {
											textValue = Encoding.Default.GetString((byte[]) dataRow[i]);
											if (RtfUtility.IsRtf(textValue))
												textValue = RtfUtility.RtfToPlainText(textValue);
											// Each note or other remark is appended and followed
											// by ";".
											_reference.Notes += textValue + ";";
										} catch (Exception ex) { Log.Warning(ex, string.Empty, ex.Message, null); }
										break;
									default:
										AddSpecificField(dataTable.Columns[i].ColumnName, dataRow[i].ToString());
										break;
								}
							}
						}

						if (_reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.BookEdited) {
							// An edited book whose people all came in as authors gets them as
							// editors instead.
							if (!_reference.Editors.Any() && _reference.Authors.Any()) {
								_reference.Editors.AddRange(_reference.Authors);
								_reference.Authors.Clear();
							}
						}

						if (_reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.Thesis) {
							// Joins date and year, so "Mai" and "2001" give "Mai 2001". An empty
							// date gives " 2001".
							_reference.Date = _reference.Date + " " + _reference.Year;

						}
						// A type that can hold children registers itself as a possible parent. Its
						// title key comes from the title: "The Art of War: A Guide" becomes
						// "theartofwaraguide", or "3161484100" when the ISBN is "3-16-148410-0".
						// When the key already exists, the children of the older entry are
						// re-pointed to this one, the older entry is removed from References, and
						// this one takes its place.
						if (_reference.ReferenceType.AllowedChildren.Count > 0) {
							//all allowed parent contain allowed children, with specific filters
							var  itemTitle = Regex.Replace(_reference.Title, @"\W", string.Empty).Trim().ToLowerInvariant();
							if (itemTitle.Length > 30)
								itemTitle = itemTitle.Remove(30);
							if (!string.IsNullOrEmpty(_reference.Isbn))
								itemTitle = Regex.Replace(_reference.Isbn, @"\D", string.Empty);
							if (!_parentReferenceTable.ContainsKey(itemTitle)) {
								_parentReferenceTable.Add(itemTitle, _reference);
							}
							else {
								foreach (var  reference in References) {
									if (reference.ParentReference == (Reference) _parentReferenceTable[itemTitle])
										reference.ParentReference = _reference;
								}
								var  oldReference = (Reference) _parentReferenceTable[itemTitle];
								References.Remove(oldReference);
								_parentReferenceTable.Remove(itemTitle);
								_parentReferenceTable.Add(itemTitle, _reference);
							}
						}
						else if (_reference.ReferenceType.GetAllowedParents().Any()) {
							//choose the specific parent for this allowed parent
							var  itemTitle = Regex.Replace(_parentReferenceTitle, @"\W", string.Empty).Trim().ToLowerInvariant();
							if (itemTitle.Length > 30)
								itemTitle = itemTitle.Remove(30);
							if (!string.IsNullOrEmpty(_reference.Isbn))
								itemTitle = Regex.Replace(_reference.Isbn, @"\D", string.Empty);
							if (_parentReferenceTable.ContainsKey(itemTitle)) {
								//delete all parent relevant information

								_reference.ParentReference = (Reference) _parentReferenceTable[itemTitle];
								_reference.Year = string.Empty;
								_reference.Editors.Clear();
								_reference.Publishers.Clear();
								_reference.PlaceOfPublication = string.Empty;
								_reference.NumberOfVolumes = string.Empty;
								_reference.UniformTitle = string.Empty;
								_reference.OthersInvolved.Clear();
								_reference.SeriesTitle = null;
								_reference.Edition = string.Empty;
								_reference.Isbn = string.Empty;
								_reference.Date = string.Empty;

							}
							else if (_parentReferenceTitle.Length > 0) {
								var  parent = new Reference(Project);
								parent.ReferenceType = ReferenceType.GetReferenceType(_parentReferenceTypeId);
								parent.Year = _reference.Year;
								_reference.Year = string.Empty;
								parent.Editors.AddRange(_reference.Editors);
								_reference.Editors.Clear();
								parent.Publishers.AddRange(_reference.Publishers);
								_reference.Publishers.Clear();
								parent.PlaceOfPublication = _reference.PlaceOfPublication;
								_reference.PlaceOfPublication = string.Empty;
								if (_reference.SeriesTitle != null) {
									parent.SeriesTitle = _reference.SeriesTitle;
									_reference.SeriesTitle = null;
								}
								// For proceedings the child's edition becomes the parent's volume
								// and its date becomes the title supplement. Other parents take
								// the edition and date as they are.
								if (_parentReferenceTypeId == ReferenceTypeId.ConferenceProceedings) {
									parent.Volume = _reference.Edition;
									_reference.Edition = string.Empty;
									parent.TitleSupplement = _reference.Date;
								}
								else {
									parent.Edition = _reference.Edition;
									_reference.Edition = string.Empty;
									parent.Date = _reference.Date;
								}
								parent.Isbn = _reference.Isbn;
								_reference.Isbn = string.Empty;
								_reference.Date = string.Empty;
								parent.Title = _parentReferenceTitle;
								_parentReferenceTitle = string.Empty;
								References.Add(parent);
								// The new parent is keyed exactly as the lookup above: by the same
								// ISBN, or by the same container title. It therefore goes in under
								// the key that was just found absent.
								var  itemTitle1 = Regex.Replace(parent.Title, @"\W", string.Empty).Trim().ToLowerInvariant();
								if (itemTitle1.Length > 30)
									itemTitle1 = itemTitle1.Remove(30);
								if (!string.IsNullOrEmpty(parent.Isbn))
									itemTitle1 = Regex.Replace(parent.Isbn, @"\D", string.Empty);
								_parentReferenceTable.Add(itemTitle1, parent);
								_reference.ParentReference = parent;
							}
						}

						// A reference whose display text equals the missing-short-title string is
						// not added. A parent created for it above stays in References.
						if (_reference.ToString() != ZenlaNia.Resources.Strings.ShortTitleMissing)
							References.Add(_reference);
					}
					OnProgress();
				}
			} catch (Exception ex) { Log.Warning(ex, string.Empty, ex.Message, null); }
		}

		/// <summary>
		/// Maps a Bibliographix type name to a reference type. "Kapitel" gives a contribution with
		/// an edited-book parent, and "Konferenz" a contribution with a proceedings parent. An
		/// empty name or "Idee" marks the row as a thought. Names not listed, such as "Film", give
		/// Unknown.
		/// </summary>
		private ReferenceType GetReferenceType(string text) {
			if (string.IsNullOrEmpty(text))
				_referenceIsThought = true;
			_bibliographixReferenceType = text;

			switch (text) {
				case "Audio":
					return ReferenceType.AudioOrVideoDocument;
				case "Artikel":
					return ReferenceType.JournalArticle;
				case "Bericht":
					return ReferenceType.UnpublishedWork;
				case "Buch":
					return ReferenceType.Book;
				case "Diss":
					return ReferenceType.Thesis;
				case "Kapitel":
					_parentReferenceTypeId = ReferenceTypeId.BookEdited;
					return ReferenceType.Contribution;
				case "Konferenz":
					_parentReferenceTypeId = ReferenceTypeId.ConferenceProceedings;
					return ReferenceType.Contribution;
				case "Patent":
					return ReferenceType.Patent;
				case "Sammelband":
					return ReferenceType.BookEdited;
				case "URL":
					return ReferenceType.InternetDocument;
				case "Urteil":
					return ReferenceType.CourtDecision;
				case "Zeitung":
					return ReferenceType.NewspaperArticle;
				case "Diskussion":
					return ReferenceType.Unknown;
				case "Idee":
					_referenceIsThought = true;
					return ReferenceType.Unknown;
				default:
					return ReferenceType.Unknown;
			}
		}

		/// <summary>
		/// Fills the table by running connectionString as the SELECT text against the database
		/// path. TurboDB is tried first and, on success, the method returns after closing its
		/// connection. On failure the ThirdPartyAssemblyPrivate provider gets the same query. No
		/// exception leaves this method, so when both fail the caller simply reads whatever rows
		/// the table holds.
		/// </summary>
		private void FillDataTable(DataTable dataTable, string connectionString, string dbPath) {

			TurboDBConnection connection = null;
			TurboDBCommand selectCommand;

			try {
				connection = new TurboDBConnection(dbPath);
				connection.Open();

				selectCommand = new TurboDBCommand(connectionString, connection);

				var  dataAdapter = new TurboDBDataAdapter { SelectCommand = selectCommand };
				dataAdapter.Fill(dataTable);
				return;
			} catch (Exception ex) {
				Log.Warning(string.Empty, "This is not Bibliographix version 6.", null);
				Log.Warning(ex, string.Empty, ex.Message, null);
			} finally {
				connection?.Close();
			}

			ThirdPartyAssemblyPrivateConnection thirdPartyAssemblyConnection = null;

			try {
				thirdPartyAssemblyConnection = new ThirdPartyAssemblyPrivateConnection(dbPath);
				thirdPartyAssemblyConnection.Open();

				var  privateSelectCommand = new ThirdPartyAssemblyPrivateCommand(connectionString, thirdPartyAssemblyConnection);

				var  dataAdapter = new ThirdPartyAssemblyPrivateDataAdapter { SelectCommand = privateSelectCommand };
				dataAdapter.Fill(dataTable);
			} catch (Exception ex) {
				Log.Warning(string.Empty, "Error reading Bib-Db! version.", null);
				Log.Warning(ex, string.Empty, ex.Message, null);
			} finally {
				thirdPartyAssemblyConnection?.Close();
			}
		}

		/// <summary>
		/// Runs the whole import. A .bx9 file is copied to a temporary file and a .bx7 folder to a
		/// temporary folder, both with table "data". Any other file is a descriptor naming the
		/// table, whose .dat must sit beside it, or a FileNotFoundException is thrown before the
		/// try. References are read first, then ideas and quotations when the database is
		/// bibliographic or their .dat file exists. Errors after that point are logged and reported
		/// as progress errors.
		/// </summary>
		public override void ImportAll()
		{
			_fileImportProperty = (FileImportDataExchangeProperty) DataExchangeProperty;
			var selectQueryDbName =  string.Empty;
			var  fileDir = string.Empty;
			var  isBibliographic = false;

			if (Path.GetExtension(_fileImportProperty.FileName).ToLowerInvariant() == ".bx9") {
				fileDir = CopyAndConvertBx9Database(_fileImportProperty.FileName);
				selectQueryDbName = "data";
				isBibliographic = true;
			}
			else if (Path.GetExtension(_fileImportProperty.FileName).ToLowerInvariant() == ".bx7") {
				fileDir = CopyAndConvertBx7Database(_fileImportProperty.FileName);
				selectQueryDbName = "data";
				isBibliographic = true;
			}
			else {
				var  startPointDir = new DirectoryInfo(_fileImportProperty.FileName);
				selectQueryDbName = GetDatabaseName(_fileImportProperty.FileName);
				fileDir = startPointDir.Parent.FullName + "\\";
				if (!File.Exists(fileDir + selectQueryDbName + ".dat")) {
					throw new FileNotFoundException(string.Format(ZenlaNia.Resources.Strings.FileNotFound, fileDir + selectQueryDbName + ".dat"));
				}
			}

			try {

				var  dataTable = new DataTable();
				// The table name is placed into the SQL only when it consists solely of word
				// characters. Otherwise the table stays empty and no references are read.
				if (Regex.IsMatch(selectQueryDbName, @"^\w+$"))
					FillDataTable(dataTable, "SELECT * FROM " + selectQueryDbName, fileDir);

				ReadReferences(dataTable);

				OnProgress(new ProgressEventArgs(this, ProgressStatus.StatusChange, new ProgressEventArgsDetails(
								 ZenlaNia.Resources.ResourceHelper.ImportProgressStatusChangedCaption(ReferencePropertyId.Quotations.ToString()), 0, true, false)));
				dataTable = new DataTable();
				if (isBibliographic || File.Exists(fileDir + "ideas.dat")) {
					FillDataTable(dataTable, "SELECT * FROM ideas", fileDir);
					ReadIdeas(dataTable);
				}

				// Quotations are skipped after cancellation, but the ideas above are still read.
				if (!CancelRequested) {
					dataTable = new DataTable();
					if (isBibliographic || File.Exists(fileDir + "zitate.dat")) {
						FillDataTable(dataTable, "SELECT * FROM zitate", fileDir);
						ReadQuotations(dataTable);
					}
				}

				EndImport();

				if (isBibliographic) {
					// The .bx9 copy comes from Path.GetTempFileName and so ends in ".tmp", and it
					// is deleted as a single file. The .bx7 copy is a folder, so its files are
					// deleted first and then the folder.
					if (Path.GetExtension(fileDir).ToLowerInvariant() == ".tmp") {
						File.Delete(fileDir);
					}
					else {
						var  files = Directory.GetFiles(fileDir);
						foreach (var  file in files) {
							File.Delete(file);
						}
						Directory.Delete(fileDir);
					}
				}
			} catch (Exception ex) {
				Log.Warning(ex, string.Empty, ex.Message, null);
				OnProgress(ProgressStatus.Error);
			}
		}

		/// <summary>
		/// Prepares a .bx7 database by copying every file of its folder into the BgxImport folder
		/// under the temp path. That folder is emptied first, so File.Copy without overwrite does
		/// not meet existing names. The Autor column of the copy is then widened to VARCHAR(250),
		/// leaving the original files unchanged. The folder path is returned for reading and later
		/// deletion.
		/// </summary>
		private string CopyAndConvertBx7Database(string dbPath) {
			var  temporaryDbFolderPath = Path.Combine(Path.GetTempPath(), "BgxImport");
			
			if (Directory.Exists(temporaryDbFolderPath)) {
				var  files = Directory.GetFiles(temporaryDbFolderPath);
				foreach (var  file in files) {
					File.Delete(file);
				}
			}
			else {
				Directory.CreateDirectory(temporaryDbFolderPath);
			}

			var  fileDir = new FileInfo(dbPath).DirectoryName;
			var  orgfiles = Directory.GetFiles(fileDir);
			foreach (var  orgfile in orgfiles) {
				var  newFile = Path.Combine(temporaryDbFolderPath, Path.GetFileName(orgfile));
				File.Copy(orgfile, newFile);
			}
			using (var  connection = new TurboDBConnection(temporaryDbFolderPath)) {
				connection.Open();
				using (var  command = new TurboDBCommand("alter table data modify Autor VARCHAR(250) ", connection)) {
					command.ExecuteNonQuery();
				}
			}

			return temporaryDbFolderPath;
		}

		private string CopyAndConvertBx9Database(string dbPath) {
			// GetTempFileName already creates an empty file, so the copy must overwrite it. The
			// Autor column is then widened on the copy only.
			var  temporaryDbFilePath = Path.GetTempFileName();
			File.Copy(dbPath, temporaryDbFilePath, true);
			using (var  connection = new TurboDBConnection(temporaryDbFilePath)) {
				connection.Open();
				using (var  command = new TurboDBCommand("alter table data modify Autor VARCHAR(250) ", connection)) {
					command.ExecuteNonQuery();
				}
			}
			return temporaryDbFilePath;
		}

		#endregion
	}
}
