/*
 * Imports a LiteRat Access database into the project of this import session, using the Jet OLE DB
 * provider. ImportAll opens one connection and first loads the lookup tables (owners, periodicals,
 * topic areas) into per-instance hashtables. It then reads tblTitelangaben twice: once for
 * reference types that allow children, and once for the rest, which it links to parents by
 * Monographie-Kürzel. Every later stage finds its reference through
 * _citationKeyReferenceHashtable, so the reference passes must run first. A final step moves child
 * locations up to their parents before EndImport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Gibraltar.Agent;
using ZenlaNia.Garvetro.Metadata;
using File = System.IO.File;
using Exception = System.Exception;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.DataExchange
{
    /// <summary>
    /// Per-import state lives in the instance hashtables below. They are filled with Add and not
    /// cleared in this class, so each instance serves a single ImportAll run. The static
    /// _referencesCount and UseLiteRatShortTitle are shared by all instances in the process.
    /// </summary>
    public class LiteRatImport : ImportSession
    {
        #region Constructors

        /// <summary>
        /// Stores the exchange settings only. ImportAll later casts DataExchangeProperty to
        /// FileImportDataExchangeProperty to read the database file name. That cast sits outside
        /// its try blocks, so any other property type makes ImportAll throw InvalidCastException.
        /// </summary>
        public LiteRatImport(DataExchangeProperty property)
        {
            DataExchangeProperty = property;
            // The session name is a localized resource string and does not depend on the chosen
            // file.
            Name = Resources.Strings.ImportExportWizard_Option_ImportLiteRat;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the lazily built transformer that describes the LiteRat file filter and wizard
        /// help context. It is created on first access and then shared for the rest of the process.
        /// </summary>
        public static Transformer Transformer => _dummyTransformer.Value;

        /// <summary>
        /// Static, so it applies to every LiteRat import in the process. When true (the default),
        /// AddReferenceFieldValue copies Kürzel into ShortTitle and sets its update type to Manual.
        /// </summary>
        public static bool UseLiteRatShortTitle
        {
            get { return _useLiteRatShortTitle; }
            set { _useLiteRatShortTitle = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies one tblTitelangaben row onto a new reference field by field, cleaning most text
        /// with _importFieldAllFieldsCleanupRegex. It then records the reference in
        /// _parentReferenceHashtable under its Kürzel, adds it to References and reports one
        /// progress step. ImportAll calls it from both reference passes and registers the citation
        /// key itself afterwards. Several columns feed a field that a later column may overwrite,
        /// so the order of assignments matters.
        /// </summary>
        void AddReferenceFieldValue(Reference reference, OleDbDataReader dataReader)
        {
            // Scratch text reused by each block in turn; every block assigns it before reading it,
            // so no value carries over between fields.
            string preferedText = string.Empty;

            try
            {
                #region Get reference specific data

                #region Authors
                // Names are joined by "/" if the cell contains any slash, otherwise by ";".
                // Example: ";X, A./Y, B." loses its leading ";" and trailing "." to the cleanup
                // regex, giving "X, A./Y, B", which goes to the parser with "/" as separator. A
                // cell holding both characters is handed over with "/" as the separator.
                preferedText = dataReader["Autor(en)"].ToString();
                if (preferedText.Length > 0)
                {
                    preferedText = _importFieldAllFieldsCleanupRegex.Replace(preferedText, string.Empty);
                    if (preferedText.IndexOf("/") != -1)
                    {
                        reference.Authors.AddRange(PersonTextParser.ParseJoinedPersonNames(preferedText, "/", Project));
                    }
                    else
                    {
                        reference.Authors.AddRange(PersonTextParser.ParseJoinedPersonNames(preferedText, ";", Project));
                    }
                }
                #endregion

                #region Editors
                // Here the cleanup runs before the length test, so a cell made of one separator
                // character, such as "/", yields no editors.
                preferedText = dataReader["Herausgeber"].ToString();
                preferedText = _importFieldAllFieldsCleanupRegex.Replace(preferedText, string.Empty);
                if (preferedText.Length > 0)
                {
                    if (preferedText.IndexOf("/") != -1)
                        reference.Editors.AddRange(PersonTextParser.ParseJoinedPersonNames(preferedText, "/", Project));
                    else
                        reference.Editors.AddRange(PersonTextParser.ParseJoinedPersonNames(preferedText, ";", Project));
                }
                #endregion

                #region Organization
                // Institution text goes through the person-name parser with the same separator
                // rule, and the results are added to Organizations.
                preferedText = dataReader["Institution"].ToString();
                if (preferedText.Length > 0)
                {
                    preferedText = _importFieldAllFieldsCleanupRegex.Replace(preferedText, string.Empty);
                    if (preferedText.IndexOf("/") != -1)
                        reference.Organizations.AddRange(PersonTextParser.ParseJoinedPersonNames(preferedText, "/", Project));
                    else
                        reference.Organizations.AddRange(PersonTextParser.ParseJoinedPersonNames(preferedText, ";", Project));
                }
                #endregion

                #region Publishers
                // Verlag is handed to PublisherTextParser without the cleanup regex or a length
                // check. An empty or null cell arrives there as an empty string.
                reference.Publishers.AddRange(PublisherTextParser.Parse(dataReader["Verlag"].ToString(), Project));
                #endregion

                #region Keywords
                // Schlagworte holds keywords separated by ";". Each part that is not blank after
                // trimming becomes a Keyword on the reference, and its trimmed text is recorded in
                // _referenceKeywords so the Keywords stage of ImportAll skips it. Example: "A; B;"
                // gives parts "A", " B" and "", so two keywords with keys "A" and "B". The Keyword
                // object receives the part as split, before trimming.
                if (dataReader["Schlagworte"] != DBNull.Value)
                {
                    string keywords = dataReader["Schlagworte"].ToString();

                    foreach (string keyword in keywords.Split(';'))
                    {
                        if (keyword.Trim().Length > 0)
                        {
                            reference.Keywords.Add(new Keyword(Project, keyword));
                            if (!_referenceKeywords.ContainsKey(keyword.Trim()))
                                _referenceKeywords.Add(keyword.Trim(), keyword.Trim());
                        }
                    }
                }
                #endregion

                // These columns are copied without cleanup. ISBN/ISSN goes through the explicit
                // string-to-Isbn conversion.
                reference.Abstract.Text = dataReader["Abstract"].ToString();
                reference.Edition = dataReader["Auflage"].ToString();
                reference.Isbn = (Isbn)dataReader["ISBN/ISSN"].ToString();

                #region Periodical
                // The periodical is resolved only for journal and newspaper articles whose
                // ZeitschriftID appears in _periodicalHashtable. ImportAll fills that table before
                // any reference is read. The title found there is matched first against the
                // project's periodicals, then against periodicals already given to imported
                // references, and only then is a new one created. Rows sharing a journal therefore
                // share one object within the import.
                if (dataReader["ZeitschriftID"] != DBNull.Value)
                    {
                    if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.JournalArticle ||
                        reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.NewspaperArticle)
                    {
                        if (_periodicalHashtable.ContainsKey(dataReader["ZeitschriftID"].ToString()))
                        {
                            if(Project.Periodicals.ContainsKey(_periodicalHashtable[dataReader["ZeitschriftID"].ToString()].ToString()))
                            {
                                reference.Periodical = Project.Periodicals[_periodicalHashtable[dataReader["ZeitschriftID"].ToString()].ToString()];
                            }
                            else
                            {
                                // Linear scan over every reference imported so far, so the cost
                                // per article grows with the size of the import. It stops at the
                                // first periodical whose name equals the title exactly.
                                foreach (Reference r in this.References)
                                {
                                    if (r.Periodical != null && r.Periodical.Name == _periodicalHashtable[dataReader["ZeitschriftID"].ToString()].ToString())
                                    {
                                        reference.Periodical = r.Periodical;
                                        break;
                                    }
                                }

                                // Nothing matched, so a new periodical named after the title is
                                // created. Once this reference reaches References at the end of
                                // the method, later articles with the same ZeitschriftID find it
                                // through the scan above.
                                if (reference.Periodical == null)
                                    reference.Periodical = new ZenlaNia.Garvetro.Periodical(this.Project, _periodicalHashtable[dataReader["ZeitschriftID"].ToString()].ToString());
                            }
                        }
                    }
                }
                #endregion

                reference.Language = dataReader["Sprache"].ToString();

                #region Page
                // Seite(n) lands in one of three fields. It becomes PageRange when the type has
                // that core field, StorageMedium for audio or video documents, and otherwise
                // PageCount through its explicit string conversion.
                if (reference.HasCoreField(ReferenceTypeCoreFieldId.PageRange))
                    reference.PageRange = reference.PageRange.Update(dataReader["Seite(n)"].ToString());
                else if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.AudioOrVideoDocument)
                    reference.StorageMedium = dataReader["Seite(n)"].ToString();
                else
                    reference.PageCount = (PageCount)dataReader["Seite(n)"].ToString();
                #endregion

                reference.ParallelTitle = _importFieldAllFieldsCleanupRegex.Replace(
                    dataReader["Paralleltitel"].ToString(),
                    string.Empty);
                // Ort skips the cleanup regex; ConvertCommasToSemicolons receives the raw text.
                reference.PlaceOfPublication =
                    PlaceOfPublicationTextParser.ConvertCommasToSemicolons(dataReader["Ort"].ToString());

                #region Series
                // For book, edited book and unpublished work, a trailing run of digits in Reihe is
                // split off as the volume. Example: "Series A, 12." loses its final "." to the
                // cleanup, and \d+?$ matches "12" (the earliest start that reaches the end).
                // Removing the match leaves "Series A, ", and the trim gives series title "Series
                // A" with Volume "12".
                switch (reference.ReferenceType.ReferenceTypeId)
                {
                    case ReferenceTypeId.Book:
                    case ReferenceTypeId.BookEdited:
                    case ReferenceTypeId.UnpublishedWork:
                        
                        preferedText = _importFieldAllFieldsCleanupRegex.Replace(dataReader["Reihe"].ToString(), string.Empty);

                        Match m = Regex.Match(preferedText, @"\d+?$");
                        if (m.Success)
                            preferedText = preferedText.Remove(m.Index, m.Length);
                        preferedText = preferedText.Trim(new char[] { '.', ';', ',', ' ' });
                        if (!string.IsNullOrEmpty(preferedText))
                            reference.SeriesTitle = new SeriesTitle(Project, preferedText);

                        // When no digits matched, m.Value is empty, so Volume is set to an empty
                        // string. A non-empty Jahrgang der Zeitschrift/Zeitung value further down
                        // replaces this in either case.
                        reference.Volume = m.Value;
                        break;

                    // All other types keep any trailing digits as part of the series title and get
                    // no volume from Reihe.
                    default:

                        preferedText = _importFieldAllFieldsCleanupRegex.Replace(dataReader["Reihe"].ToString(), string.Empty);
                        preferedText = preferedText.Trim(new char[] { '.', ';', ',', ' ' });
                        if (!string.IsNullOrEmpty(preferedText))
                            reference.SeriesTitle = new SeriesTitle(Project, preferedText);
                        break;
                }
                #endregion

                reference.Additions = dataReader["Anmerkung"].ToString();
                // Titles lose one leading and one trailing separator per line. Heft-/Ausgabe-Nr is
                // copied unchanged.
                reference.Title = _importFieldAllFieldsCleanupRegex.Replace(dataReader["Titel"].ToString(), string.Empty);
                reference.Subtitle = _importFieldAllFieldsCleanupRegex.Replace(dataReader["Untertitel"].ToString(), string.Empty);
                reference.TitleInOtherLanguages = _importFieldAllFieldsCleanupRegex.Replace(dataReader["Titel in anderen Sprachen"].ToString(), string.Empty);
                reference.UniformTitle = _importFieldAllFieldsCleanupRegex.Replace(dataReader["Einheitssachtitel"].ToString(), string.Empty);
                reference.Number = dataReader["Heft-/Ausgabe-Nr"].ToString();

                if (dataReader["Jahrgang der Zeitschrift/Zeitung"].ToString().Length > 0)
                    reference.Volume = dataReader["Jahrgang der Zeitschrift/Zeitung"].ToString();

                reference.OriginalPublication = dataReader["Erstveröffentlichung"].ToString();
                reference.TitleSupplement = dataReader["Hochschulschrift"].ToString();

                // A true boolean cell converts to the text "True". Any other value, including an
                // empty cell, leaves HasLabel1 as it was.
                if (dataReader["Temporärmarkierung"].ToString() == "True")
                    reference.HasLabel1 = true;

                // Jahr becomes the free-form Date for newspaper articles and unpublished works,
                // and Year for every other type.
                if (dataReader["Jahr"] != DBNull.Value)
                {
                    if (reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.NewspaperArticle ||
                        reference.ReferenceType.ReferenceTypeId == ReferenceTypeId.UnpublishedWork)
                        reference.Date = dataReader["Jahr"].ToString();
                    else
                        reference.Year = dataReader["Jahr"].ToString();
                }

                // A non-zero Jahr (numerisch) then overrides Year for every type. Example: Jahr
                // "1998a" with numeric value 1998 on a book ends as Year "1998". On a newspaper
                // article, Date stays "1998a" and Year becomes "1998". A value of 0 leaves Year
                // untouched.
                if (dataReader["Jahr (numerisch)"] != DBNull.Value)
                {
                    if (dataReader["Jahr (numerisch)"].ToString() != "0")
                        reference.Year = dataReader["Jahr (numerisch)"].ToString();
                }

                // Rows without a title fall back to the citation key, so the reference still gets
                // a title.
                if (string.IsNullOrEmpty(reference.Title))
                    reference.Title = dataReader["Kürzel"].ToString();

                if (UseLiteRatShortTitle)
                {
                    reference.ShortTitle = dataReader["Kürzel"].ToString();
                    reference.ShortTitleUpdateType = UpdateType.Manual;
                }

                reference.TranslatedTitle = dataReader["Gefälligkeitsübersetzung"].ToString();
                // Inhaltlicher Dokumententyp is appended to Notes. AddNotes later assigns Notes
                // outright for rows with a Kommentar, which discards this text for those
                // references.
                reference.Notes += dataReader["Inhaltlicher Dokumententyp"].ToString();
                // Default source text. AddInfos replaces it for references that have a Quelle der
                // Titelangaben entry.
                reference.SourceOfBibliographicInformation = "LiteRat";

                #endregion

                // The Kürzel key lets the second reference pass find a parent by
                // Monographie-Kürzel. Hashtable.Add throws on a repeated Kürzel, and that
                // exception lands in the catch below before the reference reaches References.
                _parentReferenceHashtable.Add(dataReader["Kürzel"].ToString(), reference);
                this.References.Add(reference);
                // One progress step per imported title row, counted against the total ImportAll
                // reported from _referencesCount.
                OnProgress();
            }
            catch (Exception ex)
            {
                // A failure is only logged. The reference stays out of References, and also out of
                // _parentReferenceHashtable if the failure came before that registration. The
                // caller still registers it in _citationKeyReferenceHashtable.
                Log.Error(ex, string.Empty, ex.Message, null);
                return;
            }
        }

        /// <summary>
        /// Reads tblArbeitsvermerke rows until the reader is exhausted or cancel is requested. Rows
        /// with both a Titelaufnahme durch value and a Quelle der Titelangaben value replace the
        /// reference's default "LiteRat" source text. ImportAll runs it after both reference
        /// passes.
        /// </summary>
        void AddInfos(OleDbDataReader dataReader)
        {
            while (dataReader.Read())
            {
                if (this.CancelRequested)
                    return;

                if (dataReader["Titelaufnahme durch"] != DBNull.Value)
                {
                    // Hashtable lookup by the raw cell value. A text cell matches the string keys
                    // ImportAll stored, and a key that is not present yields null rather than
                    // throwing; the check below skips null.
                    Reference reference = (Reference)_citationKeyReferenceHashtable[dataReader["Kürzel"]];

                    if (reference != null && dataReader["Quelle der Titelangaben"] != DBNull.Value)
                        reference.SourceOfBibliographicInformation = dataReader["Quelle der Titelangaben"].ToString();
                }
            }
        }

        /// <summary>
        /// Turns tblStandortdaten rows into locations. The four per-library call-number columns are
        /// bound to real library names only when GetLibraries finds exactly four entries in the
        /// local LiteRat installation. Otherwise each column gets a generically named library. A
        /// BesitzerID adds an owner location named from tlkpBesitzerStifter. An error in one owner
        /// entry skips that row; any other error ends the loop and keeps the locations added so
        /// far.
        /// </summary>
        void AddLocation(OleDbDataReader dataReader)
        {
            Library library = null;

            if (Environment.VerboseLogging)
                Log.Verbose(string.Empty, "LiteRat: Starting FindLiteRatInstallPath()", null);

            Reference reference;

            // Yields one of three results. It returns a path to an existing file, or an empty
            // string when the INI file or the named database is missing. It returns null when the
            // INI file has no SystemDB line. GetLibraries treats both empty and null as no
            // libraries.
            string literatInstallPath = FindLiteRatInstallPath();

            if (Environment.VerboseLogging)
                Log.Verbose(string.Empty, "Literat path for \"Locations\"", "{0}", literatInstallPath);

            if (Environment.VerboseLogging)
                Log.Verbose(string.Empty, "Ending FindLiteRatInstallPath.", null);

            string libraryText = string.Empty;

            if (Environment.VerboseLogging)
                Log.Verbose(string.Empty, "LiteRat: Starting GetLibraries()", null);

            // Holds up to four Library objects, in the order GetLibraries read them.
            ArrayList librariesFromLiteRat = GetLibraries(literatInstallPath);

            if (literatInstallPath != null)
                if (Environment.VerboseLogging)
                    Log.Verbose(string.Empty, "LiteRat path for \"Libraries\"", "{0}", literatInstallPath);

            if (librariesFromLiteRat == null)
                librariesFromLiteRat = new ArrayList();

            try
            {
                while (dataReader.Read())
                {
                    if (this.CancelRequested)
                        return;

                    // Rows whose Kürzel was not registered by the reference passes are skipped.
                    reference = (Reference)_citationKeyReferenceHashtable[dataReader["Kürzel"]];
                    if (reference == null)
                        continue;
                    if (dataReader["Standorte in Bibliothek 1"] != DBNull.Value)
                    {
                        libraryText = dataReader["Standorte in Bibliothek 1"].ToString();

                        // With exactly four names from Grundeinstellungen, column 1 maps to index
                        // 0, column 2 to index 1, and so on. Any other count, including none,
                        // creates a new library per cell, named with the localized word plus the
                        // column number. Rows therefore do not share these library objects.
                        if (librariesFromLiteRat.Count == 4)
                            library = (Library)librariesFromLiteRat[0];
                        else
                            library = new Library(this.Project, ZenlaNia.Resources.Entities.Library + " 1");

                        Location location = new Location(reference, LocationType.Library, string.Empty, string.Empty);

                        location.Library = library;
                        location.CallNumber = libraryText;
                        reference.Locations.Add(location);
                    }

                    if (dataReader["Standorte in Bibliothek 2"] != DBNull.Value)
                    {
                        libraryText = dataReader["Standorte in Bibliothek 2"].ToString();

                        if (librariesFromLiteRat.Count == 4)
                            library = (Library)librariesFromLiteRat[1];
                        else
                            library = new Library(this.Project, ZenlaNia.Resources.Entities.Library + " 2");

                        Location location = new Location(reference, LocationType.Library, string.Empty, string.Empty);
                        location.Library = library;
                        location.CallNumber = libraryText;
                        reference.Locations.Add(location);
                    }

                    if (dataReader["Standorte in Bibliothek 3"] != DBNull.Value)
                    {
                        libraryText = dataReader["Standorte in Bibliothek 3"].ToString();

                        if (librariesFromLiteRat.Count == 4)
                            library = (Library)librariesFromLiteRat[2];
                        else
                            library = new Library(this.Project, ZenlaNia.Resources.Entities.Library + " 3");

                        Location location = new Location(reference, LocationType.Library, string.Empty, string.Empty);
                        location.Library = library;
                        location.CallNumber = libraryText;
                        reference.Locations.Add(location);
                    }

                    if (dataReader["Standorte in Bibliothek 4"] != DBNull.Value)
                    {
                        libraryText = dataReader["Standorte in Bibliothek 4"].ToString();

                        if (librariesFromLiteRat.Count == 4)
                            library = (Library)librariesFromLiteRat[3];
                        else
                            library = new Library(this.Project, ZenlaNia.Resources.Entities.Library + " 4");

                        Location location = new Location(reference, LocationType.Library, string.Empty, string.Empty);
                        location.Library = library;
                        location.CallNumber = libraryText;
                        reference.Locations.Add(location);
                    }

                    // Further libraries always get a new library numbered 5, whatever GetLibraries
                    // returned.
                    if (dataReader["Standorte in weiteren Bibliotheken"] != DBNull.Value)
                    {
                        libraryText = dataReader["Standorte in weiteren Bibliotheken"].ToString();
                        library = new Library(this.Project, ZenlaNia.Resources.Entities.Library + " 5");

                        Location location = new Location(reference, LocationType.Library, string.Empty, string.Empty);
                        location.Library = library;
                        location.CallNumber = libraryText;
                        reference.Locations.Add(location);
                    }

                    if (dataReader["BesitzerID"] != DBNull.Value)
                    {
                        // Only owners loaded into _privateCollectionItemsHashtable at the start of
                        // ImportAll are used. An unknown BesitzerID adds nothing.
                        if (_privateCollectionItemsHashtable.ContainsKey(dataReader["BesitzerID"].ToString()))
                        {
                            try
                            {
                                Location location = new Location(reference, LocationType.Library, string.Empty, string.Empty);

                                string defaultLibraryText = "LiteRat Besitzer/Leihgeber";
                                libraryText = _privateCollectionItemsHashtable[dataReader["BesitzerID"].ToString()].ToString();

                                // The owner's name is passed along with a new library called
                                // "LiteRat Besitzer/Leihgeber". A new library object is created
                                // for each such row.
                                reference.Locations.Add(new Library(Project, defaultLibraryText), libraryText);
                            }
                            catch (Exception ex)
                            {
                                // A failure on this one entry is logged as a warning, and the loop
                                // moves on to the next row.
                                Log.Warning(ex, string.Empty, ex.Message, null);
                                continue;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure ends location import. Locations added for earlier rows stay,
                // and ImportAll continues with its next stage.
                Log.Error(ex, string.Empty, ex.Message, null);
            }
        }

        /// <summary>
        /// Reads tblPrivateNotizen. A Kommentar replaces the reference's Notes with "Benutzername:
        /// Kommentar", so when several rows share a Kürzel the last one read wins. A Leihfrist adds
        /// a Return task due on that date. There is no try block here: a failure propagates to the
        /// Notes stage of ImportAll, which logs it, closes the connection and rethrows, so the
        /// import ends with an error status.
        /// </summary>
        void AddNotes(OleDbDataReader dataReader)
        {
            Reference reference = null;

            while (dataReader.Read())
            {
                if (dataReader["Kommentar"] != DBNull.Value)
                {
                    if (_citationKeyReferenceHashtable.ContainsKey(dataReader["Kürzel"]))
                    {
                        reference = (Reference)_citationKeyReferenceHashtable[dataReader["Kürzel"]];

                        // Concatenation turns a DBNull Benutzername into empty text, giving ":
                        // comment" for a note without a user.
                        reference.Notes = dataReader["Benutzername"] + ": " + dataReader["Kommentar"];
                    }
                }

                if (dataReader["Leihfrist"] != DBNull.Value)
                {
                    if (_citationKeyReferenceHashtable.ContainsKey(dataReader["Kürzel"]))
                    {
                        reference = (Reference)_citationKeyReferenceHashtable[dataReader["Kürzel"]];

                        TaskItem taskItem = new TaskItem(reference, KnownTaskName.Return.ToString());
                        // The cell is converted to text and parsed back with DateTime.Parse under
                        // the current culture. Text that does not parse throws FormatException,
                        // which ends the import as described above.
                        taskItem.DueDate = DateTime.Parse(dataReader["Leihfrist"].ToString());
                        taskItem.State = TaskState.NotStarted;
                        reference.Tasks.Add(taskItem);
                    }
                }
            }
        }

        /// <summary>
        /// Turns each tblZitate row into a quotation on its reference. The Zitat text becomes RTF
        /// and LiteRat inline markers become RTF formatting. Seitenart selects the page range, a
        /// topic area becomes a category, and the core statement is derived last. A failure on any
        /// row ends the whole pass, but quotations already added stay. A cancel request ends the
        /// pass without logging.
        /// </summary>
        void AddQuotations(OleDbDataReader dataReader)
        {
            try
            {
                Category category;
                KnowledgeItem quotation;
                Reference reference;
                string preferedText = string.Empty;
                string startPage = string.Empty;
                string formattedStartPage = string.Empty;
                string endPage = string.Empty;
                int startIndex = 0;

                while (dataReader.Read())
                {
                    if (this.CancelRequested)
                        return;

                    reference = (Reference)_citationKeyReferenceHashtable[dataReader["Kürzel"]];

                    if (reference == null)
                        continue;
                    // The quotation is tied to its reference here but joins reference.Quotations
                    // only at the end of the loop body. A row that throws midway is therefore not
                    // added.
                    quotation = new KnowledgeItem(reference);
                    preferedText = RtfUtility.PlainTextToRtf(dataReader["Zitat"].ToString());

                    // Pairs of "##" mark bold text. The matches are collected from the text before
                    // editing. Each iteration re-finds the first remaining pair with Regex.Match
                    // and replaces it, which works because each replacement removes that pair's
                    // delimiters. Example: "a ##b## c" becomes "a \b b\b0  c". The inserted space
                    // ends the \b control word and is consumed by RTF, as is the space after \b0.
                    foreach (var bold in from Match match in Regex.Matches(preferedText, "##.+?##") select match)
                    {
                        startIndex = Regex.Match(preferedText, "##.+?##").Index;
                        formattedStartPage = Regex.Replace(bold.Value, "##", string.Empty);
                        // No delimiter space is added when the content starts with a space, which
                        // then serves as the delimiter. Nor is one added when it starts with
                        // another marker, so nested markup stays adjacent. Example: "##//x//##"
                        // becomes "\b//x//\b0 ", and the italic pass then turns it into "\b\i x\i0
                        // \b0 ".
                        if (!formattedStartPage.StartsWith(" ") &&
                            !formattedStartPage.StartsWith("//") &&
                            !formattedStartPage.StartsWith("__"))
                            formattedStartPage = formattedStartPage.Insert(0, " ");

                        formattedStartPage = formattedStartPage.Insert(0, @"\b");
                        formattedStartPage = formattedStartPage.Insert(formattedStartPage.Length, @"\b0 ");
                        preferedText = preferedText.Remove(startIndex, bold.Value.Length);
                        preferedText = preferedText.Insert(startIndex, formattedStartPage);
                    }

                    // Same procedure for "//" pairs, producing italics with \i and \i0.
                    foreach (var bold in from Match match in Regex.Matches(preferedText, "//.+?//") select match)
                    {
                        startIndex = Regex.Match(preferedText, "//.+?//").Index;
                        formattedStartPage = Regex.Replace(bold.Value, "//", string.Empty);
                        if (!formattedStartPage.StartsWith(" ") &&
                            !formattedStartPage.StartsWith("##") &&
                            !formattedStartPage.StartsWith("__"))
                            formattedStartPage = formattedStartPage.Insert(0, " ");

                        formattedStartPage = formattedStartPage.Insert(0, @"\i");
                        formattedStartPage = formattedStartPage.Insert(formattedStartPage.Length, @"\i0 ");
                        preferedText = preferedText.Remove(startIndex, bold.Value.Length);
                        preferedText = preferedText.Insert(startIndex, formattedStartPage);
                    }

                    foreach (var bold in from Match match in Regex.Matches(preferedText, "__.+?__") select match)
                    {
                        startIndex = Regex.Match(preferedText, "__.+?__").Index;
                        formattedStartPage = Regex.Replace(bold.Value, "__", string.Empty);
                        if (!formattedStartPage.StartsWith(" ") &&
                            !formattedStartPage.StartsWith("//") &&
                            !formattedStartPage.StartsWith("##"))
                            formattedStartPage = formattedStartPage.Insert(0, " ");

                        formattedStartPage = formattedStartPage.Insert(0, @"\ul");
                        formattedStartPage = formattedStartPage.Insert(formattedStartPage.Length, @"\ulnone ");
                        preferedText = preferedText.Remove(startIndex, bold.Value.Length);
                        preferedText = preferedText.Insert(startIndex, formattedStartPage);
                    }

                    quotation.TextRtf = preferedText;


                    // Seitenart chooses which pair of page columns holds the range: 1 Roman
                    // numerals, 2 numbers, 3 free text. For any other value, startPage and endPage
                    // are empty.
                    switch (dataReader["Seitenart"].ToString())
                    {
                        case "1":
                            startPage = dataReader["Von Seite (Römisch)"].ToString();
                            endPage = dataReader["Bis Seite (Römisch)"].ToString();
                            break;

                        case "2":
                            startPage = dataReader["Von Seite (Zahl)"].ToString();
                            endPage = dataReader["Bis Seite (Zahl)"].ToString();
                            break;

                        case "3":
                            startPage = dataReader["Von Seite (Text)"].ToString();
                            endPage = dataReader["Bis Seite (Text)"].ToString();
                            break;

                        default:
                            startPage = string.Empty;
                            endPage = string.Empty;
                            break;
                    }

                    // An empty end page gives a single page; otherwise the range is "start-end".
                    // Example: Seitenart "2" with pages 12 and 15 gives "12-15", and 12 with an
                    // empty end gives "12". An unknown Seitenart passes an empty string.
                    quotation.PageRange = quotation.PageRange.Update(string.IsNullOrEmpty(endPage) ? startPage : $"{startPage}-{endPage}");

                    // A zero or empty ThemenbereichID means no topic area. The name is looked up
                    // in _categoryHashtable and gets the same "/" and "\" to "-" replacement that
                    // ImportAll applied when it created the categories, so FindName can match it.
                    // A failed lookup is logged as a warning, and the quotation is still added.
                    if (dataReader["ThemenbereichID"] != DBNull.Value && dataReader["ThemenbereichID"].ToString() != "0")
                    {
                        try
                        {
                            if (_categoryHashtable[dataReader["ThemenbereichID"].ToString()] != null)
                            {
                                preferedText = _categoryHashtable[dataReader["ThemenbereichID"].ToString()].ToString();
                                preferedText = preferedText.Replace("/", "-");
                                preferedText = preferedText.Replace("\\", "-");

                                // The search goes through the top level of ProjectCategories when
                                // the project has no categories, and otherwise through the
                                // children of ProjectCategories[0]. A null result leaves the
                                // quotation without a category.
                                if (!this.Project.AllCategories.Any())
                                {
                                    category = ProjectCategories.FindName(preferedText);
                                }
                                else
                                {
                                    category = ProjectCategories[0].Categories.FindName(preferedText);
                                }

                                if (category != null)
                                {
                                    quotation.Categories.Add(category);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warning(ex, string.Empty, ex.Message, null);
                        }
                    }

                    // Derived once text, page range and category are in place; the quotation then
                    // joins its reference.
                    quotation.CoreStatement = quotation.BuildAutoCoreStatement();
                    reference.Quotations.Add(quotation);
                }
            }
            catch (Exception ex)
            {
                // The error ends the pass for all remaining rows.
                Log.Error(ex, string.Empty, ex.Message, null);
                return;
            }
        }

        /// <summary>
        /// Reads tblZuordnungenRezensionen and adds a project entity link from the reference with
        /// Kürzel to the reference with Kürzel der Quelle mit Rezension, carrying Seiten as target
        /// data. Both references must have been registered by the reference passes, otherwise the
        /// row is skipped. An error is logged as a warning and ends the pass without rethrowing, so
        /// ImportAll carries on.
        /// </summary>
        void AddReviews(OleDbDataReader dataReader)
        {
            try
            {
                Reference sourceReference;
                Reference targetReference = null;

                while (dataReader.Read())
                {
                    if (_citationKeyReferenceHashtable.ContainsKey(dataReader["Kürzel"]))
                    {
                        sourceReference = (Reference)_citationKeyReferenceHashtable[dataReader["Kürzel"]];

                        if (_citationKeyReferenceHashtable.ContainsKey(dataReader["Kürzel der Quelle mit Rezension"]))
                        {
                            targetReference = (Reference)_citationKeyReferenceHashtable[dataReader["Kürzel der Quelle mit Rezension"]];
                            if (targetReference != null && sourceReference != null)
                            {
                                EntityLink link = new EntityLink(this.Project);
                                link.Source = sourceReference;
                                link.Target = targetReference;
                                link.TargetData = dataReader["Seiten"].ToString();
                                this.Project.EntityLinks.Add(link);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, string.Empty, ex.Message, null);
                return;
            }
        }

        /// <summary>
        /// Reads tblArbeitsaufträge and adds up to five tasks per row to the matching reference.
        /// Each of the four flag columns creates a task whenever its text is anything but "False".
        /// Its paired erledigt column set to "True" marks the task done; otherwise the task is not
        /// started. A Textvermerk, when present, creates an Other task carrying the note text.
        /// Unknown Kürzel values are skipped, and a cancel request ends the loop.
        /// </summary>
        void AddTasks(OleDbDataReader dataReader)
        {
            while (dataReader.Read())
            {
                if (this.CancelRequested)
                    return;

                TaskItem taskItem;
                var reference = (Reference)_citationKeyReferenceHashtable[dataReader["Kürzel"]];
                if (reference == null)
                    continue;

                if (dataReader["Entleihen"].ToString() != "False")
                {
                    taskItem = new TaskItem(reference, KnownTaskName.Borrow.ToString());
                    if (dataReader["Entleihen erledigt"].ToString() == "True")
                        taskItem.State = TaskState.Done;
                    else
                        taskItem.State = TaskState.NotStarted;
                    reference.Tasks.Add(taskItem);
                }

                if (dataReader["Kopieren"].ToString() != "False")
                {
                    taskItem = new TaskItem(reference, KnownTaskName.Photocopy.ToString());
                    if (dataReader["Kopieren erledigt"].ToString() == "True")
                        taskItem.State = TaskState.Done;
                    else
                        taskItem.State = TaskState.NotStarted;
                    reference.Tasks.Add(taskItem);
                }

                if (dataReader["Titelangaben prüfen"].ToString() != "False")
                {
                    taskItem = new TaskItem(reference, KnownTaskName.VerifyBibliographicInformation.ToString());
                    if (dataReader["Prüfung erledigt"].ToString() == "True")
                        taskItem.State = TaskState.Done;
                    else
                        taskItem.State = TaskState.NotStarted;
                    reference.Tasks.Add(taskItem);
                }

                if (dataReader["Standorte eintragen"].ToString() != "False")
                {
                    // This task is named with the literal column text rather than a KnownTaskName
                    // value.
                    taskItem = new TaskItem(reference,  "Standorte eintragen");
                    if (dataReader["Eintragung erledigt"].ToString() == "True")
                        taskItem.State = TaskState.Done;
                    else
                        taskItem.State = TaskState.NotStarted;
                    reference.Tasks.Add(taskItem);
                }

                if (dataReader["Textvermerk"] != DBNull.Value)
                {
                    taskItem = new TaskItem(reference, Resources.Enums.KnownTaskName_Other);
                    taskItem.Notes = dataReader["Textvermerk"].ToString();
                    if (dataReader["Vermerk erledigt"].ToString() == "True")
                        taskItem.State = TaskState.Done;
                    else
                        taskItem.State = TaskState.NotStarted;
                    reference.Tasks.Add(taskItem);
                }
            }
        }

        /// <summary>
        /// Reads the library names configured in a LiteRat installation database; a null or missing
        /// path gives an empty list. Rows of Grundeinstellungen are taken by position, in the order
        /// the provider returns them, since the query has no ORDER BY. Positions 3 to 6 each yield
        /// a Library named by Wert, and reading stops at position 8. Example: ten rows give four
        /// libraries, while five rows give two. Any error is logged and an empty list returned; the
        /// finally block closes the reader.
        /// </summary>
        ArrayList GetLibraries(string path)
        {
            if (path == null)
                return new ArrayList();

            if (!File.Exists(path))
                return new ArrayList();

            Library library = null;
            ArrayList literatMasterData = new ArrayList();
            OleDbDataReader dataReader = null;

            try
            {
                string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + path + ";" +
                                          "User ID=; Password=";


                using (OleDbConnection dbConn = new OleDbConnection(connectionString))
                {
                    dbConn.Open();
                    OleDbCommand dataReaderCommand = new OleDbCommand(SELECT_LIBRARY, dbConn);
                    dataReader = dataReaderCommand.ExecuteReader();

                    int statementCount = 0;
                    while (dataReader.Read())
                    {
                        if (statementCount < 7 && statementCount > 2)
                        {
                            library = new Library(this.Project, dataReader["Wert"].ToString());
                            literatMasterData.Add(library);
                        }
                        else if (statementCount > 7)
                        {
                            break;
                        }

                        statementCount++;

                    }

                    // Returning inside the using closes the connection. The finally block below
                    // still runs afterwards and closes the reader.
                    return literatMasterData;
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, string.Empty, ex.Message, null);
                return new ArrayList();
            }
            finally
            {
                try
                {
                    if (dataReader != null)
                        dataReader.Close();
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, string.Empty, ex.Message, null);
                }

            }
        }
        
        /// <summary>
        /// Finds the LiteRat database through LITERAT.ini in the Windows directory. That directory
        /// is the system directory, lowercased, with "system32" and then "system" removed. Example:
        /// "C:\Windows\System32" gives "c:\windows\". The first line starting with "SystemDB" has
        /// "SystemDB=" removed and "system.mda" replaced by "LiteRat.mdb". So
        /// "SystemDB=C:\LiteRat\system.mda" gives "C:\LiteRat\LiteRat.mdb". Both replacements are
        /// case-sensitive.
        /// </summary>
        string FindLiteRatInstallPath()
        {
            const string prefix = "SystemDB=";
            const string suffix = "system.mda";
            const string replace = "LiteRat.mdb";
            const string sourceFile = "LITERAT.ini";
            string line = string.Empty;
            
            try
            {
                string windows = System.Environment.SystemDirectory.ToLower();
                windows = windows.Replace("system32", string.Empty);
                windows = windows.Replace("system", string.Empty);
                if (File.Exists(windows + "\\" + sourceFile))
                {
                    using (TextReader tr = File.OpenText(windows + "\\" + sourceFile))
                    {
                        while ((line = tr.ReadLine()) != null)
                        {
                            if (line.StartsWith("SystemDB"))
                            {
                                line = line.Replace(prefix, string.Empty);
                                line = line.Replace(suffix, replace);

                                // A SystemDB entry pointing to a missing file gives an empty
                                // string.
                                if (!File.Exists(line))
                                    line = string.Empty;

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, string.Empty, ex.Message, null);
            }

            // The result is still empty when the INI file is absent. It is null when the file was
            // read to the end without a SystemDB line, because the loop assigns the last ReadLine
            // result.
            return line;
        }

        /// <summary>
        /// Maps LiteRat's Formaler Dokumententyp codes "0" to "8" to reference types; any other
        /// text gives Unknown. Both reference passes call it, and the AllowedChildren of the result
        /// decides which pass imports a row.
        /// </summary>
        ReferenceType GetReferenceType(string referenceTypeNumber)
        {
            switch (referenceTypeNumber)
            {
                case "0":
                    return ReferenceType.Unknown;

                case "1":
                    return ReferenceType.Contribution;

                case "2":
                    return ReferenceType.JournalArticle;

                case "3":
                    return ReferenceType.BookEdited;

                case "4":
                    return ReferenceType.Book;

                case "5":
                    return ReferenceType.Thesis;

                case "6":
                    return ReferenceType.UnpublishedWork;

                case "7":
                    return ReferenceType.NewspaperArticle;

                case "8":
                    return ReferenceType.AudioOrVideoDocument;

                default:
                    return ReferenceType.Unknown;
            }
        }

        /// <summary>
        /// Counts rows by reading the whole result of a select * query, one Read per row, so its
        /// cost grows with the table size. Example: a table of 250 rows returns 250.
        /// </summary>
        static int ExecuteScalar(string cmdText, OleDbConnection con)
        {
            int count = 0;

            using (OleDbCommand dbCmd = new OleDbCommand(cmdText, con))
            {
                IDataReader dataReader = dbCmd.ExecuteReader();
                while (dataReader.Read())
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Estimates the import size for a file as the sum of row counts of the tables the import
        /// reads. As a side effect, it stores the tblTitelangaben count in the static
        /// _referencesCount. If opening or any count fails, the error is logged and the sum
        /// gathered so far is returned, which is 0 when the connection cannot be opened.
        /// </summary>
        public static int CalculateSize(string path)
        {
            int count = 0;
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + path + ";" +
                                      "User ID=Admin; Password=";

            using (OleDbConnection dbConn = new OleDbConnection(connectionString))
            {
                try
                {
                    dbConn.Open();

                    count = ExecuteScalar(SELECT_TITELANGABEN, dbConn);
                    _referencesCount = count;
                    count += ExecuteScalar(SELECT_KEYWORDS, dbConn);
                    count += ExecuteScalar(SELECT_AUTOREN, dbConn);
                    count += ExecuteScalar(SELECT_ARBEITSVERMERKE, dbConn);
                    count += ExecuteScalar(SELECT_JOURNALS, dbConn);
                    count += ExecuteScalar(SELECT_QUOTATIONS, dbConn);
                    count += ExecuteScalar(SELECT_CATEGORY, dbConn);
                    count += ExecuteScalar(SELECT_CATEGORYREFERENCE, dbConn);
                    count += ExecuteScalar(SELECT_ARBEITSVERMERKE, dbConn);
                    count += ExecuteScalar(SELECT_LOCATIONS, dbConn);
                    count += ExecuteScalar(SELECT_NOTES, dbConn);
                    count += ExecuteScalar(SELECT_REVIEWS, dbConn);
                    count += ExecuteScalar(SELECT_ASSETS, dbConn);
                    count += ExecuteScalar(SELECT_PRIVATEMARKS, dbConn);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, string.Empty, ex.Message, null);
                }
            }

            return count;
        }

        /// <summary>
        /// Runs the import in fixed stages on one connection. Lookup stages fill the hashtables
        /// that the reference passes need, and the reference passes fill
        /// _citationKeyReferenceHashtable, which every later stage needs. Most stages log and
        /// rethrow on failure; the outer catch turns that into an Error progress status and skips
        /// EndImport. The two Locations stages swallow their errors. A cancel during the reference
        /// passes reports Cancel and returns.
        /// </summary>
        public override void ImportAll()
        {

            OleDbDataReader reader = null;

            #region Connection and Database
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + ((FileImportDataExchangeProperty)DataExchangeProperty).FileName + ";" +
                                      "User ID=Admin; Password=";
            using (OleDbConnection dbConn = new OleDbConnection(connectionString))
            {
                try
                {
                    dbConn.Open();
                    OleDbCommand dataReaderCommand;
                    // The row count sets the progress total and decides below whether any
                    // references are read.
                    _referencesCount = ExecuteScalar(SELECT_TITELANGABEN, dbConn);
                    OnProgress(_referencesCount);

                    #region PrivateCollectionItems
                    // Owners from tlkpBesitzerStifter: BesitzerID maps to Name, and rows without a
                    // Name are skipped. AddLocation reads this table later. A repeated BesitzerID
                    // makes Hashtable.Add throw, which fails the whole import.
                    try
                    {
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"PrivateCollectionItems\".", null);
                        dataReaderCommand = new OleDbCommand(SELECT_ASSETS, dbConn);
                        reader = dataReaderCommand.ExecuteReader();

                        while (reader.Read())
                        {
                            if (reader["Name"] != DBNull.Value)
                            {
                                _privateCollectionItemsHashtable.Add(reader["BesitzerID"].ToString(),
                                                                 reader["Name"].ToString());
                            }
                        }

                        reader.Close();
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"PrivateCollectionItems\".", null);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, string.Empty, ex.Message, null);
                        throw;
                    }
                    #endregion

                    #region Periodicals
                    // Periodical titles by ZeitschriftID, needed by AddReferenceFieldValue in the
                    // reference passes. Rows without a title are skipped, and a repeated
                    // ZeitschriftID fails the import.
                    try
                    {
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"Periodicals\".", null);

                        dataReaderCommand = new OleDbCommand(SELECT_JOURNALS, dbConn);
                        reader = dataReaderCommand.ExecuteReader();

                        while (reader.Read())
                        {
                            if (reader["Titel"] != DBNull.Value)
                            {
                                _periodicalHashtable.Add(reader["ZeitschriftID"].ToString(),
                                                        reader["Titel"].ToString());

                            }
                        }

                        reader.Close();
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Periodicals\".", null);

                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        dbConn.Close();
                        throw;
                    }
                    #endregion

                    #region Categories
                    // Topic areas from tlkpThemenbereiche. Each ThemenbereichID maps to its raw
                    // name in _categoryHashtable, and a category is created with "/" and "\"
                    // replaced by "-". If the project already had categories, the new ones go
                    // under a new parent category named after the file and the current time;
                    // otherwise they become top-level entries. The list is then sorted by name in
                    // the current culture.
                    try
                    {
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"CategoryReference\".", null);

                        using (dataReaderCommand = new OleDbCommand(SELECT_CATEGORY, dbConn))
                        using (reader = dataReaderCommand.ExecuteReader())
                        {
                            Category parentCategory = null;
                            Category category = null;

                            if (this.Project.AllCategories.Count > 0)
                            {
                                string fileName = new FileInfo(((FileImportDataExchangeProperty)DataExchangeProperty).FileName).Name;
                                // Drops a four-character extension, so "Bib.mdb" gives "Bib". A
                                // file name shorter than four characters makes Remove throw and
                                // fails the import.
                                fileName = fileName.Remove(fileName.Length - 4);

                                parentCategory = new Category(Project, string.Format(Resources.Strings.LiteRatParentCategoryName, fileName, DateTime.Now.ToString()));
                                ProjectCategories.Add(parentCategory);
                            }

                            while (reader.Read())
                            {
                                _categoryHashtable.Add(reader["ThemenbereichID"].ToString(), reader["Themenbereich"].ToString());
                                var preferedText = reader["Themenbereich"].ToString();
                                preferedText = preferedText.Replace("/", "-");
                                preferedText = preferedText.Replace("\\", "-");

                                if (parentCategory != null)
                                {
                                    category = parentCategory.Categories.Add(preferedText);
                                }
                                else
                                {
                                    category = new Category(Project, preferedText);
                                    ProjectCategories.Add(category);
                                }
                            }
                        }

                        ProjectCategories.Sort((x, y) => StringComparer.CurrentCulture.Compare(x.Name, y.Name));

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"CategoryReference\".", null);

                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        throw;
                    }
                    #endregion

                    Reference reference = null;
                    dataReaderCommand = new OleDbCommand(SELECT_TITELANGABEN, dbConn);

                    #region 1st level: References
                    try
                    {
                        // With no title rows, EndImport is called here. The remaining stages still
                        // run, and those that look up references find none.
                        if (_referencesCount == 0)
                        {
                            this.EndImport();
                        }
                        else
                        {
                            dataReaderCommand.CommandText = SELECT_TITELANGABEN;
                            reader = dataReaderCommand.ExecuteReader();
                            reference = null;

                            if (Environment.VerboseLogging)
                                Log.Verbose(string.Empty, "Starting LiteRat \"References\".", null);

                            // First pass: only types that allow child references are filled and
                            // registered, so every possible parent is in _parentReferenceHashtable
                            // before the second pass. A Reference object is built for every typed
                            // row; objects of childless types are dropped here and rebuilt in the
                            // second pass. Rows without a Formaler Dokumententyp are skipped in
                            // both passes and never get a citation key entry.
                            while (reader.Read())
                            {
                                if (CancelRequested)
                                {
                                    OnProgress(ProgressStatus.Cancel);
                                    return;
                                }

                                if (reader["Formaler Dokumententyp"] != DBNull.Value)
                                {
                                    reference = new Reference(Project, GetReferenceType(reader["Formaler Dokumententyp"].ToString()));
                                }
                                else
                                {
                                    continue;
                                }

                                if (reference.ReferenceType.AllowedChildren.Any())
                                {
                                    AddReferenceFieldValue(reference, reader);
                                    // Registered even when AddReferenceFieldValue logged a
                                    // failure. A repeated Kürzel throws here and ends the import
                                    // with an error.
                                    _citationKeyReferenceHashtable.Add(reader["Kürzel"].ToString(), reference);
                                }
                            }

                            reader.Close();
                            // The same command runs again, so the second pass reads the table from
                            // the start.
                            reader = dataReaderCommand.ExecuteReader();
                            #endregion

                            #region 2nd level: References
                            // Second pass: only rows whose type allows no children.
                            while (reader.Read())
                            {
                                if (CancelRequested)
                                {
                                    OnProgress(ProgressStatus.Cancel);
                                    return;
                                }

                                if (reader["Formaler Dokumententyp"] != DBNull.Value)
                                {
                                    if (!GetReferenceType(reader["Formaler Dokumententyp"].ToString()).AllowedChildren.Any())
                                    {
                                        reference = new Reference(Project, GetReferenceType(reader["Formaler Dokumententyp"].ToString()));
                                        AddReferenceFieldValue(reference, reader);

                                        if (reference.ReferenceType.GetAllowedParents().Any())
                                        {
                                            // A child is linked only when its type allows parents
                                            // and its Monographie-Kürzel is non-empty. That key
                                            // must also name a reference whose type allows
                                            // children. _parentReferenceHashtable also holds
                                            // second-pass references, and the AllowedChildren test
                                            // rejects those as parents. An unknown
                                            // Monographie-Kürzel leaves the reference without a
                                            // parent.
                                            if (reader["Monographie-Kürzel"] != DBNull.Value &&
                                                reader["Monographie-Kürzel"].ToString().Length > 0)
                                                {
                                                if (_parentReferenceHashtable.ContainsKey(reader["Monographie-Kürzel"].ToString()))
                                                {
                                                    Reference parent = (Reference)_parentReferenceHashtable[reader["Monographie-Kürzel"].ToString()];
                                                    if (parent != null)
                                                        if (parent.ReferenceType.AllowedChildren.Count > 0)
                                                            reference.ParentReference = parent;
                                                }
                                            }
                                        }

                                        _citationKeyReferenceHashtable.Add(reader["Kürzel"].ToString(), reference);
                                    }
                                }
                            }

                            reader.Close();
                            
                            if (Environment.VerboseLogging)
                                Log.Verbose(string.Empty, "Ending LiteRat \"References\".", null);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        dbConn.Close();
                        throw;
                    }
                    #endregion

                    #region Private Markierungen
                    // Private marks: tlkpPrivateMarkierungen maps each MarkierungsID to the mark
                    // text and to the user name. Each row of tblZuordnungenPrivateMarkierungen
                    // whose Kürzel and MarkierungsID are both known then adds a new category,
                    // named after the mark, directly to that reference's category list. These
                    // categories are not added to ProjectCategories, and every assignment gets its
                    // own category object.
                    try
                    {
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"Private Markierungen\".", null);

                        dataReaderCommand = new OleDbCommand(SELECT_PRIVATEMARKS, dbConn);
                        reader = dataReaderCommand.ExecuteReader();

                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (reader["MarkierungsID"] != DBNull.Value)
                                {
                                    // A repeated MarkierungsID makes Add throw, which fails the
                                    // import.
                                    _privateMarksHashtable.Add(reader["MarkierungsID"].ToString(), reader["Markierung"].ToString());
                                    _privateMarksUserHashtable.Add(reader["MarkierungsID"].ToString(), reader["Benutzername"].ToString());
                                }
                            }
                        }

                        reader.Close();

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Private Markierungen\".", null);

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"Private Markierungen Reference\".", null);

                        dataReaderCommand = new OleDbCommand(SELECT_PRIVATEMARKSREFERENCE, dbConn);
                        reader = dataReaderCommand.ExecuteReader();


                        string zitekey = string.Empty;
                        string privMarker = string.Empty;
                        Reference reference2 = null;

                        Category cat = null;
                        while (reader.Read())
                        {

                            if (reader["Kürzel"] != DBNull.Value)
                            {
                                zitekey = reader["Kürzel"].ToString();

                                if (this._citationKeyReferenceHashtable.ContainsKey(zitekey))
                                {
                                    reference2 = (Reference)_citationKeyReferenceHashtable[zitekey];

                                    var markId = reader["MarkierungsID"].ToString();

                                    if (this._privateMarksHashtable.ContainsKey(markId))
                                    {
                                        privMarker = _privateMarksHashtable[markId].ToString();
                                        cat = new Category(Project, privMarker);
                                        reference2._categories.Add(cat);
                                    }
                                }
                            }
                        }
                        reader.Close();

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Private Markierungen Reference\".", null);

                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        dbConn.Close();
                        throw;
                    }
                    #endregion

                    #region Categories Reference
                    // Topic assignments from tblZuordnungenThemenbereiche. A row is used when its
                    // Kürzel is registered and its ThemenbereichID is known. That reference gets
                    // the category found by the same name normalization and lookup as in
                    // AddQuotations. The inner catch ends the loop on the first error but lets the
                    // import go on.
                    try
                    {
                        this.OnProgress(new ProgressEventArgs(this, ProgressStatus.StatusChange,
                                new ProgressEventArgsDetails(Resources.ResourceHelper.ImportProgressStatusChangedCaption(ReferencePropertyId.Categories.ToString()), 0, true, false)));

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"CategoryReference\".", null);

                        dataReaderCommand = new OleDbCommand(SELECT_CATEGORYREFERENCE, dbConn);
                        reader = dataReaderCommand.ExecuteReader();
                        Category cat = null;
                        reference = null;

                        try
                        {
                            while (reader.Read())
                            {
                                // The check looks up by the raw cell value and the fetch by its
                                // text; for a text cell both use the same key.
                                if (_citationKeyReferenceHashtable[reader["Kürzel"]] != null)
                                {
                                    reference = (Reference)_citationKeyReferenceHashtable[reader["Kürzel"].ToString()];

                                    if (_categoryHashtable[reader["ThemenbereichID"].ToString()] != null)
                                    {
                                        var ctemp = _categoryHashtable[reader["ThemenbereichID"].ToString()].ToString();
                                        ctemp = ctemp.Replace("/", "-");
                                        ctemp = ctemp.Replace("\\", "-");

                                        if (!this.Project.AllCategories.Any())
                                        {
                                            cat = ProjectCategories.FindName(ctemp);
                                        }
                                        else
                                        {
                                            cat = ProjectCategories[0].Categories.FindName(ctemp);
                                        }

                                        if (cat != null)
                                        {
                                            reference._categories.Add(cat);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warning(ex, string.Empty, ex.Message, null);
                        }

                        reader.Close();

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"CategoryReference\".", null);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        dbConn.Close();
                        throw;
                    }
                    #endregion

                    #region Quotations
                    try
                    {
                        this.OnProgress(new ProgressEventArgs(this, ProgressStatus.StatusChange,
                                new ProgressEventArgsDetails(Resources.ResourceHelper.ImportProgressStatusChangedCaption(ReferencePropertyId.Quotations.ToString()), 0, true, false)));

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"Quotations\".", null);

                        // The using blocks dispose the reader and command even when AddQuotations
                        // returns early on cancel or error.
                        using (dataReaderCommand = new OleDbCommand(SELECT_QUOTATIONS, dbConn))
                        using (reader = dataReaderCommand.ExecuteReader())
                            AddQuotations(reader);

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Quotations\".", null);
                        
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        throw;
                    }
                    #endregion

                    #region Infos
                    // Work notes feed AddInfos. The Arbeitsvermerke stage reads the same table
                    // again for the Beigaben column.
                    try
                    {
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"Infos\".", null);

                        dataReaderCommand = new OleDbCommand(SELECT_ARBEITSVERMERKE, dbConn);
                        reader = dataReaderCommand.ExecuteReader();
                        AddInfos(reader);
                        reader.Close();

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Infos\".", null);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        dbConn.Close();
                        throw;
                    }
                    #endregion

                    #region Tasks
                    // A task failure rethrows without closing the connection here; the using block
                    // closes it when ImportAll exits.
                    try
                    {
                        this.OnProgress(new ProgressEventArgs(this, ProgressStatus.StatusChange,
                                new ProgressEventArgsDetails(Resources.ResourceHelper.ImportProgressStatusChangedCaption(ReferencePropertyId.Tasks.ToString()), 0, true, false)));

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting Literat \"Tasks\".", null);

                        dataReaderCommand = new OleDbCommand(SELECT_TASKS, dbConn);
                        reader = dataReaderCommand.ExecuteReader();
                        AddTasks(reader);
                        reader.Close();

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Tasks\".", null);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        throw;
                    }
                    #endregion

                    #region Locations
                    // This stage's catch does not rethrow, and AddLocation logs its own errors, so
                    // problems here never stop the import.
                    try
                    {
                        this.OnProgress(new ProgressEventArgs(this, ProgressStatus.StatusChange,
                                new ProgressEventArgsDetails(Resources.ResourceHelper.ImportProgressStatusChangedCaption(ReferencePropertyId.Locations.ToString()), 0, true, false)));

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"Locations\".", null);

                        dataReaderCommand = new OleDbCommand(SELECT_LOCATIONS, dbConn);
                        reader = dataReaderCommand.ExecuteReader();
                        AddLocation(reader);
                        reader.Close();

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Locations.\"", null);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                    }
                    #endregion

                    #region Notes
                    try
                    {
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"Notes\".", null);

                        dataReaderCommand = new OleDbCommand(SELECT_NOTES, dbConn);
                        reader = dataReaderCommand.ExecuteReader();
                        AddNotes(reader);
                        reader.Close();

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Notes\".", null);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        dbConn.Close();
                        throw;
                    }
                    #endregion

                    #region Reviews
                    try
                    {
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"Reviews\".", null);

                        dataReaderCommand = new OleDbCommand(SELECT_REVIEWS, dbConn);
                        reader = dataReaderCommand.ExecuteReader();
                        AddReviews(reader);
                        reader.Close();

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Reviews\".", null);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        dbConn.Close();
                        throw;
                    }
                    #endregion

                    #region Keywords
                    // Project-level keywords from tlkpSchlagwörter. Each non-blank trimmed entry
                    // not already recorded in _referenceKeywords is added to ProjectKeywords, so
                    // keywords with no reference are still imported.
                    try
                    {
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"Keywords\".", null);

                        this.OnProgress(new ProgressEventArgs(this, ProgressStatus.StatusChange,
                        new ProgressEventArgsDetails(Resources.ResourceHelper.ImportProgressStatusChangedCaption(ReferencePropertyId.Keywords.ToString()), 0, true, false)));

                        dataReaderCommand = new OleDbCommand(SELECT_KEYWORDS, dbConn);
                        reader = dataReaderCommand.ExecuteReader();
                        string keywordString = string.Empty;

                        while (reader.Read())
                        {
                            keywordString = reader["Schlagwort"].ToString().Trim();
                            if (keywordString.Length > 0)
                            {
                                if (!_referenceKeywords.ContainsKey(keywordString))
                                    ProjectKeywords.Add(new Keyword(Project, keywordString));
                            }
                        }

                        reader.Close();

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Keywords\".", null);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        dbConn.Close();
                        throw;
                    }
                    #endregion

                    #region Arbeitsvermerke
                    // Beigaben replaces, for rows that have it, the Additions value that
                    // AddReferenceFieldValue set from Anmerkung.
                    try
                    {
                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Starting LiteRat \"Arbeitsvermerke\".", null);

                        dataReaderCommand = new OleDbCommand(SELECT_ARBEITSVERMERKE, dbConn);
                        reader = dataReaderCommand.ExecuteReader();
                        reference = null;

                        while (reader.Read())
                        {
                            if (reader["Beigaben"] != DBNull.Value)
                            {
                                reference = (Reference)_citationKeyReferenceHashtable[reader["Kürzel"]];
                                if (reference != null)
                                    reference.Additions = reader["Beigaben"].ToString();
                            }
                        }

                        reader.Close();

                        if (Environment.VerboseLogging)
                            Log.Verbose(string.Empty, "Ending LiteRat \"Arbeitsvermerke\".", null);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        dbConn.Close();
                        throw;
                    }
                    #endregion

                    #region Locations
                    // Runs after all location rows are in. Each reference with a parent has its
                    // locations copied to the parent, skipping any whose FullName the parent
                    // already has, and then cleared. Example: two contributions in one edited book
                    // with locations of equal FullName leave one location on the book and none on
                    // the contributions.
                    try
                    {
                        foreach (var r in this.References)
                        {
                            if (r.ParentReference != null && r.Locations.Count > 0)
                            {
                                foreach (var location in r.Locations.Clone(r.ParentReference))
                                {
                                    if (!r.ParentReference.Locations.Exists(location.FullName))
                                    {
                                        r.ParentReference.Locations.Add(location);
                                    }
                                }
                                r.Locations.Clear();
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Any rethrown stage error ends here. The import reports Error and returns
                    // without EndImport.
                    Log.Warning(ex, string.Empty, ex.Message, null);
                    OnProgress(ProgressStatus.Error);
                    return;
                }
                finally
                {
                    // Closes a reader left open when a stage threw between ExecuteReader and
                    // Close.
                    if (reader != null && !reader.IsClosed)
                        reader.Close();
                }
            }
            #endregion
            // Reached only after every stage finished without a rethrown error and without cancel
            // in the reference passes.
            EndImport();
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Backing field of UseLiteRatShortTitle; static and true by default.
        /// </summary>
        private static bool _useLiteRatShortTitle = true;
        /// <summary>
        /// Maps ThemenbereichID text to the raw topic-area name. It is filled in the Categories
        /// stage and read by AddQuotations and the topic assignment stage.
        /// </summary>
        readonly Hashtable _categoryHashtable = new Hashtable();
        readonly Hashtable _categoryReferenceHashtable = new Hashtable();
        /// <summary>
        /// Maps ZeitschriftID text to the periodical title; filled before the reference passes.
        /// </summary>
        readonly Hashtable _periodicalHashtable = new Hashtable();
        /// <summary>
        /// Trimmed keyword texts already placed on references, used as a set: key and value are the
        /// same text.
        /// </summary>
        readonly Hashtable _referenceKeywords = new Hashtable();
        /// <summary>
        /// Maps Kürzel text to Reference and is filled by both reference passes. Every later stage
        /// finds its reference here.
        /// </summary>
        readonly Hashtable _citationKeyReferenceHashtable = new Hashtable();
        /// <summary>
        /// Maps Kürzel to Reference for each reference that AddReferenceFieldValue completed in
        /// either pass. The second pass looks up parents here.
        /// </summary>
        readonly Hashtable _parentReferenceHashtable = new Hashtable();
        /// <summary>
        /// Maps MarkierungsID to mark text; _privateMarksUserHashtable holds the user name under
        /// the same key.
        /// </summary>
        readonly Hashtable _privateMarksHashtable = new Hashtable();
        readonly Hashtable _privateMarksUserHashtable = new Hashtable();
        /// <summary>
        /// Maps BesitzerID text to the owner name; read by AddLocation.
        /// </summary>
        readonly Hashtable _privateCollectionItemsHashtable = new Hashtable();
        readonly Hashtable _childReferenceTable = new Hashtable();

        /// <summary>
        /// Matches one of . ; : , / at the very start or end of each line (Multiline mode), and
        /// callers replace matches with nothing. Example: ".Title," becomes "Title". "..Title"
        /// becomes ".Title", because only one character per end is removed.
        /// </summary>
        static Regex _importFieldAllFieldsCleanupRegex = new Regex(@"^(\.|;|:|,|/)|(\.|;|:|,|/)$", RegexOptions.Multiline);
        /// <summary>
        /// Built on first access to Transformer and then cached for the process, with
        /// LiteRatImport.Id as its identifier.
        /// </summary>
        static readonly Lazy<Transformer> _dummyTransformer = new Lazy<Transformer>(() =>
        {
            Transformer _importTransformer = new Transformer();
            _importTransformer.Id = LiteRatImport.Id;
            _importTransformer.Name = "LiteRat";
            _importTransformer.RecordLayout = new RecordLayout();
            _importTransformer.RecordLayout.Format = ImportRecordFormat.Application;
            _importTransformer.FileImportSettings = new TransformerFileImportSettings();
            // The two-letter UI language at first access is passed here. Because the Lazy caches
            // the result, later culture changes do not reach it.
            _importTransformer.FileImportSettings.AddSupportedFileTypeString(Resources.FileDialogFilters.LiteRat, System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
            _importTransformer.FileImportSettings.HelpContext = new TransformerHelpContext();
            _importTransformer.FileImportSettings.HelpContext.HelpContextEx = HelpContext.ImportWizardLiteRat;
            return _importTransformer;
        });
        /// <summary>
        /// These queries read whole tables. The code then reads columns by their German names, so
        /// the tables must carry those column names.
        /// </summary>
        const string COUNT_KEYWORDS = "select count(*) from tlkpSchlagwörter";
        const string SELECT_KEYWORDS = "select * from tlkpSchlagwörter";
        const string SELECT_TITELANGABEN = "select * from tblTitelangaben";
        const string SELECT_AUTOREN = "select * from tblZuordnungenAutoren";
        const string SELECT_TASKS = "select * from tblArbeitsaufträge";
        const string SELECT_JOURNALS = "select * from tlkpZeitschriftenZeitungen";
        const string SELECT_QUOTATIONS = "select * from tblZitate";
        const string SELECT_CATEGORY = "select * from tlkpThemenbereiche";
        const string SELECT_CATEGORYREFERENCE = "select * from tblZuordnungenThemenbereiche";
        const string SELECT_REFERENCEINFOS = "select * from tblArbeitsvermerke";
        const string SELECT_LOCATIONS = "select * from tblStandortdaten";
        const string SELECT_NOTES = "select * from tblPrivateNotizen";
        const string SELECT_LIBRARY = "select * from Grundeinstellungen";
        const string SELECT_REVIEWS = "select * from tblZuordnungenRezensionen";
        const string SELECT_ASSETS = "select * from tlkpBesitzerStifter";
        const string SELECT_PRIVATEMARKS = "select * from tlkpPrivateMarkierungen";
        const string SELECT_PRIVATEMARKSREFERENCE = "select * from tblZuordnungenPrivateMarkierungen";
        const string SELECT_ARBEITSVERMERKE = "select * from tblArbeitsvermerke";
        /// <summary>
        /// Static, so CalculateSize and ImportAll on any instance write the same value. ImportAll
        /// sets it from its own count before using it.
        /// </summary>
        static int _referencesCount;
        /// <summary>
        /// Identifier given to the transformer above.
        /// </summary>
        public static Guid Id = new Guid("D044D0BC-BBEF-444a-8F3E-82D70935D7B9");

        #endregion
    }
}
