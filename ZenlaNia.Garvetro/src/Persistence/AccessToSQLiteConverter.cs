using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Gibraltar.Agent;
using System.ComponentModel;
using System.Data.SQLite;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
    /// <summary>
    /// Keeps no state between calls besides two RTF templates and the Thought column positions.
    /// Every method works on connections or command objects handed in by its caller. The insert
    /// steps set CommandText and clear Parameters before binding their own parameters, so a step
    /// does not depend on what the previous step left on the shared command.
    /// </summary>
    internal static class AccessToSQLiteConverter
    {
        #region Constants

        /// <summary>
        /// An RTF document holding one empty paragraph with a single font entry.
        /// CorrectReferenceRtfFields compares trimmed reference RTF against this template, ignoring
        /// case, and stores null where they are equal. The literal is verbatim, so its line breaks
        /// are part of the value; reformatting these lines or changing their line endings changes
        /// which stored texts count as empty.
        /// </summary>
        private static string _emtpyRtfArialUnicodeGarvetro2 = @"{\rtf1\ansi\ansicpg1252\deff0\deflang2055{\fonttbl{\f0\fnil\fcharset0 Arial Unicode MS;}}
\viewkind4\uc1\pard\f0\fs18\par
}";
        /// <summary>
        /// Same empty document as the field above, but its font table names plain Arial instead of
        /// Arial Unicode MS. A stored value that equals either template counts as empty.
        /// </summary>
        private static string _emtpyRtfArialGarvetro2 = @"{\rtf1\ansi\ansicpg1252\deff0\deflang2055{\fonttbl{\f0\fnil\fcharset0 Arial;}}
\viewkind4\uc1\pard\f0\fs18\par
}";

        /// <summary>
        /// Each constant is the position of one column in the Thought SELECT of
        /// ConvertKnowledgeItems, read through the reader's indexer, IsDBNull and GetInt16. Moving,
        /// adding or removing a column in that SELECT requires renumbering these constants, or
        /// every later read picks up the wrong column.
        /// </summary>
        private const int C2ID = 0;
        private const int C2Caption = 1;
        private const int C2CaptionUpdate = 2;
        private const int C2Depiction = 3;
        private const int C2EndPage = 4;
        private const int C2FileLink = 5;
        private const int C2IndexOnPage = 6;
        private const int C2LastModifiedBy = 7;
        private const int C2PageFormat = 8;
        private const int C2PageNumberType = 9;
        private const int C2ReferenceID = 10;
        private const int C2StartPage = 11;
        private const int C2Text = 12;
        private const int C2TextRtf = 13;
        private const int C2ThoughtKind = 14;
        /// <summary>
        /// The thumbnail is the last selected column. It is read as a raw object and cast to a byte
        /// array only when it is written out as an image file.
        /// </summary>
        private const int C2Thumbnail = 15;

        #endregion Private Constants

        #region Internal Methods

        /// <summary>
        /// Entry point of the conversion. desktopConfiguration.ConnectionIdentifier is the path of
        /// the Access file and serves both as the base URI for old relative links and as input to
        /// the OLE DB connection string. c5ProjectFilePath is the SQLite file to create, and worker
        /// is optional: when it is null, no progress is reported. The engine supplies the user's
        /// initials for missing audit values and the citation style manager for copied styles.
        /// SQLiteProjectInfo is reset to the new path only after everything succeeded.
        /// </summary>
        public static void ConvertToSQLite(GarvetroEngine engine, DesktopProjectConfiguration desktopConfiguration, string c5ProjectFilePath, BackgroundWorker worker = null)
        {
            // new Uri accepts only an absolute path here. A relative ConnectionIdentifier throws
            // before CreateGarvetro4Db runs, so such a failure leaves no new file behind.
            // ConvertGarvetro2FileUri resolves relative links of the old project against this URI.
            Uri accessDatabaseUri = new Uri(desktopConfiguration.ConnectionIdentifier);
            // The new project's URI is the base from which rebased links are made relative again,
            // so every link in the new file is relative to the new project file's location.
            Uri garvetro5ProjectUri = new Uri(c5ProjectFilePath);
            // Names the attachments folder next to the new project file without creating it.
            // Knowledge item thumbnails are written directly into it, and reference covers into
            // its Covers subfolder.
            DirectoryInfo c5ProjectAttachmentsFolder = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(c5ProjectFilePath), "Garvetro Attachments"));
            // The target file is created with its full schema before any data is copied, so each
            // conversion starts from an empty database.
            CreateGarvetro4Db(c5ProjectFilePath);
            // The verbose entry is written only when the VerboseLogging flag is set; the
            // conversion itself does not depend on it.
            if (Environment.VerboseLogging)
                Log.Verbose(string.Empty, "Project Conversion", "Converting Access database {0} to SQLite database {1}", desktopConfiguration.ConnectionIdentifier, c5ProjectFilePath);

            // The OLE DB connection string is built from the same identifier that was turned into
            // a URI above, so both refer to the same Access file.
            using (OleDbConnection accessDatabaseOleDbConnection = new OleDbConnection(AccessCSBuilder.Build(desktopConfiguration.ConnectionIdentifier)))
            {
                accessDatabaseOleDbConnection.Open();

                // CreateGarvetro4Db has already closed its own connection at this point, because
                // its using block has ended. This is a second, separate connection to the freshly
                // created file.
                using (SasSQLiteConnection sqLiteConnection = SasSQLiteConnection.CreateAndOpen(c5ProjectFilePath))
                {
                    // This single command is reused by every Convert step. Each step sets a new
                    // CommandText and disposes its reader through a using block before the next
                    // step executes another query on the same command.
                    using (OleDbCommand accessDatabaseOleDbCommand = new OleDbCommand())
                    {
                        accessDatabaseOleDbCommand.Connection = accessDatabaseOleDbConnection;

                        // This command serves all inserts and, through IDbCommand, all later
                        // correction steps. Each step overwrites its CommandText and parameters.
                        using (SQLiteCommand sqliteCommand = sqLiteConnection.Connection.CreateCommand())
                        {
                            // All copy and correction steps share one transaction. Any exception
                            // rolls back every step, and the commit happens only after the version
                            // row is updated.
                            using (SQLiteTransaction sqliteTransaction = sqLiteConnection.Connection.BeginTransaction())
                            {
                                try
                                {
                                    // Private collection items are written to Location first.
                                    // ConvertLocations later adds library and electronic locations
                                    // to the same table.
                                    ConvertPrivateCollectionItems(accessDatabaseOleDbCommand, sqliteCommand, accessDatabaseUri, garvetro5ProjectUri);
                                    // The numbers passed are fixed progress values for the steps,
                                    // rising from 7 to 95; they are not computed from row counts,
                                    // so a large table does not move the bar more than a small
                                    // one.
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 7);

                                    // Categories and their parent links are written here.
                                    // ConvertReferenceCategories and
                                    // ConvertKnowledgeItemCategories later link to these category
                                    // IDs, which are copied unchanged.
                                    ConvertCategories(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 8);

                                    // The old Journal table becomes Periodical under the same IDs,
                                    // so the JournalID that ConvertReferences writes into
                                    // Reference.PeriodicalID still matches.
                                    ConvertPeriodicals(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 10);

                                    ConvertKeywords(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 12);

                                    // Libraries must be copied under their old IDs because
                                    // ConvertLocations writes those IDs into Location.LibraryID,
                                    // and PerformKeyCheck later repoints them when libraries are
                                    // merged.
                                    ConvertLibraries(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 13);

                                    ConvertLocations(accessDatabaseOleDbCommand, sqliteCommand, accessDatabaseUri, garvetro5ProjectUri);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 15);

                                    // The schema declares no foreign keys, so SQLite does not
                                    // enforce this order. The order matters only for the steps
                                    // that read back what earlier steps wrote.
                                    ConvertPersons(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 18);

                                    // No progress is reported for the settings step; the next
                                    // report follows ConvertPublishers.
                                    ConvertProjectSettings(accessDatabaseOleDbCommand, sqliteCommand);

                                    ConvertPublishers(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 20);

                                    // The longest share of the progress range, 20 to 40. Besides
                                    // the Reference rows, this step writes cover image files and
                                    // fills the parent-child table ReferenceReference.
                                    ConvertReferences(accessDatabaseOleDbCommand, sqliteCommand, c5ProjectAttachmentsFolder, engine);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 40);

                                    // The link-table steps from here to ConvertSeriesTitleEditors
                                    // copy rows one to one under the old IDs, so they only need
                                    // the referenced rows to exist by the time PerformKeyCheck and
                                    // the corrections read them.
                                    ConvertReferenceCategories(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 42);

                                    ConvertReferenceKeywords(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 45);

                                    ConvertReferencePersons(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 46);

                                    ConvertReferencePublishers(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 47);

                                    ConvertReviews(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 48);

                                    ConvertSeriesTitleEditors(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 49);

                                    // Series titles are copied after their editor links. Without
                                    // foreign keys SQLite accepts the editor rows first, and the
                                    // editor links still find their titles when PerformKeyCheck
                                    // runs.
                                    ConvertSeriesTitles(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 50);

                                    // Tasks take their created and modified values from the engine
                                    // settings, not from the old data, which is why the engine is
                                    // passed in here.
                                    ConvertTasks(engine, accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 51);

                                    // The category links of knowledge items are inserted before
                                    // the items themselves. The IDs are copied unchanged, so the
                                    // links match once ConvertKnowledgeItems has run.
                                    ConvertKnowledgeItemCategories(accessDatabaseOleDbCommand, sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 55);

                                    // The knowledge item step needs both project URIs to rebase
                                    // relative file links and the attachments folder to write
                                    // thumbnails that have no file link.
                                    ConvertKnowledgeItems(accessDatabaseOleDbCommand, sqliteCommand, accessDatabaseUri, garvetro5ProjectUri, engine, c5ProjectAttachmentsFolder);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 64);

                                    // Duplicates are merged only after all link tables are filled,
                                    // so the links of removed duplicates can be repointed to the
                                    // kept row.
                                    PerformKeyCheck(sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 70);

                                    // The layout corrections run after the merge, so persons
                                    // created from lecture editions and publishers are matched
                                    // against the merged person list.
                                    CorrectLectureFields(sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 80);

                                    // The statute and computer program corrections each touch only
                                    // their own ReferenceType, so swapping the order of these two
                                    // calls would not change the result.
                                    CorrectStatuteOrRegulationFields(sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 90);

                                    CorrectComputerProgramFields(sqliteCommand);
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 95);



                                    // The RTF font correction runs only when the system
                                    // message-box font is not Tahoma. The progress values reported
                                    // inside this block go back down from 95 to 80.
                                    if (!SystemFonts.MessageBoxFont.FontFamily.Name.Equals("Tahoma", StringComparison.OrdinalIgnoreCase))
                                    {
                                        #region RTF Fonts

                                        // The three reference RTF columns share one method that
                                        // takes the column name. Each call reads the whole column
                                        // again and writes back only the rows it changes.
                                        CorrectReferenceRtfFields(sqliteCommand, "AbstractRTF");
                                        if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 80);

                                        CorrectReferenceRtfFields(sqliteCommand, "EvaluationRTF");
                                        if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 85);

                                        CorrectReferenceRtfFields(sqliteCommand, "TableOfContentsRTF");
                                        if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 90);

                                        // Knowledge item RTF is handled by its own method, which
                                        // only considers items that have both Text and TextRTF.
                                        CorrectKnowledgeItemRtfFields(sqliteCommand);
                                        if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 95);

                                        #endregion
                                    }

                                    // The version row is written once more at the end, after all
                                    // corrections and before the commit.
                                    sqliteCommand.CommandText = "UPDATE DBVersion SET Version = @Version, ServiceRelease = @ServiceRelease";
                                    // Clearing is needed because the command still carries the
                                    // parameters of the last correction step.
                                    sqliteCommand.Parameters.Clear();
                                    DatabaseTool.AddParameterWithValue(sqliteCommand, "@Version", new Version(3, 9, 9));
                                    DatabaseTool.AddParameterWithValue(sqliteCommand, "@ServiceRelease", 1);
                                    sqliteCommand.ExecuteNonQuery();

                                    // Until this commit, nothing written by the steps above is
                                    // stored in the file. The schema from CreateGarvetro4Db was
                                    // committed in its own transaction and stays even when this
                                    // one rolls back.
                                    sqliteTransaction.Commit();

                                    // The final progress value is reported only after a successful
                                    // commit.
                                    if (worker != null) BackgroundWorkerUtility.ReportProgressSafe(worker, 100);
                                }
                                catch
                                {
                                    // Image files already written to the attachments folder and
                                    // its Covers subfolder are not part of the transaction and
                                    // stay on disk after the rollback. The exception is rethrown
                                    // unchanged, so the caller sees the wrapped error of the step
                                    // that failed.
                                    sqliteTransaction.Rollback();
                                    throw;
                                }
                            }
                        }
                    }
                }
            }
            // Citation styles are copied outside the transaction, after commit.
            // CopyCustomCitationStyles logs its errors and does not throw, so a copy failure
            // leaves the converted project in place.
            CopyCustomCitationStyles(accessDatabaseUri, garvetro5ProjectUri, engine);
            // Only reached if the transaction committed, because a rollback rethrows before this
            // point.
            desktopConfiguration.SQLiteProjectInfo.Reset(c5ProjectFilePath);
        }
        #endregion

        #region Private Methods
        
        /// <summary>
        /// Copies categories in two passes. The first pass writes the Category rows with ID and
        /// Name only, leaving the audit columns such as CreatedBy and ModifiedOn null. The second
        /// pass writes one CategoryCategory row per category.
        /// </summary>
        private static void ConvertCategories(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = @"SELECT ID, [Name] FROM Category";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = @"INSERT INTO Category ( ID, [Name] ) VALUES ( @ID, @Name )";
                    sqliteCommand.Parameters.Clear();
                    // The parameter objects are created once per statement, and only their Value
                    // changes per row. Every insert therefore runs the same statement text with
                    // fresh values.
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter name = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Name");

                    while (oleDbDataReader.Read())
                    {
                        // Values are passed as the reader returns them, so a null Access value
                        // arrives as DBNull and is stored as SQL NULL.
                        id.Value = oleDbDataReader[0];
                        name.Value = oleDbDataReader[1];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }

                // Parent links are copied in a second pass, after every category row exists.
                // Categories with a null parent are written with a null ParentCategoryID.
                oleDbCommand.CommandText = "SELECT ParentCategoryID, ID, [Index] FROM Category";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    // SubcategoryID is a primary key with REPLACE on conflict, so a category that
                    // the reader returned twice keeps only the parent and index read last.
                    sqliteCommand.CommandText = "INSERT INTO CategoryCategory ( ParentCategoryID, SubcategoryID, [Index] ) VALUES ( @ParentCategoryID, @SubcategoryID, @Index )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter parentCategoryID = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ParentCategoryID");
                    IDbDataParameter categoryID = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SubcategoryID");
                    IDbDataParameter index = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Index");

                    while (oleDbDataReader.Read())
                    {
                        parentCategoryID.Value = oleDbDataReader[0];
                        categoryID.Value = oleDbDataReader[1];
                        // The old sibling order is copied as [Index]. The schema indexes
                        // CategoryCategory on ParentCategoryID together with Index.
                        index.Value = oleDbDataReader[2];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                // Every Convert method ends with this pattern: a warning with the message is
                // logged, then the exception is wrapped with the method's name, so the rollback in
                // ConvertToSQLite always receives one exception type.
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertCategories", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertCategories", e);
            }
        }

        /// <summary>
        /// garvetro2ProjectUri is the Access file's URI and garvetro5ProjectUri the new project
        /// file's URI. Both folder locations are derived from these file positions, not from
        /// settings.
        /// </summary>
        internal static void CopyCustomCitationStyles(Uri garvetro2ProjectUri, Uri garvetro5ProjectUri, GarvetroEngine engine)
        {
            try
            {
                // The target styles folder sits two levels above the new project file, and the
                // source folder one level above the old project file.
                String path = new DirectoryInfo(Path.Combine((new FileInfo(garvetro5ProjectUri.GetLocalPathSafe())).Directory.Parent.Parent.FullName, "Custom Citation Styles\\")).FullName;
                FileInfo garvetroProject = new FileInfo(garvetro2ProjectUri.GetLocalPathSafe());
                DirectoryInfo customCitationStyles = new DirectoryInfo(Path.Combine(garvetroProject.Directory.Parent.FullName, "Custom Citation Styles\\"));
                // A missing source folder ends the method without creating anything.
                if ( customCitationStyles == null || !customCitationStyles.Exists)
                    return;
                // CreateDirectory also creates any missing parent folders of the target.
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // GetFiles with only a pattern searches the top level of the folder, so styles in
                // subfolders are not copied.
                foreach (FileInfo file in customCitationStyles.GetFiles("*.ccs"))
                {
                    // Existing files of the same name are not overwritten, and only newly copied
                    // styles are registered with the style manager.
                    if (!File.Exists(Path.Combine(path, file.Name)))
                    {
                        String filestr = Path.Combine(path, file.Name);
                        File.Copy(file.FullName, filestr);
                        // Registration happens right after each copy, so every copied file is
                        // known to the style manager as soon as it exists.
                        engine.CitationStyleManager.Add(filestr);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including one in the middle of the file list, stops the loop and is
                // only logged. Styles copied before the failure stay copied and registered, and
                // the finished conversion is not affected.
                Log.Error(e, string.Empty, e.Message, null);
            }
        }


        /// <summary>
        /// Copies the old Journal table into Periodical with the same column meanings and IDs. The
        /// audit columns of the new table stay null.
        /// </summary>
        private static void ConvertPeriodicals(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                // The reader positions below follow this column order, and the insert lists its
                // columns in the same order, so both lists must be changed together.
                oleDbCommand.CommandText = "SELECT ID, Issn, [Name], Notes, [Protected], StandardAbbreviation, UserAbbreviation1, UserAbbreviation2 FROM Journal";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO Periodical ( ID, Issn, [Name], Notes, [Protected], StandardAbbreviation, UserAbbreviation1, UserAbbreviation2 ) " +
                        "VALUES ( @ID, @Issn, @Name, @Notes, @Protected, @StandardAbbreviation, @UserAbbreviation1, @UserAbbreviation2 )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter issn = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Issn");
                    IDbDataParameter name = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Name");
                    IDbDataParameter notes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");
                    IDbDataParameter _protected = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Protected");
                    IDbDataParameter standardAbbreviation = DatabaseTool.AddParameterWithValue(sqliteCommand, "@StandardAbbreviation");
                    IDbDataParameter userAbbreviation1 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@UserAbbreviation1");
                    IDbDataParameter userAbbreviation2 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@UserAbbreviation2");

                    while (oleDbDataReader.Read())
                    {
                        id.Value = oleDbDataReader[0];
                        issn.Value = oleDbDataReader[1];
                        name.Value = oleDbDataReader[2];
                        notes.Value = oleDbDataReader[3];
                        _protected.Value = oleDbDataReader[4];
                        standardAbbreviation.Value = oleDbDataReader[5];
                        userAbbreviation1.Value = oleDbDataReader[6];
                        userAbbreviation2.Value = oleDbDataReader[7];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertPeriodicals", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertPeriodicals", e);
            }
        }

        /// <summary>
        /// Copies keywords with their IDs, names, notes and protection flag. Keywords with the same
        /// name, ignoring case, are merged later by PerformKeyCheck.
        /// </summary>
        private static void ConvertKeywords(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = "SELECT ID, [Name], Notes, [Protected] FROM Keyword";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO Keyword ( ID, [Name], Notes, [Protected] ) VALUES ( @ID, @Name, @Notes, @Protected )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter name = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Name");
                    IDbDataParameter notes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");
                    IDbDataParameter _protected = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Protected");

                    while (oleDbDataReader.Read())
                    {
                        id.Value = oleDbDataReader[0];
                        name.Value = oleDbDataReader[1];
                        notes.Value = oleDbDataReader[2];
                        _protected.Value = oleDbDataReader[3];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertKeywords", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertKeywords", e);
            }
        }

        /// <summary>
        /// Turns rows of the old Thought table into KnowledgeItem rows in two phases. First every
        /// row is read into an AccessKnowledgeItem and normalized: empty text is rebuilt from RTF,
        /// numbering types are swapped and initials and dates are parsed. Then the list is sorted
        /// and each item is inserted with a computed QuotationIndex and a converted address.
        /// Thumbnails without a file link are written as image files into garvetro5FilesFolder. The
        /// whole table is held in memory between the two phases.
        /// </summary>
        private static void ConvertKnowledgeItems(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand, Uri garvetro2ProjectUri, Uri garvetro5ProjectUri, GarvetroEngine engine, DirectoryInfo garvetro5FilesFolder)
        {
            try
            {
                // An empty table returns before any parameters are set up. The count is also used
                // as the initial list capacity.
                oleDbCommand.CommandText = "SELECT COUNT(*) FROM Thought";
                // ExecuteScalar returns the count as an object whose numeric type depends on the
                // provider, so it goes through Convert.ToInt32.
                int rowCount = Convert.ToInt32(oleDbCommand.ExecuteScalar());

                if (rowCount == 0) return;

                // The order of this column list must match the C2 constants at the top of the
                // class, because all reads below use those constants as positions.
                oleDbCommand.CommandText = @"SELECT ID,  Caption,  CaptionUpdate,  Depiction,  EndPage,  FileLink,  IndexOnPage,  LastModifiedBy,  PageFormat,  PageNumberType,  ReferenceID,  StartPage,  [Text], TextRtf, ThoughtKind, Thumbnail FROM Thought";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    // Some inserted columns have no direct source: AddressInfo, ModifiedOn and
                    // QuotationIndex are derived below. CreatedBy, CreatedOn, QuotationType and
                    // the other audit columns are not listed and stay null.
                    sqliteCommand.CommandText = @"INSERT INTO KnowledgeItem (  ID,  Address,  AddressInfo,  CoreStatement,  CoreStatementUpdateType,  ImageDescription,  EndPage,  KnowledgeItemType,  ModifiedBy, ModifiedOn, NumeralSystem,  NumberingType,  QuotationIndex,  ReferenceID,  StartPage, [Text], TextRtf ) VALUES ( @ID, @Address, @AddressInfo, @CoreStatement, @CoreStatementUpdateType, @ImageDescription, @EndPage, @KnowledgeItemType, @ModifiedBy, @ModifiedOn, @NumeralSystem, @NumberingType, @QuotationIndex, @ReferenceID, @StartPage, @Text, @TextRtf )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter address = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Address");
                    IDbDataParameter addressInfo = DatabaseTool.AddParameterWithValue(sqliteCommand, "@AddressInfo");
                    IDbDataParameter coreStatement = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CoreStatement");
                    IDbDataParameter coreStatementUpdate = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CoreStatementUpdateType");
                    IDbDataParameter imageDescription = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ImageDescription");
                    IDbDataParameter endPage = DatabaseTool.AddParameterWithValue(sqliteCommand, "@EndPage");
                    IDbDataParameter knowledgeItemType = DatabaseTool.AddParameterWithValue(sqliteCommand, "@KnowledgeItemType");
                    // Initials and date are placeholder values. Each row overwrites them with the
                    // parsed last-modified field.
                    IDbDataParameter modifiedBy = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ModifiedBy", engine.Settings.General.Initials);
                    IDbDataParameter modifiedOn = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ModifiedOn", DateTime.Today);
                    IDbDataParameter numeralSystem = DatabaseTool.AddParameterWithValue(sqliteCommand, "@NumeralSystem");
                    IDbDataParameter numberingType = DatabaseTool.AddParameterWithValue(sqliteCommand, "@NumberingType");
                    IDbDataParameter quotationIndex = DatabaseTool.AddParameterWithValue(sqliteCommand, "@QuotationIndex");
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceID");
                    IDbDataParameter startPage = DatabaseTool.AddParameterWithValue(sqliteCommand, "@StartPage");
                    IDbDataParameter text = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Text");
                    IDbDataParameter textRtf = DatabaseTool.AddParameterWithValue(sqliteCommand, "@TextRtf");

                    List<AccessKnowledgeItem> accesKnowledgeItems = new List<AccessKnowledgeItem>(rowCount);
                    AccessKnowledgeItem accessKnowledgeItem;

                    while (oleDbDataReader.Read())
                    {
                        // A new object is created per row because the list keeps a reference to
                        // each one until the insert phase.
                        accessKnowledgeItem = new AccessKnowledgeItem();

                        // A row whose ID text equals this marker is skipped entirely and never
                        // reaches the sorted list or the insert.
                        if (oleDbDataReader[C2ID].ToString() == "################")
                        {
                            continue;
                        }

                        // The ID keeps the reader's object, so it reaches the insert in the type
                        // the provider returned.
                        accessKnowledgeItem.Id = oleDbDataReader[C2ID];
                        // For the file link, caption and depiction, a null column becomes an empty
                        // string rather than null, so later checks only need string.IsNullOrEmpty.
                        accessKnowledgeItem.Address = oleDbDataReader.IsDBNull(C2FileLink) ? string.Empty : oleDbDataReader[C2FileLink].ToString();
                        accessKnowledgeItem.CoreStatement = oleDbDataReader.IsDBNull(C2Caption) ? string.Empty : oleDbDataReader[C2Caption].ToString();
                        // The caption update type, end page, kind and thumbnail are kept as raw
                        // reader objects and may be DBNull. They reach their parameters unchanged.
                        accessKnowledgeItem.CoreStatementUpdate = oleDbDataReader[C2CaptionUpdate];
                        accessKnowledgeItem.EndPage = oleDbDataReader[C2EndPage];
                        accessKnowledgeItem.KnowledgeItemType = oleDbDataReader[C2ThoughtKind];
                        accessKnowledgeItem.ImageDescription = oleDbDataReader.IsDBNull(C2Depiction) ? string.Empty : oleDbDataReader[C2Depiction].ToString();
                        accessKnowledgeItem.Thumbnail = oleDbDataReader[C2Thumbnail];

                        // ToString on a null column gives an empty string, which
                        // ParseDateTimeInitialField then replaces with the default initials and
                        // the current time.
                        string initialField = oleDbDataReader[C2LastModifiedBy].ToString();
                        string initials;
                        DateTime dateTime;

                        ParseDateTimeInitialField(initialField, out initials, out dateTime, engine);

                        accessKnowledgeItem.ModifiedBy = initials;
                        accessKnowledgeItem.ModifiedOn = dateTime;
                        // A null page format counts as 0 before the cast. A present value is read
                        // as a 16-bit integer, which is the type this code expects from the Access
                        // column. The numbering type on the next line is read the same way.
                        accessKnowledgeItem.NumeralSystem = (NumeralSystem)(oleDbDataReader.IsDBNull(C2PageFormat) ? 0 : oleDbDataReader.GetInt16(C2PageFormat));
                        accessKnowledgeItem.NumberingType = (NumberingType)(oleDbDataReader.IsDBNull(C2PageNumberType) ? 0 : oleDbDataReader.GetInt16(C2PageNumberType));

                        // The old and new formats swap the meaning of the first two numbering
                        // types, so No and Start trade places here while every other value passes
                        // through unchanged.
                        switch (accessKnowledgeItem.NumberingType)
                        {
                            case NumberingType.No:
                                accessKnowledgeItem.NumberingType = NumberingType.Start;
                                break;
                            case NumberingType.Start:
                                accessKnowledgeItem.NumberingType = NumberingType.No;
                                break;
                        }
                        
                        accessKnowledgeItem.IndexOnPage = oleDbDataReader.GetInt16(C2IndexOnPage);
                        // A null ReferenceID becomes an empty string here and is turned back into
                        // DBNull when the parameter is set below.
                        accessKnowledgeItem.ReferenceID = oleDbDataReader[C2ReferenceID].ToString();
                        accessKnowledgeItem.StartPage = oleDbDataReader[C2StartPage];
                        // Text and TextRtf also become empty strings when their columns are null.
                        // That is what lets the following block detect items that have RTF but no
                        // plain text.
                        accessKnowledgeItem.Text = oleDbDataReader[C2Text].ToString();
                        accessKnowledgeItem.TextRTF = oleDbDataReader[C2TextRtf].ToString();

                        // Plain text is rebuilt from the RTF only when the text is empty and RTF
                        // exists. The trim removes line breaks, tabs, spaces, no-break space and
                        // the byte-order mark, so RTF that holds nothing visible ends up as an
                        // empty string.
                        if(string.IsNullOrEmpty(accessKnowledgeItem.Text) && !string.IsNullOrEmpty(accessKnowledgeItem.TextRTF))
                        {
                            try
                            {
                                // If the conversion throws, the error is logged and Text stays
                                // empty, so the fallback below still runs.
                                accessKnowledgeItem.Text = accessKnowledgeItem.TextRTF.RtfToPlainText().Trim('\r', '\n', '\t', ' ', '\u00A0', '\uFEFF');
                            }
                            catch (Exception e)
                            {
                                Log.Error(e, string.Empty, e.Message, null);
                            }

                            // When the RTF yields no text and holds no picture, the core statement
                            // becomes the text and the RTF is cleared. RTF that holds a picture is
                            // kept even though it has no text.
                            if(string.IsNullOrEmpty(accessKnowledgeItem.Text))
                            {
                                if (!accessKnowledgeItem.TextRTF.ContainsRtfPict())
                                {
                                    // If the core statement is empty as well, nothing changes:
                                    // Text stays empty and the RTF is kept as read.
                                    if (!string.IsNullOrEmpty(accessKnowledgeItem.CoreStatement))
                                    {
                                        accessKnowledgeItem.Text = accessKnowledgeItem.CoreStatement;
                                        accessKnowledgeItem.TextRTF = string.Empty;
                                    }
                                }
                            }
                            else
                            {
                                // When plain text was recovered, the RTF is passed through
                                // StripRtf before it is stored.
                                accessKnowledgeItem.TextRTF = accessKnowledgeItem.TextRTF.StripRtf();
                            }
                        }

                        // Items whose Text was already filled skip the RTF block above and keep
                        // their RTF exactly as read.
                        accesKnowledgeItems.Add(accessKnowledgeItem);
                    }

                    // The sort has to come before the insert loop. The quotation index below
                    // counts up only while consecutive items share a ReferenceID, so an unsorted
                    // list would restart the count each time the reference changes.
                    accesKnowledgeItems.Sort();

                    // -1 is only a start value. The first item with a reference always gets 0,
                    // because referenceIdString is still null at that point.
                    int quotationIndexInt = -1;
                    string referenceIdString = null;

                    foreach (AccessKnowledgeItem knowledgeItem in accesKnowledgeItems)
                    {
                        accessKnowledgeItem = knowledgeItem;

                        // From here on, each parameter is given a value for every item, so no
                        // value from the previous item carries over into this insert.
                        id.Value = accessKnowledgeItem.Id;

                        // An item with no file link but with a thumbnail gets the image written
                        // out as a file in the attachments folder. Only the file name is stored,
                        // with AddressInfo 1.
                        if (string.IsNullOrEmpty(accessKnowledgeItem.Address))
                        {
                            // Null columns come back as the single DBNull.Value instance, so this
                            // reference comparison detects a missing thumbnail.
                            if(accessKnowledgeItem.Thumbnail != DBNull.Value)
                            {
                                // ImageDescription was set to string.Empty rather than null when
                                // the column was null, so the ?? fallback to the core statement
                                // only applies if it is null. Dots are removed so that
                                // ChangeExtension below cannot cut the name at an inner dot.
                                string fileName = accessKnowledgeItem.ImageDescription ?? accessKnowledgeItem.CoreStatement;
                                // Removing dots also turns a description like "fig. 3.1" into "fig
                                // 31" before the length cut.
                                fileName = fileName.Replace(".", "");

                                if (string.IsNullOrEmpty(fileName))
                                {
                                    // GetRandomFileName returns an eight-character name with a
                                    // three-character extension. ChangeExtension below replaces
                                    // that extension, so a name like k2p9ab3x.q1z becomes
                                    // k2p9ab3x.jpg.
                                    fileName = Path.GetRandomFileName();
                                }
                                else
                                {
                                    // Names are cut to 25 characters before invalid characters are
                                    // replaced. A 40-character description therefore becomes a
                                    // 25-character base name plus ".jpg".
                                    if (fileName.Length > 25)
                                        fileName = fileName.Substring(0, 25);

                                    fileName = Path2.GetValidFileName(fileName);
                                }

                                // For descriptive names all dots were removed earlier, so
                                // ChangeExtension can only append .jpg here. Only the random name
                                // has its own extension replaced.
                                fileName = Path.ChangeExtension(fileName, ".jpg");
                                // GetUniqueFilePath returns a path inside the attachments folder
                                // that does not collide with an existing file. That full path is
                                // written, while only the file name goes into the database.
                                fileName = Path2.GetUniqueFilePath(garvetro5FilesFolder, fileName);                                

                                // The thumbnail is decoded as an image and saved again, not copied
                                // as raw bytes. The cast assumes the column holds a byte array.
                                using (MemoryStream stream = new MemoryStream(accessKnowledgeItem.Thumbnail as byte[]))
                                using (Image image = Image.FromStream(stream))
                                    image.Save(fileName);

                                // The bare file name is stored together with AddressInfo 1, a
                                // value used only for image files written into the attachments
                                // folder. The link cases below use 3, 4 and 5.
                                address.Value = Path.GetFileName(fileName);
                                addressInfo.Value = 1;
                            }
                            else
                            {
                                // With neither a file link nor a thumbnail, both address columns
                                // stay null.
                                address.Value = DBNull.Value;
                                addressInfo.Value = DBNull.Value;
                            }
                        }
                        else
                        {
                            // Surrounding spaces and quotes are trimmed before parsing. An address
                            // that does not parse leaves both address columns null.
                            Uri attachmentUri = UriUtility.CreateUri(accessKnowledgeItem.Address.Trim(' ', '"'), false);

                            // CreateUri returns null for text it cannot read as a URI. Such a link
                            // is dropped here, unlike in ConvertLocations, which keeps unreadable
                            // text.
                            if (attachmentUri == null)
                            {
                                address.Value = DBNull.Value;
                                addressInfo.Value = DBNull.Value;
                            }
                            else
                            {
                                // Absolute file URIs are stored as local paths with AddressInfo 3,
                                // other absolute URIs in escaped form with 5, and relative ones
                                // are rebased onto the new project with 4.
                                if (attachmentUri.IsAbsoluteUri)
                                {
                                    if (attachmentUri.IsFile)
                                    {
                                        // The file URI is stored as a local path, not in URI form.
                                        address.Value = attachmentUri.GetLocalPathSafe();
                                        addressInfo.Value = 3;
                                    }
                                    else
                                    {
                                        // The integers 3, 4 and 5 are written as they are.
                                        // AddLocation instead shifts ElectronicAddressInfo values
                                        // above 1 before storing them.
                                        address.Value = attachmentUri.ToString(UriFormatStyle.Escaped);
                                        addressInfo.Value = 5;
                                    }
                                }
                                else
                                {
                                    // A relative link that cannot be rebased is logged, and the
                                    // item is still inserted with a null address rather than
                                    // failing the conversion.
                                    try
                                    {
                                        // Example: if the new project file sits in the same folder
                                        // as the old one, a link docs/a.pdf resolves to the same
                                        // file and is stored as docs/a.pdf again.
                                        address.Value = ConvertGarvetro2FileUri(attachmentUri, garvetro2ProjectUri, garvetro5ProjectUri);
                                        addressInfo.Value = 4;
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Warning(ex, string.Empty, ex.Message, null);
                                        address.Value = DBNull.Value;
                                        addressInfo.Value = DBNull.Value;
                                    }
                                }
                            }
                        }

                        // The core statement and image description are never null at this point,
                        // because empty columns were turned into empty strings while reading.
                        coreStatement.Value = accessKnowledgeItem.CoreStatement;
                        coreStatementUpdate.Value = accessKnowledgeItem.CoreStatementUpdate;
                        imageDescription.Value = accessKnowledgeItem.ImageDescription;
                        endPage.Value = accessKnowledgeItem.EndPage;
                        modifiedBy.Value = accessKnowledgeItem.ModifiedBy;
                        modifiedOn.Value = accessKnowledgeItem.ModifiedOn;
                        knowledgeItemType.Value = accessKnowledgeItem.KnowledgeItemType;
                        numeralSystem.Value = (int)accessKnowledgeItem.NumeralSystem;
                        numberingType.Value = (int)accessKnowledgeItem.NumberingType;
                        // The empty string that a null reference became while reading is stored as
                        // null again, so unassigned items keep a null ReferenceID.
                        referenceId.Value = string.IsNullOrEmpty(accessKnowledgeItem.ReferenceID) ? (object)DBNull.Value : accessKnowledgeItem.ReferenceID;
                        startPage.Value = accessKnowledgeItem.StartPage;
                        text.Value = accessKnowledgeItem.Text;
                        textRtf.Value = accessKnowledgeItem.TextRTF;

                        // Items without a reference get no quotation index and leave the running
                        // counter untouched, so the next referenced item still continues from its
                        // own predecessor.
                        if (DbCommandHelper.IsNull(accessKnowledgeItem.ReferenceID))
                        {
                            quotationIndex.Value = DBNull.Value;
                        }                        
                        else
                        {
                            // The counter starts at 0 for the first item of each reference and
                            // adds one for every later item with the same ReferenceID, compared
                            // ordinally. For three items of reference A followed by one of B, the
                            // indexes are 0, 1, 2, 0.
                            quotationIndexInt = referenceIdString != null && referenceIdString.Equals(accessKnowledgeItem.ReferenceID, StringComparison.Ordinal) ? quotationIndexInt + 1 : 0;
                            referenceIdString = accessKnowledgeItem.ReferenceID;
                            quotationIndex.Value = quotationIndexInt;
                        }

                        // One insert per item. ID is the primary key of KnowledgeItem, so a
                        // repeated ID fails here and rolls back the whole conversion.
                        sqliteCommand.ExecuteNonQuery();
                    }

                    // Clearing releases the items and their thumbnail byte arrays before the
                    // reader is disposed.
                    accesKnowledgeItems.Clear();
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertKnowledgeItems", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertKnowledgeItems", e);
            }
        }

        /// <summary>
        /// Copies ThoughtCategory into KnowledgeItemCategory. The SELECT and the INSERT list their
        /// columns in different orders, so reader positions 1, 0 and 2 feed the parameters out of
        /// order. The old [Index] is stored as KnowledgeItemIndex, which the schema indexes
        /// together with CategoryID. The primary key is the pair of item and category, so a pair
        /// repeated in the source fails and rolls back the conversion.
        /// </summary>
        private static void ConvertKnowledgeItemCategories(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = "SELECT ThoughtID, CategoryID, [Index] FROM ThoughtCategory";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO KnowledgeItemCategory ( CategoryID, KnowledgeItemID, [KnowledgeItemIndex] ) VALUES ( @CategoryID, @KnowledgeItemID, @KnowledgeItemIndex )";
                    sqliteCommand.Parameters.Clear();

                    IDbDataParameter categoryId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CategoryID");
                    IDbDataParameter knowledgeItemId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@KnowledgeItemID");
                    IDbDataParameter knowledgeItemIndex = DatabaseTool.AddParameterWithValue(sqliteCommand, "@KnowledgeItemIndex");

                    while (oleDbDataReader.Read())
                    {
                        categoryId.Value = oleDbDataReader[1];
                        knowledgeItemId.Value = oleDbDataReader[0];
                        knowledgeItemIndex.Value = oleDbDataReader[2];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertKnowledgeItemCategories", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertKnowledgeItemCategories", e);
            }
        }

        /// <summary>
        /// Copies libraries under their old IDs. The old [Index] column becomes Priority in the new
        /// table.
        /// </summary>
        private static void ConvertLibraries(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = @"SELECT ID, Abbreviation, [Index], [Name], Notes FROM Library";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = @"INSERT INTO Library ( ID, Abbreviation, [Priority], [Name], Notes ) VALUES ( @ID, @Abbreviation, @Priority, @Name, @Notes )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter abbreviation = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Abbreviation");
                    IDbDataParameter priority = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Priority");
                    IDbDataParameter name = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Name");
                    IDbDataParameter notes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");

                    while (oleDbDataReader.Read())
                    {
                        id.Value = oleDbDataReader[0];
                        abbreviation.Value = oleDbDataReader[1];
                        // The index value goes into Priority unchanged; no renumbering takes
                        // place.
                        priority.Value = oleDbDataReader[2];
                        name.Value = oleDbDataReader[3];
                        notes.Value = oleDbDataReader[4];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertLibraries", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertLibraries", e);
            }
        }

        /// <summary>
        /// Writes two kinds of Location rows. Library locations are copied from the old Location
        /// table with call number and library. Electronic locations are unpacked from four link
        /// columns of the old Reference table, one row per distinct address, through AddLocation.
        /// Private collection items were already added by ConvertPrivateCollectionItems, so this
        /// step only appends to the table.
        /// </summary>
        private static void ConvertLocations(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand, Uri garvetro2ProjectUri, Uri garvetro5ProjectUri)
        {
            try
            {
                oleDbCommand.CommandText = @"SELECT ID, CallNumber, LibraryID, Notes, ReferenceID FROM Location";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO Location ( ID, CallNumber, LibraryID, Notes, ReferenceID, LocationType ) VALUES ( @ID, @CallNumber, @LibraryID, @Notes, @ReferenceID, @LocationType )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter callNumber = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CallNumber");
                    IDbDataParameter libraryId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@LibraryID");
                    IDbDataParameter notes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceID");
                    IDbDataParameter locationType = DatabaseTool.AddParameterWithValue(sqliteCommand, "@LocationType");

                    while (oleDbDataReader.Read())
                    {
                        id.Value = oleDbDataReader[0];
                        callNumber.Value = oleDbDataReader[1];
                        libraryId.Value = oleDbDataReader[2];
                        notes.Value = oleDbDataReader[3];
                        referenceId.Value = oleDbDataReader[4];
                        // Rows from the old Location table get LocationType 2.
                        // ConvertPrivateCollectionItems writes 0 for resolved addresses and 1 for
                        // plain filing text, and electronic rows below leave the column null.
                        locationType.Value = 2;

                        sqliteCommand.ExecuteNonQuery();
                    }
                }

                // Positions used below: 0 ID, 1 FileLink, 2 InternetLink, 3 IntranetLink, 4
                // OnlineAddress. The fields are processed in a different order than they are
                // selected.
                oleDbCommand.CommandText = "SELECT ID, FileLink, InternetLink, IntranetLink, OnlineAddress FROM Reference";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    // This insert names no LocationType, CallNumber, LibraryID or Notes, so those
                    // columns stay null for electronic locations.
                    sqliteCommand.CommandText = @"INSERT INTO Location ( ID, Address, AddressInfo, ReferenceID, MirrorsReferencePropertyId ) VALUES ( @ID, @Address, @AddressInfo, @ReferenceID, @MirrorsReferencePropertyId )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter addressParameter = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Address");
                    IDbDataParameter addressInfo = DatabaseTool.AddParameterWithValue(sqliteCommand, "@AddressInfo");
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceID");
                    IDbDataParameter mirrorsReferencePropertyId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@MirrorsReferencePropertyId");

                    // This list is cleared for every reference, so duplicates are suppressed only
                    // within the four link fields of one reference, not across references.
                    // Comparisons ignore case.
                    List<string> addedLocations = new List<string>();

                    while (oleDbDataReader.Read())
                    {
                        addedLocations.Clear();

                        // The reference ID is turned into a string once per row and passed to
                        // every AddLocation call for this reference.
                        string referenceId_ = oleDbDataReader[0].ToString();

                        #region Online Address Field
                        string unresolvedOnlineAdddresses = oleDbDataReader[4].ToString();

                        if (!string.IsNullOrEmpty(unresolvedOnlineAdddresses))
                        {
                            string[] onlineAddresses;

                            if (unresolvedOnlineAdddresses.IndexOfAny(new char[] { ';', '/' }) != -1)
                            {
                                onlineAddresses = Regex.Split(unresolvedOnlineAdddresses, @"\s;|;\s|\s/\s");
                            }
                            else
                            {
                                onlineAddresses = new string[] { unresolvedOnlineAdddresses };
                            }

                            for (int i = 0; i < onlineAddresses.Length; i++)
                            {
                                // Only spaces and double quotes are trimmed, so a piece in quotes
                                // is parsed without its quotes.
                                string address = onlineAddresses[i].Trim(' ', '"');

                                // Empty pieces left by the split are skipped.
                                if (address.Length == 0)
                                    continue;

                                // A null result means the text is not read as a URI at all. That
                                // case is stored as NotAnUri instead of being dropped.
                                Uri uri = UriUtility.CreateUri(address, false);

                                if (uri == null)
                                {
                                    // Unparseable addresses are stored untrimmed as NotAnUri, and
                                    // duplicates are checked against that untrimmed text.
                                    if (!addedLocations.Any(item => item.Equals(onlineAddresses[i], StringComparison.OrdinalIgnoreCase)))
                                    {
                                        // Only the first entry of the online address field is
                                        // flagged as mirroring the reference's OnlineAddress
                                        // property. Every other entry, and every entry from the
                                        // other fields, gets a null mirror column.
                                        AddLocation(sqliteCommand, referenceId_, onlineAddresses[i], ElectronicAddressInfo.NotAnUri, i == 0, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                        // The untrimmed text is recorded, matching what was
                                        // stored, so later fields compare against the stored form.
                                        addedLocations.Add(onlineAddresses[i]);
                                    }
                                }
                                else
                                {
                                    if (uri.IsAbsoluteUri)
                                    {
                                        // Absolute addresses are compared and recorded in their
                                        // trimmed text form.
                                        if (!addedLocations.Any(item => item.Equals(address, StringComparison.OrdinalIgnoreCase)))
                                        {
                                            // The kind is AbsoluteFileUri for file URIs and
                                            // RemoteUri for everything else. The trimmed text, not
                                            // a normalized URI string, is what gets stored.
                                            AddLocation(sqliteCommand, referenceId_, address, uri.IsFile ? ElectronicAddressInfo.AbsoluteFileUri : ElectronicAddressInfo.RemoteUri, i == 0, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                            addedLocations.Add(address);
                                        }
                                    }
                                    else
                                    {
                                        // The check uses uri.ToString() for the relative URI,
                                        // while the recorded form is the escaped string. For
                                        // addresses without characters that need escaping, both
                                        // forms are equal.
                                        if (!addedLocations.Any(item => item.Equals(uri.ToString(), StringComparison.OrdinalIgnoreCase)))
                                        {
                                            try
                                            {
                                                string projectRelativeFilePath = ConvertGarvetro2FileUri(uri, garvetro2ProjectUri, garvetro5ProjectUri);
                                                AddLocation(sqliteCommand, referenceId_, projectRelativeFilePath, ElectronicAddressInfo.RelativeFileUri, i == 0, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                                // The escaped URI string is what gets recorded for
                                                // relative links, so later fields are compared
                                                // against that form.
                                                addedLocations.Add(uri.ToString(UriFormatStyle.Escaped));
                                            }
                                            catch (Exception ex)
                                            {
                                                // If rebasing fails, the raw text is kept as a
                                                // NotAnUri location instead of being dropped.
                                                Log.Warning(ex, string.Empty, ex.Message, null);

                                                // The raw text is stored only if the same text was
                                                // not already stored as NotAnUri from an earlier
                                                // piece.
                                                if (!addedLocations.Any(item => item.Equals(onlineAddresses[i], StringComparison.OrdinalIgnoreCase)))
                                                {
                                                    AddLocation(sqliteCommand, referenceId_, onlineAddresses[i], ElectronicAddressInfo.NotAnUri, i == 0, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                                    addedLocations.Add(onlineAddresses[i]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #endregion

                        #region File Link Field

                        // The fields are processed in this order: online address, file link,
                        // intranet link, internet link. Since duplicates are skipped, an address
                        // present in several fields is kept with the kind it had in the first
                        // field that listed it.
                        unresolvedOnlineAdddresses = oleDbDataReader[1].ToString();

                        // Column 1 is FileLink. Its entries are processed after the online
                        // addresses, so a link already stored from the online field is skipped
                        // here.
                        if (!string.IsNullOrEmpty(unresolvedOnlineAdddresses))
                        {
                            // File link and intranet link fields are split on every ';' with empty
                            // pieces removed, unlike the online and internet fields.
                            string[] onlineAddresses = unresolvedOnlineAdddresses.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                            for (int i = 0; i < onlineAddresses.Length; i++)                            
                            {
                                // Each piece is trimmed the same way as online addresses before it
                                // is parsed.
                                string address = onlineAddresses[i].Trim(' ', '"');

                                Uri uri = UriUtility.CreateUri(address, false);

                                if (uri == null)
                                {
                                    if (!addedLocations.Any(item => item.Equals(onlineAddresses[i], StringComparison.OrdinalIgnoreCase)))
                                    {
                                        // Entries from the file link field always pass false for
                                        // the mirror flag, whatever their position in the field.
                                        AddLocation(sqliteCommand, referenceId_, onlineAddresses[i], ElectronicAddressInfo.NotAnUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                        addedLocations.Add(onlineAddresses[i]);
                                    }
                                }
                                else
                                {
                                    if (uri.IsAbsoluteUri)
                                    {
                                        if (!addedLocations.Any(item => item.Equals(address, StringComparison.OrdinalIgnoreCase)))
                                        {
                                            AddLocation(sqliteCommand, referenceId_, address, uri.IsFile ? ElectronicAddressInfo.AbsoluteFileUri : ElectronicAddressInfo.RemoteUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                            addedLocations.Add(address);
                                        }
                                    }
                                    else
                                    {
                                        if (!addedLocations.Any(item => item.Equals(uri.ToString(), StringComparison.OrdinalIgnoreCase)))
                                        {
                                            try
                                            {
                                                string projectRelativeFilePath = ConvertGarvetro2FileUri(uri, garvetro2ProjectUri, garvetro5ProjectUri);
                                                AddLocation(sqliteCommand, referenceId_, projectRelativeFilePath, ElectronicAddressInfo.RelativeFileUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                                addedLocations.Add(uri.ToString(UriFormatStyle.Escaped));
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Warning(ex, string.Empty, ex.Message, null);

                                                if(!addedLocations.Any(item => item.Equals(onlineAddresses[i], StringComparison.OrdinalIgnoreCase)))
                                                {
                                                    AddLocation(sqliteCommand, referenceId_, onlineAddresses[i], ElectronicAddressInfo.NotAnUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                                    addedLocations.Add(onlineAddresses[i]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #endregion

                        #region Intranet Link Field

                        // Column 3 is IntranetLink. It is split and resolved exactly like the file
                        // link field.
                        unresolvedOnlineAdddresses = oleDbDataReader[3].ToString();

                        if (!string.IsNullOrEmpty(unresolvedOnlineAdddresses))
                        {
                            string[] onlineAddresses = unresolvedOnlineAdddresses.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                            for (int i = 0; i < onlineAddresses.Length; i++)
                            {
                                string address = onlineAddresses[i].Trim(' ', '"');

                                Uri uri = UriUtility.CreateUri(address, false);

                                if (uri == null)
                                {
                                    if (!addedLocations.Any(item => item.Equals(onlineAddresses[i], StringComparison.OrdinalIgnoreCase)))
                                    {
                                        AddLocation(sqliteCommand, referenceId_, onlineAddresses[i], ElectronicAddressInfo.NotAnUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                        addedLocations.Add(onlineAddresses[i]);
                                    }
                                }
                                else
                                {
                                    if (uri.IsAbsoluteUri)
                                    {
                                        if (!addedLocations.Any(item => item.Equals(address, StringComparison.OrdinalIgnoreCase)))
                                        {
                                            AddLocation(sqliteCommand, referenceId_, address, uri.IsFile ? ElectronicAddressInfo.AbsoluteFileUri : ElectronicAddressInfo.RemoteUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                            addedLocations.Add(address);
                                        }
                                    }
                                    else
                                    {
                                        if (!addedLocations.Any(item => item.Equals(uri.ToString(), StringComparison.OrdinalIgnoreCase)))
                                        {
                                            try
                                            {
                                                string projectRelativeFilePath = ConvertGarvetro2FileUri(uri, garvetro2ProjectUri, garvetro5ProjectUri);
                                                AddLocation(sqliteCommand, referenceId_, projectRelativeFilePath, ElectronicAddressInfo.RelativeFileUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                                addedLocations.Add(uri.ToString(UriFormatStyle.Escaped));
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Warning(ex, string.Empty, ex.Message, null);

                                                if (!addedLocations.Any(item => item.Equals(onlineAddresses[i], StringComparison.OrdinalIgnoreCase)))
                                                {
                                                    AddLocation(sqliteCommand, referenceId_, onlineAddresses[i], ElectronicAddressInfo.NotAnUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                                    addedLocations.Add(onlineAddresses[i]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #endregion

                        #region Internet Link Field

                        // Column 2 is InternetLink, handled last. It is split with the same rules
                        // as the online address field, but like the other non-online fields it
                        // never sets the mirror flag.
                        unresolvedOnlineAdddresses = oleDbDataReader[2].ToString();

                        if (!string.IsNullOrEmpty(unresolvedOnlineAdddresses))
                        {
                            string[] onlineAddresses;

                            if (unresolvedOnlineAdddresses.IndexOfAny(new char[] { ';', '/' }) != -1)
                            {
                                onlineAddresses = Regex.Split(unresolvedOnlineAdddresses, @"\s;|;\s|\s/\s");
                            }
                            else
                            {
                                onlineAddresses = new string[] { unresolvedOnlineAdddresses };
                            }

                            for (int i = 0; i < onlineAddresses.Length; i++)
                            {
                                string address = onlineAddresses[i].Trim(' ', '"');

                                // Empty pieces left between split points are skipped here as well.
                                if (address.Length == 0)
                                    continue;

                                Uri uri = UriUtility.CreateUri(address, false);

                                if (uri == null)
                                {
                                    if (!addedLocations.Any(item => item.Equals(onlineAddresses[i], StringComparison.OrdinalIgnoreCase)))
                                    {
                                        AddLocation(sqliteCommand, referenceId_, onlineAddresses[i], ElectronicAddressInfo.NotAnUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                        addedLocations.Add(onlineAddresses[i]);
                                    }
                                }
                                else
                                {
                                    if (uri.IsAbsoluteUri)
                                    {
                                        if (!addedLocations.Any(item => item.Equals(address, StringComparison.OrdinalIgnoreCase)))
                                        {
                                            AddLocation(sqliteCommand, referenceId_, address, uri.IsFile ? ElectronicAddressInfo.AbsoluteFileUri : ElectronicAddressInfo.RemoteUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                            addedLocations.Add(address);
                                        }
                                    }
                                    else
                                    {
                                        if (!addedLocations.Any(item => item.Equals(uri.ToString(UriFormatStyle.Escaped), StringComparison.OrdinalIgnoreCase)))
                                        {
                                            try
                                            {
                                                string projectRelativeFilePath = ConvertGarvetro2FileUri(uri, garvetro2ProjectUri, garvetro5ProjectUri);
                                                AddLocation(sqliteCommand, referenceId_, projectRelativeFilePath, ElectronicAddressInfo.RelativeFileUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                                addedLocations.Add(uri.ToString(UriFormatStyle.Escaped));
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Warning(ex, string.Empty, ex.Message, null);

                                                if (!addedLocations.Any(item => item.Equals(onlineAddresses[i], StringComparison.OrdinalIgnoreCase)))
                                                {
                                                    AddLocation(sqliteCommand, referenceId_, onlineAddresses[i], ElectronicAddressInfo.NotAnUri, false, id, addressParameter, addressInfo, referenceId, mirrorsReferencePropertyId);
                                                    addedLocations.Add(onlineAddresses[i]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #endregion
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertLocations", e.Message);
                    throw new ProjectDatabaseConversionException("Error in ConvertLocations", e);
            }
        }

        /// <summary>
        /// Inserts one electronic location using the statement and parameters prepared by
        /// ConvertLocations. It only sets values and executes, so it must be called while the
        /// command still holds that insert text and those parameter objects.
        /// </summary>
        private static void AddLocation(SQLiteCommand sqliteCommand, string referenceId, string address, ElectronicAddressInfo addressInfo, bool mirrorsReferenceOnlineAddress, IDbDataParameter idParameter, IDbDataParameter addressParameter, IDbDataParameter addressInfoParameter,IDbDataParameter referenceIdParameter, IDbDataParameter mirrorsReferencePropertyIdParameter)
        {
            try
            {
                // Every electronic location gets a fresh GUID, because the old reference columns
                // have no row ID of their own.
                idParameter.Value = Guid.NewGuid().ToString();
                // The address arrives already in its final form: trimmed text, rebased relative
                // path or raw text, depending on the caller's branch.
                addressParameter.Value = address;
                // Values above 1 are shifted up by one before storing, so 2 is stored as 3 and 3
                // as 4, while 0 and 1 are kept. The stored column therefore never holds 2 for
                // these rows.
                addressInfoParameter.Value = (int)((int)addressInfo > 1 ? (ElectronicAddressInfo)((int)addressInfo + 1) : addressInfo);
                // The reference ID is the string form of the old reference's ID.
                referenceIdParameter.Value = referenceId;
                // The mirror column holds the enum member's name as text when the flag is set, and
                // null otherwise.
                mirrorsReferencePropertyIdParameter.Value = mirrorsReferenceOnlineAddress == false ? DBNull.Value : (object)ReferencePropertyId.OnlineAddress.ToString();
                // The primary key is a fresh GUID each time, so this insert cannot collide with
                // the copied IDs of library and private locations.
                sqliteCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in AddLocation", e.Message);
                throw new ProjectDatabaseConversionException("Error in AddLocation", e);
            }
        }

        /// <summary>
        /// Copies persons one to one, keeping their IDs so the role tables filled later still
        /// match. Duplicates by full name are merged afterwards by PerformKeyCheck.
        /// </summary>
        private static void ConvertPersons(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = "SELECT ID, FirstName, LastName, MiddleName, Notes, Prefix, [Protected], Suffix, Title FROM Person";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO Person ( ID, FirstName, LastName, MiddleName, Notes, Prefix, [Protected], Suffix, Title ) VALUES ( @ID, @FirstName, @LastName, @MiddleName, @Notes, @Prefix, @Protected, @Suffix, @Title )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter firstName = DatabaseTool.AddParameterWithValue(sqliteCommand, "@FirstName");
                    IDbDataParameter lastName = DatabaseTool.AddParameterWithValue(sqliteCommand, "@LastName");
                    IDbDataParameter middleName = DatabaseTool.AddParameterWithValue(sqliteCommand, "@MiddleName");
                    IDbDataParameter notes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");
                    IDbDataParameter prefix = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Prefix");
                    IDbDataParameter _protected = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Protected");
                    IDbDataParameter suffix = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Suffix");
                    IDbDataParameter title = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Title");

                    while (oleDbDataReader.Read())
                    {
                        id.Value = oleDbDataReader[0];
                        firstName.Value = oleDbDataReader[1];
                        lastName.Value = oleDbDataReader[2];
                        middleName.Value = oleDbDataReader[3];
                        notes.Value = oleDbDataReader[4];
                        prefix.Value = oleDbDataReader[5];
                        _protected.Value = oleDbDataReader[6];
                        suffix.Value = oleDbDataReader[7];
                        title.Value = oleDbDataReader[8];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertPersons", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertPersons", e);
            }
        }

        /// <summary>
        /// Turns rows of the old Asset table into Location rows. Call number, notes and reference
        /// are copied unchanged. The Filing text is either resolved into an address with
        /// LocationType 0, or kept as plain text in Address with LocationType 1.
        /// </summary>
        private static void ConvertPrivateCollectionItems(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand, Uri garvetro2ProjectUri, Uri garvetro5ProjectUri)
        {
            try
            {
                oleDbCommand.CommandText = "SELECT ID, CallNumber, Filing, Notes, ReferenceID FROM Asset";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO Location (  ID,  Address,  AddressInfo,  CallNumber,  LocationType,  Notes,  ReferenceID) VALUES ( @ID, @Address, @AddressInfo, @CallNumber, @LocationType, @Notes, @ReferenceID)";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter address = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Address");
                    IDbDataParameter addressInfo = DatabaseTool.AddParameterWithValue(sqliteCommand, "@AddressInfo");
                    IDbDataParameter callNumber = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CallNumber");
                    IDbDataParameter locationType = DatabaseTool.AddParameterWithValue(sqliteCommand, "@LocationType");
                    IDbDataParameter notes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceID");

                    while (oleDbDataReader.Read())
                    {
                        id.Value = oleDbDataReader[0];
                        callNumber.Value = oleDbDataReader[1];
                        notes.Value = oleDbDataReader[3];
                        referenceId.Value = oleDbDataReader[4];

                        // AddressInfo is reset for each row because only the URI branches set it.
                        // Without the reset, a plain-text row would inherit the previous row's
                        // value.
                        addressInfo.Value = DBNull.Value;
                        // A null filing column gives an empty string here and therefore takes the
                        // empty-address branch.
                        string unresolvedFilingField = oleDbDataReader[2].ToString();

                        // A private collection item with no filing text is still inserted, with a
                        // null address.
                        if (string.IsNullOrEmpty(unresolvedFilingField))
                        {
                            address.Value = DBNull.Value;
                            locationType.Value = 1;
                            sqliteCommand.ExecuteNonQuery();
                        }
                        else
                        {
                            // A filing value is read as an address only when it is wrapped in
                            // double quotes and has more than three characters. Anything else is
                            // kept as plain text with location type 1.
                            if (unresolvedFilingField.Length > 3 && unresolvedFilingField[0] == '"' && unresolvedFilingField[unresolvedFilingField.Length - 1] == '"')
                            {
                                // The quotes are removed before parsing. If parsing fails, the
                                // original quoted text is stored.
                                string internalizedAddress = unresolvedFilingField.Substring(1, unresolvedFilingField.Length - 2);
                                // Example: the quoted filing text "C:\Docs\a.pdf" gives
                                // C:\Docs\a.pdf, an absolute file URI, which is stored with
                                // AddressInfo 3 and LocationType 0.
                                Uri uri = UriUtility.CreateUri(internalizedAddress, false);

                                if (uri == null)
                                {
                                    address.Value = unresolvedFilingField;
                                    locationType.Value = 1;
                                    sqliteCommand.ExecuteNonQuery();
                                }
                                else
                                {
                                    if (uri.IsAbsoluteUri)
                                    {
                                        // The unquoted text is stored as it is, not in the URI's
                                        // normalized form.
                                        address.Value = internalizedAddress;
                                        // 3 and 5 are written as stored values, without the shift
                                        // that AddLocation applies to ElectronicAddressInfo.
                                        addressInfo.Value = uri.IsFile ? 3 : 5;
                                        locationType.Value = 0;
                                        sqliteCommand.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // The rebased, project-relative path replaces the
                                            // text. AddressInfo 4 marks it as relative to the new
                                            // project file.
                                            internalizedAddress = ConvertGarvetro2FileUri(uri, garvetro2ProjectUri, garvetro5ProjectUri);
                                            address.Value = internalizedAddress;
                                            addressInfo.Value = 4;
                                            locationType.Value = 0;
                                            sqliteCommand.ExecuteNonQuery();
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.Warning(ex, string.Empty, ex.Message, null);
                                            // When rebasing fails, the original quoted text,
                                            // quotes included, becomes the address of a
                                            // LocationType 1 row.
                                            address.Value = unresolvedFilingField;
                                            locationType.Value = 1;
                                            sqliteCommand.ExecuteNonQuery();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Text that is not quoted, or that is too short, is kept verbatim
                                // as the address with LocationType 1 and no AddressInfo.
                                address.Value = unresolvedFilingField;
                                locationType.Value = 1;
                                sqliteCommand.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertPrivateCollectionItems", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertPrivateCollectionItems", e);
            }
        }

        /// <summary>
        /// Copies the last reference ID and the settings text from the old ProjectSettings table
        /// into the single row that CreateGarvetro4Db inserted. The old table must hold at least
        /// one row, because the named columns are read right after the first Read.
        /// </summary>
        private static void ConvertProjectSettings(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = "SELECT * FROM ProjectSettings";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = @"UPDATE ProjectSettings SET LastChangeTime = @LastChangeTime, LastReferenceID = @LastReferenceID, Settings = @Settings";
                    sqliteCommand.Parameters.Clear();

                    // Only the first row is read. The SQLite table was seeded with exactly one row
                    // at creation, so this UPDATE has no WHERE clause and applies to that row.
                    oleDbDataReader.Read();

                    // The change time is set to the moment of conversion, not taken from the old
                    // project.
                    DatabaseTool.AddParameterWithValue(sqliteCommand, "@LastChangeTime", DateTime.Now);
                    // Columns are read by name, so their position in the old table does not matter
                    // for this step.
                    DatabaseTool.AddParameterWithValue(sqliteCommand, "@LastReferenceID", oleDbDataReader["LastReferenceID"]);
                    DatabaseTool.AddParameterWithValue(sqliteCommand, "@Settings", oleDbDataReader["Settings"]);
                    
                    // The UPDATE has no WHERE clause, so it writes to every row of
                    // ProjectSettings. Here that is the single seeded row.
                    sqliteCommand.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertProjectSettings", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertProjectSettings", e);
            }
        }

        /// <summary>
        /// Copies publishers with ID, name, notes and protection flag. Publisher names that are
        /// equal ignoring case are merged later by PerformKeyCheck.
        /// </summary>
        private static void ConvertPublishers(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = "SELECT ID, [Name], Notes, [Protected] FROM Publisher";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO Publisher ( ID, [Name], Notes, [Protected] ) VALUES ( @ID, @Name, @Notes, @Protected )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter name = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Name");
                    IDbDataParameter notes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");
                    IDbDataParameter _protected = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Protected");

                    while (oleDbDataReader.Read())
                    {
                        id.Value = oleDbDataReader[0];
                        name.Value = oleDbDataReader[1];
                        notes.Value = oleDbDataReader[2];
                        _protected.Value = oleDbDataReader[3];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertPublishers", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertPublishers", e);
            }
        }

        /// <summary>
        /// Copies every old reference into the new Reference table, translating column names, the
        /// page range numbering type, the reference type and the title source along the way. It
        /// also extracts a DOI from the online address and writes embedded covers to image files. A
        /// second pass fills ReferenceReference with parent-child links.
        /// </summary>
        private static void ConvertReferences(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand, DirectoryInfo projectAttachmentsFolder, GarvetroEngine engine)
        {
            // The Covers subfolder of the attachments folder. This object does not create the
            // folder.
            DirectoryInfo coversFolder = new DirectoryInfo(Path.Combine(projectAttachmentsFolder.FullName, "Covers"));

            try
            {
                // The reads below use positions 0 to 63 in this list, so inserting or moving a
                // column shifts every later index. Several old names map to new ones: FreeText1 to
                // 4 feed CustomField1 to 4, SpecialText1 to 7 feed SpecificField1 to 7, Title1 and
                // Title2 feed Title and Subtitle, Token and TokenUpdate feed CitationKey and its
                // update type, Comment feeds Evaluation, and ReviewAddendum feeds TextLinks.
                oleDbCommand.CommandText = @"SELECT ID,  Abstract,  AbstractRTF,  AccessDate,  Additions,  BibTeXKey,  Comment, Cover,  CreatedBy,  [Date], Date2, Edition,  EndPage,  FreeText1, FreeText2, FreeText3, FreeText4, HasCurlMark, HasStrokeMark, ISBN,  JournalID, [Language], LastModifiedBy,  Notes, [Number], NumberOfPages,  NumberOfPagesFormat, NumberOfVolumes,  OnlineAddress,  OriginalCheckedBy,  OriginalPublication,  PageNumberType, PageRangeFormat, ParallelTitle, PlacePublished, Price, ReferenceTypeID, ReviewAddendum,  SequenceNumber,  SeriesTitleID,  ShortTitle,  ShortTitleUpdate, SpecialText1, SpecialText2, SpecialText3, SpecialText4, SpecialText5, SpecialText6,    SpecialText7,    StartPage,  StorageMedium,  Title1, Title2, TitleInOtherLanguages, TitleSource, TitleSupplement, Toc, TocRTF, Token, TokenUpdate, TranslatedTitle,  UniformTitle,  Volume, [Year] FROM Reference";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    // Columns of the new table that this insert does not list, such as
                    // EvaluationRTF, CustomField5 to 9, DefaultLocationID, PubMedID, Rating and
                    // the Tagged title columns, stay null.
                    sqliteCommand.CommandText = @"INSERT INTO Reference ( ID,   Abstract,  AbstractRTF,  AccessDate,  Additions,  BibTeXKey,  CitationKey,  CitationKeyUpdateType,  CoverPath,  CreatedBy,  CreatedOn,  CustomField1,  CustomField2,  CustomField3,  CustomField4, [Date], Date2,  DOI , Edition,  EndPage,  Evaluation,  HasLabel1,  HasLabel2,  ISBN, [Language], ModifiedBy,  ModifiedOn,  Notes, [Number], NumberOfVolumes,  OnlineAddress,  OriginalCheckedBy,  OriginalPublication,  PageCount,  PageCountNumeralSystem,  PageRangeNumberingType,  PageRangeNumeralSystem,  ParallelTitle,  PeriodicalID,  PlaceOfPublication,  Price,  ReferenceType,  SequenceNumber,  SeriesTitleID,  ShortTitle,  ShortTitleUpdateType,  SourceOfBibliographicInformation,  SpecificField1,  SpecificField2,  SpecificField3,  SpecificField4,  SpecificField5,  SpecificField6,  SpecificField7,  StartPage,  StorageMedium,  Subtitle,  TableOfContents,  TableOfContentsRTF,  TextLinks,  Title,  TitleInOtherLanguages,  TitleSupplement,  TranslatedTitle,  UniformTitle,  Volume, [Year] ) VALUES ( @ID, @Abstract, @AbstractRTF, @AccessDate, @Additions, @BibTeXKey, @CitationKey, @CitationKeyUpdateType, @CoverPath, @CreatedBy, @CreatedOn, @CustomField1, @CustomField2, @CustomField3, @CustomField4, @Date, @Date2, @DOI, @Edition, @EndPage, @Evaluation, @HasLabel1, @HasLabel2, @ISBN, @Language, @ModifiedBy, @ModifiedOn, @Notes, @Number, @NumberOfVolumes, @OnlineAddress, @OriginalCheckedBy, @OriginalPublication, @PageCount, @PageCountNumeralSystem, @PageRangeNumberingType, @PageRangeNumeralSystem, @ParallelTitle, @PeriodicalID, @PlaceOfPublication, @Price, @ReferenceType, @SequenceNumber, @SeriesTitleID, @ShortTitle, @ShortTitleUpdateType, @SourceOfBibliographicInformation, @SpecificField1, @SpecificField2, @SpecificField3, @SpecificField4, @SpecificField5, @SpecificField6, @SpecificField7, @StartPage, @StorageMedium, @Subtitle, @TableOfContents, @TableOfContentsRTF, @TextLinks, @Title, @TitleInOtherLanguages, @TitleSupplement, @TranslatedTitle, @UniformTitle, @Volume, @Year )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter referenceAbstract = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Abstract");
                    IDbDataParameter referenceAbstractRTF = DatabaseTool.AddParameterWithValue(sqliteCommand, "@AbstractRTF");
                    IDbDataParameter referenceAccessDate = DatabaseTool.AddParameterWithValue(sqliteCommand, "@AccessDate");
                    IDbDataParameter referenceAdditions = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Additions");
                    IDbDataParameter referenceBibTeXKey = DatabaseTool.AddParameterWithValue(sqliteCommand, "@BibTeXKey");
                    IDbDataParameter referenceCitationKey = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CitationKey");
                    IDbDataParameter referenceCitationKeyUpdateType = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CitationKeyUpdateType");
                    IDbDataParameter referenceCover = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CoverPath");
                    // Created and modified values are set per row from the parsed fields. These
                    // initial values only apply until the first row is read.
                    IDbDataParameter referenceCreatedBy = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CreatedBy", engine.Settings.General.Initials);
                    IDbDataParameter referenceCreatedOn = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CreatedOn", DateTime.Today);
                    IDbDataParameter customField1 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CustomField1");
                    IDbDataParameter customField2 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CustomField2");
                    IDbDataParameter customField3 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CustomField3");
                    IDbDataParameter customField4 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CustomField4");
                    IDbDataParameter referenceDate = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Date");
                    IDbDataParameter date2 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Date2");
                    IDbDataParameter referenceDOI = DatabaseTool.AddParameterWithValue(sqliteCommand, "@DOI");
                    IDbDataParameter referenceEdition = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Edition");
                    IDbDataParameter referenceEndPage = DatabaseTool.AddParameterWithValue(sqliteCommand, "@EndPage");
                    IDbDataParameter evaluation = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Evaluation");
                    IDbDataParameter hasCurlMark = DatabaseTool.AddParameterWithValue(sqliteCommand, "@HasLabel1");
                    IDbDataParameter hasStrokeMark = DatabaseTool.AddParameterWithValue(sqliteCommand, "@HasLabel2");
                    IDbDataParameter referenceISBN = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ISBN");
                    IDbDataParameter referenceLanguage = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Language");
                    IDbDataParameter referenceModifiedBy = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ModifiedBy", engine.Settings.General.Initials);
                    IDbDataParameter referenceModifiedOn = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ModifiedOn", DateTime.Today);
                    IDbDataParameter referenceNotes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");
                    IDbDataParameter referenceNumber = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Number");
                    IDbDataParameter referenceNumberOfVolumes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@NumberOfVolumes");
                    IDbDataParameter referenceOnlineAddress = DatabaseTool.AddParameterWithValue(sqliteCommand, "@OnlineAddress");
                    IDbDataParameter referenceOriginalCheckedBy = DatabaseTool.AddParameterWithValue(sqliteCommand, "@OriginalCheckedBy");
                    IDbDataParameter referenceOriginalPublication = DatabaseTool.AddParameterWithValue(sqliteCommand, "@OriginalPublication");
                    IDbDataParameter referencePageCount = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PageCount");
                    IDbDataParameter referencePageCountNumeralSystem = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PageCountNumeralSystem");
                    IDbDataParameter referencePageRangeNumberingType = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PageRangeNumberingType");
                    IDbDataParameter referencePageRangeNumeralSystem = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PageRangeNumeralSystem");
                    IDbDataParameter referenceParallelTitle = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ParallelTitle");
                    IDbDataParameter referencePeriodicalID = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PeriodicalID");
                    IDbDataParameter referencePlaceOfPublication = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PlaceOfPublication");
                    IDbDataParameter referencePrice = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Price");
                    IDbDataParameter referenceReferenceType = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceType");
                    IDbDataParameter referenceSequenceNumber = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SequenceNumber");
                    IDbDataParameter referenceSeriesTitleID = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SeriesTitleID");
                    IDbDataParameter referenceShortTitle = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ShortTitle");
                    IDbDataParameter referenceShortTitleUpdateType = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ShortTitleUpdateType");
                    IDbDataParameter referenceSourceOfBibliographicInformation = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SourceOfBibliographicInformation");
                    IDbDataParameter referenceSpecificField1 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SpecificField1");
                    IDbDataParameter referenceSpecificField2 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SpecificField2");
                    IDbDataParameter referenceSpecificField3 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SpecificField3");
                    IDbDataParameter referenceSpecificField4 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SpecificField4");
                    IDbDataParameter referenceSpecificField5 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SpecificField5");
                    IDbDataParameter referenceSpecificField6 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SpecificField6");
                    IDbDataParameter referenceSpecificField7 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SpecificField7");
                    IDbDataParameter referenceStartPage = DatabaseTool.AddParameterWithValue(sqliteCommand, "@StartPage");
                    IDbDataParameter referenceStorageMedium = DatabaseTool.AddParameterWithValue(sqliteCommand, "@StorageMedium");
                    IDbDataParameter referenceSubtitle = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Subtitle");
                    IDbDataParameter referenceTableOfContents = DatabaseTool.AddParameterWithValue(sqliteCommand, "@TableOfContents");
                    IDbDataParameter referenceTableOfContentsRTF = DatabaseTool.AddParameterWithValue(sqliteCommand, "@TableOfContentsRTF");
                    IDbDataParameter referenceTextLinks = DatabaseTool.AddParameterWithValue(sqliteCommand, "@TextLinks");
                    IDbDataParameter referenceTitle = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Title");
                    IDbDataParameter referenceTitleInOtherLanguages = DatabaseTool.AddParameterWithValue(sqliteCommand, "@TitleInOtherLanguages");
                    IDbDataParameter referenceTitleSupplement = DatabaseTool.AddParameterWithValue(sqliteCommand, "@TitleSupplement");
                    IDbDataParameter referenceTranslatedTitle = DatabaseTool.AddParameterWithValue(sqliteCommand, "@TranslatedTitle");
                    IDbDataParameter referenceUniformTitle = DatabaseTool.AddParameterWithValue(sqliteCommand, "@UniformTitle");
                    IDbDataParameter referenceVolume = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Volume");
                    IDbDataParameter referenceYear = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Year");

                    while (oleDbDataReader.Read())
                    {
                        // The old ID is kept, so every link table copied from the old project
                        // still refers to the same reference.
                        id.Value = oleDbDataReader[0];

                        {
                            // The created and modified columns of the old format hold initials and
                            // a date in one text field. Both parts are split out here, and
                            // defaults are filled in where either is missing.
                            string unresolvedFilingField = oleDbDataReader[8].ToString();
                            string initials;
                            DateTime dateTime;

                            ParseDateTimeInitialField(unresolvedFilingField, out initials, out dateTime, engine);

                            referenceCreatedBy.Value = initials;
                            referenceCreatedOn.Value = dateTime;


                            // Position 22 is LastModifiedBy, the second combined field. Position
                            // 8, parsed just above, is CreatedBy.
                            unresolvedFilingField = oleDbDataReader[22].ToString();

                            ParseDateTimeInitialField(unresolvedFilingField, out initials, out dateTime, engine);

                            referenceModifiedBy.Value = initials;
                            referenceModifiedOn.Value = dateTime;
                        }

                        referenceAbstract.Value = oleDbDataReader[1];
                        referenceAbstractRTF.Value = oleDbDataReader[2];
                        referenceAccessDate.Value = oleDbDataReader[3];
                        referenceAdditions.Value = oleDbDataReader[4];
                        referenceBibTeXKey.Value = oleDbDataReader[5];
                        // Positions 58 and 59 are the old Token and TokenUpdate columns.
                        referenceCitationKey.Value = oleDbDataReader[58];
                        referenceCitationKeyUpdateType.Value = oleDbDataReader[59];
                        customField1.Value = oleDbDataReader[13];
                        customField2.Value = oleDbDataReader[14];
                        customField3.Value = oleDbDataReader[15];
                        customField4.Value = oleDbDataReader[16];
                        referenceDate.Value = oleDbDataReader[9];
                        date2.Value = oleDbDataReader[10];
                        referenceEdition.Value = oleDbDataReader[11];
                        referenceEndPage.Value = oleDbDataReader[12];
                        // The old curl and stroke marks become HasLabel1 and HasLabel2.
                        hasCurlMark.Value = oleDbDataReader[17];
                        hasStrokeMark.Value = oleDbDataReader[18];
                        referenceISBN.Value = oleDbDataReader[19];
                        referenceLanguage.Value = oleDbDataReader[21];
                        referenceNotes.Value = oleDbDataReader[23];
                        referenceNumber.Value = oleDbDataReader[24];
                        referenceNumberOfVolumes.Value = oleDbDataReader[27];
                        referenceOnlineAddress.Value = oleDbDataReader[28];

                        // A DOI is pulled from the online address only through the named DOI group
                        // of the regex. If nothing matches, the DOI column is null.
                        string onlineAddress = referenceOnlineAddress.Value == DBNull.Value ? null : referenceOnlineAddress.Value.ToString();

                        if(!string.IsNullOrEmpty(onlineAddress))
                        {
                            Match match = UriUtility.DoiRegex.Match(onlineAddress);

                            if (match.Success)
                                referenceDOI.Value = match.Groups["DOI"].Value;
                            else
                                referenceDOI.Value = DBNull.Value;
                        }
                        else
                            referenceDOI.Value = DBNull.Value;

                        referenceOriginalCheckedBy.Value = oleDbDataReader[29];
                        referenceOriginalPublication.Value = oleDbDataReader[30];
                        // NumberOfPages (25) becomes PageCount, and NumberOfPagesFormat (26)
                        // becomes PageCountNumeralSystem.
                        referencePageCount.Value = oleDbDataReader[25];
                        referencePageCountNumeralSystem.Value = oleDbDataReader[26];

                        // Same swap as for knowledge items: old value 0 is stored as 1 and 1 as 0,
                        // while any other value is copied as it is, so 2 stays 2.
                        short pageRangeNumberingType = Convert.ToInt16(oleDbDataReader[31]);
                        switch(pageRangeNumberingType)
                        {
                            case 0:
                                referencePageRangeNumberingType.Value = 1;
                                break;
                            case 1:
                                referencePageRangeNumberingType.Value = 0;
                                break;
                            default:
                                referencePageRangeNumberingType.Value = pageRangeNumberingType;
                                break;
                        }

                        // PageRangeFormat (32) is copied without the swap applied to the numbering
                        // type above.
                        referencePageRangeNumeralSystem.Value = oleDbDataReader[32];
                        referenceParallelTitle.Value = oleDbDataReader[33];
                        // The old JournalID (20) becomes PeriodicalID. The IDs match because
                        // ConvertPeriodicals kept the journal IDs.
                        referencePeriodicalID.Value = oleDbDataReader[20];
                        referencePlaceOfPublication.Value = oleDbDataReader[34];
                        referencePrice.Value = oleDbDataReader[35];
                        // The old Comment column (6) becomes Evaluation. EvaluationRTF stays null
                        // because no RTF source is read for it.
                        evaluation.Value = oleDbDataReader[6];

                        // The old reference type ID is mapped to the new type and stored by name.
                        referenceReferenceType.Value = ((ReferenceType.ConvertLegacyReferenceTypeId(oleDbDataReader[36].ToString())).ReferenceTypeId).ToString();
                        // The old ReviewAddendum column (37) is stored as TextLinks.
                        referenceTextLinks.Value = oleDbDataReader[37];
                        referenceSequenceNumber.Value = oleDbDataReader[38];
                        referenceSeriesTitleID.Value = oleDbDataReader[39];
                        referenceShortTitle.Value = oleDbDataReader[40];
                        referenceShortTitleUpdateType.Value = oleDbDataReader[41];

                        // The cover is read as a raw object. A present value is cast to a byte
                        // array when it is written below.
                        object cover = oleDbDataReader[7];

                        if (cover == DBNull.Value)
                        {
                            referenceCover.Value = DBNull.Value;
                        }
                        else
                        {
                            // Cover files take their name from the short title, with dots removed,
                            // invalid characters replaced and the result cut to 20 characters. If
                            // the short title is empty, "Cover.jpg" is used instead.
                            string fileName = oleDbDataReader[40].ToString();

                            // The name is taken from the short title at position 40. A null short
                            // title has become an empty string here and skips the cleanup.
                            if (!string.IsNullOrEmpty(fileName))
                                fileName = Path2.GetValidFileName(fileName.Replace(".", ""));

                            // The cut to 20 characters happens after invalid characters are
                            // replaced. Example: "A Very Long Short Title" becomes "A Very Long
                            // Short Ti".
                            if (fileName.Length > 20)
                                fileName = fileName.Substring(0, 20);

                            // ChangeExtension with "jpg" adds the dot itself, so the example
                            // becomes "A Very Long Short Ti.jpg" before GetUniqueFilePath makes it
                            // unique in the Covers folder.
                            string fullPath = string.IsNullOrEmpty(fileName) ? Path2.GetUniqueFilePath(coversFolder, "Cover.jpg") : Path2.GetUniqueFilePath(coversFolder, Path.ChangeExtension(fileName, "jpg"));

                            // If the full path still reaches 260 characters, the shortest fallback
                            // name "C.jpg" is tried, to stay under the classic Windows path limit.
                            if(fullPath.Length >= 260)
                                fullPath = Path2.GetUniqueFilePath(coversFolder, "C.jpg");

                            // FileMode.Create would overwrite an existing file, but the path is
                            // already unique at this point.
                            using (FileStream fileStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
                            {
                                using (BinaryWriter wr = new BinaryWriter(fileStream))
                                {
                                    // The cover bytes are written unchanged, unlike knowledge item
                                    // thumbnails, which are decoded and saved again.
                                    wr.Write((byte[])cover);
                                }
                            }

                            // Only the file name is stored, so the cover is found relative to the
                            // Covers folder.
                            referenceCover.Value = Path.GetFileName(fullPath);
                        }

                        // Known German source labels are mapped to preset names. Any other text is
                        // stored verbatim.
                        referenceSourceOfBibliographicInformation.Value = ConvertTitleSource(oleDbDataReader[54].ToString());

                        // SpecialText1 to 7 (positions 42 to 48) are copied unchanged into
                        // SpecificField1 to 7. Type-specific swaps are done later by the Correct
                        // methods.
                        referenceSpecificField1.Value = oleDbDataReader[42];
                        referenceSpecificField2.Value = oleDbDataReader[43];
                        referenceSpecificField3.Value = oleDbDataReader[44];
                        referenceSpecificField4.Value = oleDbDataReader[45];
                        referenceSpecificField5.Value = oleDbDataReader[46];
                        referenceSpecificField6.Value = oleDbDataReader[47];
                        referenceSpecificField7.Value = oleDbDataReader[48];
                        referenceStartPage.Value = oleDbDataReader[49];
                        referenceStorageMedium.Value = oleDbDataReader[50];
                        // Title2 (52) becomes Subtitle and Title1 (51) becomes Title.
                        referenceSubtitle.Value = oleDbDataReader[52];
                        referenceTableOfContents.Value = oleDbDataReader[56];
                        referenceTableOfContentsRTF.Value = oleDbDataReader[57];
                        referenceTitle.Value = oleDbDataReader[51];
                        referenceTitleInOtherLanguages.Value = oleDbDataReader[53];
                        referenceTitleSupplement.Value = oleDbDataReader[55];
                        referenceTranslatedTitle.Value = oleDbDataReader[60];
                        referenceUniformTitle.Value = oleDbDataReader[61];
                        referenceVolume.Value = oleDbDataReader[62];
                        referenceYear.Value = oleDbDataReader[63];

                        // The copied ID is the primary key of the new table, so a repeated ID
                        // fails here and rolls back the conversion.
                        sqliteCommand.ExecuteNonQuery();
                    }
                }

                // Parent and child links are copied after all references have been inserted, so
                // both sides already exist in the new table.
                oleDbCommand.CommandText = @"SELECT ParentReferenceID, ID FROM Reference WHERE NOT ParentReferenceID IS NULL";
                // Only references with a parent are selected. The whole table is read a second
                // time, on the same command, after the first reader has been disposed.
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO ReferenceReference ( ParentReferenceID, ChildReferenceID ) VALUES ( @ParentReferenceID, @ChildReferenceID )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter parentReferenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ParentReferenceID");
                    IDbDataParameter childReferenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ChildReferenceID");

                    while (oleDbDataReader.Read())
                    {
                        parentReferenceId.Value = oleDbDataReader[0];
                        childReferenceId.Value = oleDbDataReader[1];

                        // The pair of parent and child is the primary key, so a repeated pair
                        // fails and rolls back the conversion.
                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertReferences", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertReferences", e);
            }
        }

        /// <summary>
        /// Copies reference-category links. The new table's primary key is the pair of reference
        /// and category, and no order column is copied.
        /// </summary>
        private static void ConvertReferenceCategories(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = "SELECT ReferenceID, CategoryID FROM ReferenceCategory";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO ReferenceCategory ( ReferenceID, CategoryID ) VALUES ( @ReferenceID, @CategoryID )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceID");
                    IDbDataParameter categoryId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CategoryID");

                    while (oleDbDataReader.Read())
                    {
                        referenceId.Value = oleDbDataReader[0];
                        categoryId.Value = oleDbDataReader[1];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertReferenceCategories", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertReferenceCategories", e);
            }
        }

        /// <summary>
        /// Copies reference-keyword links with their order. The primary key is the pair of
        /// reference and keyword without the index, which PerformKeyCheck relies on when it merges
        /// keywords.
        /// </summary>
        private static void ConvertReferenceKeywords(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = "SELECT ReferenceID, KeywordID, [Index] FROM ReferenceKeyword";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO ReferenceKeyword ( ReferenceID, KeywordID, [Index] ) VALUES ( @ReferenceID, @KeywordID, @Index )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceID");
                    IDbDataParameter keywordId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@KeywordID");
                    IDbDataParameter index = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Index");

                    while (oleDbDataReader.Read())
                    {
                        referenceId.Value = oleDbDataReader[0];
                        keywordId.Value = oleDbDataReader[1];
                        index.Value = oleDbDataReader[2];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertReferenceKeywords", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertReferenceKeywords", e);
            }
        }

        /// <summary>
        /// Splits the old single ReferencePerson table into five role tables, one call per role:
        /// author, collaborator, editor, organization, others involved. The first role that fails
        /// stops the remaining ones.
        /// </summary>
        private static void ConvertReferencePersons(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                // Each role is copied in its own try block, so the exception names the role that
                // failed.
                ConvertReferencePersons(oleDbCommand, sqliteCommand, PersonRole.Author);
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertReferencePersons - Role Author", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertReferencePersons - Role Author", e);
            }
            try
            {
                ConvertReferencePersons(oleDbCommand, sqliteCommand, PersonRole.Collaborator);
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertReferencePersons - Role Collaborator", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertReferencePersons - Role Collaborator", e);
            }
            try
            {
                ConvertReferencePersons(oleDbCommand, sqliteCommand, PersonRole.Editor);
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertReferencePersons - Role Collaborator", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertReferencePersons - Role Collaborator", e);
            }
            try
            {
                ConvertReferencePersons(oleDbCommand, sqliteCommand, PersonRole.Organization);
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertReferencePersons - Role Collaborator", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertReferencePersons - Role Collaborator", e);
            }
            try
            {
                // OthersInvolved is written to ReferenceOthersInvolved. Persons created by
                // CorrectLectureFields go into the collaborator and organization tables later.
                ConvertReferencePersons(oleDbCommand, sqliteCommand, PersonRole.OthersInvolved);
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertReferencePersons - Role Collaborator", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertReferencePersons - Role Collaborator", e);
            }
        }

        /// <summary>
        /// Copies the links of one role. It has no catch of its own, so exceptions reach the
        /// wrapper above. The role's enum name must equal the suffix of a table created in
        /// CreateGarvetro4Db: ReferenceAuthor, ReferenceCollaborator, ReferenceEditor,
        /// ReferenceOrganization or ReferenceOthersInvolved.
        /// </summary>
        private static void ConvertReferencePersons(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand, PersonRole personRole)
        {
            // The role value is inserted as an integer literal taken from the enum, not from user
            // input. The role name also selects the target table, such as ReferenceAuthor.
            oleDbCommand.CommandText = $"SELECT ReferenceID, PersonID, [Index] FROM ReferencePerson WHERE PersonRoleID = {(int)personRole}";
            using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
            {
                sqliteCommand.CommandText = @"INSERT INTO Reference" + personRole.ToString() + " ( ReferenceID, PersonID, [Index] ) VALUES ( @ReferenceID, @PersonID, @Index )";
                sqliteCommand.Parameters.Clear();
                IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceID");
                IDbDataParameter personId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PersonID");
                IDbDataParameter index = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Index");

                    while (oleDbDataReader.Read())
                    {
                        referenceId.Value = oleDbDataReader[0];
                        personId.Value = oleDbDataReader[1];
                        index.Value = oleDbDataReader[2];

                        // The role tables' primary key spans ReferenceID, PersonID and Index, so
                        // one person may appear twice for the same reference only at different
                        // indexes.
                        sqliteCommand.ExecuteNonQuery();
                    }
            }
        }

        /// <summary>
        /// Copies reference-publisher links with their order. The primary key is the pair of
        /// reference and publisher, without the index.
        /// </summary>
        private static void ConvertReferencePublishers(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = @"SELECT ReferenceID, PublisherID, [Index] FROM ReferencePublisher";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = @"INSERT INTO ReferencePublisher ( ReferenceID, PublisherID, [Index] ) VALUES ( @ReferenceID, @PublisherID, @Index )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceID");
                    IDbDataParameter publisherId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PublisherID");
                    IDbDataParameter index = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Index");

                    while (oleDbDataReader.Read())
                    {
                        referenceId.Value = oleDbDataReader[0];
                        publisherId.Value = oleDbDataReader[1];
                        index.Value = oleDbDataReader[2];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertReferencePublishers", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertReferencePublishers", e);
            }
        }

        /// <summary>
        /// Called only for relative links; absolute links never reach it. A failure is logged and
        /// rethrown, and every caller catches it: knowledge items then store a null address,
        /// locations keep the raw text as NotAnUri, and private collection items keep the filing
        /// text.
        /// </summary>
        private static string ConvertGarvetro2FileUri(Uri relativeFileUri, Uri garvetro2ProjectUri, Uri garvetro5ProjectUri)
        {
            try
            {
                // The relative link is first resolved against the old project file and then made
                // relative to the new project file, so it still points at the same file. Example:
                // "files/a.pdf" next to the old project becomes "../Old/files/a.pdf" when the new
                // project sits in a sibling folder. The result is unescaped, so spaces appear as
                // spaces and not as %20.
                Uri garvetro2AttachmentUri = new Uri(garvetro2ProjectUri, relativeFileUri);
                // MakeRelativeUri works on the new project file's URI, so the result is relative
                // to the folder that contains that file.
                return UriUtility.UnescapeDataString(garvetro5ProjectUri.MakeRelativeUri(garvetro2AttachmentUri).ToString());
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertGarvetro2FileUri", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertGarvetro2FileUri", e);
            }
        }

        /// <summary>
        /// Turns each old review into an EntityLink row between two references, keeping the
        /// review's ID as the link's ID. Pages and notes of the review go to ActiveEntityPages and
        /// Notes, and PassiveEntityPages stays null.
        /// </summary>
        private static void ConvertReviews(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = "SELECT ID, Notes, Pages, ReviewedReferenceID, ReviewingReferenceID FROM Review";

                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    // Reviews become neutral entity links between two references. The reviewing
                    // reference is the active side and the reviewed reference the passive side.
                    sqliteCommand.CommandText = $"INSERT INTO EntityLink (  ID,  ActiveEntityName,  ActiveEntityID,  ActiveEntityPages,  Notes,  PassiveEntityName,  PassiveEntityID,  RelationType ) VALUES ( @ID, @ActiveEntityName, @ActiveEntityID, @ActiveEntityPages, @Notes, @PassiveEntityName, @PassiveEntityID, @RelationType )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    // The entity names and the relation type are given their values once here and
                    // never changed in the loop, because they are the same for every review.
                    IDbDataParameter activeEntityName = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ActiveEntityName", "Reference");
                    IDbDataParameter activeEntityId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ActiveEntityID");
                    IDbDataParameter activeEntityPages = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ActiveEntityPages");
                    IDbDataParameter notes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");
                    IDbDataParameter passiveEntityName = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PassiveEntityName", "Reference");
                    IDbDataParameter passiveEntityId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PassiveEntityID");
                    // The relation type is stored as a 16-bit integer of the enum value.
                    IDbDataParameter relationType = DatabaseTool.AddParameterWithValue(sqliteCommand, "@RelationType", Convert.ToInt16(EntityLinkRelationType.Neutral));

                    while (oleDbDataReader.Read())
                    {
                        id.Value = oleDbDataReader[0];
                        // Position 4 is ReviewingReferenceID, the active side, and position 3 is
                        // ReviewedReferenceID, the passive side.
                        activeEntityId.Value = oleDbDataReader[4];
                        activeEntityPages.Value = oleDbDataReader[2];
                        notes.Value = oleDbDataReader[1];
                        passiveEntityId.Value = oleDbDataReader[3];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertReviews", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertReviews", e);
            }
        }

        /// <summary>
        /// Copies series titles with names and abbreviations. Series titles whose names and
        /// standard abbreviations join to the same text, ignoring case, are merged by
        /// PerformKeyCheck.
        /// </summary>
        private static void ConvertSeriesTitles(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = "SELECT ID, [Name], Notes, [Protected], StandardAbbreviation, UserAbbreviation1, UserAbbreviation2 FROM SeriesTitle";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = "INSERT INTO SeriesTitle ( ID, [Name], Notes, [Protected], StandardAbbreviation, UserAbbreviation1, UserAbbreviation2 ) VALUES ( @ID, @Name, @Notes, @Protected, @StandardAbbreviation, @UserAbbreviation1, @UserAbbreviation2 )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    IDbDataParameter name = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Name");
                    IDbDataParameter notes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");
                    IDbDataParameter _protected = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Protected");
                    IDbDataParameter standardAbbreviation = DatabaseTool.AddParameterWithValue(sqliteCommand, "@StandardAbbreviation");
                    IDbDataParameter userAbbreviation1 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@UserAbbreviation1");
                    IDbDataParameter userAbbreviation2 = DatabaseTool.AddParameterWithValue(sqliteCommand, "@UserAbbreviation2");

                    while (oleDbDataReader.Read())
                    {
                        id.Value = oleDbDataReader[0];
                        name.Value = oleDbDataReader[1];
                        notes.Value = oleDbDataReader[2];
                        _protected.Value = oleDbDataReader[3];
                        standardAbbreviation.Value = oleDbDataReader[4];
                        userAbbreviation1.Value = oleDbDataReader[5];
                        userAbbreviation2.Value = oleDbDataReader[6];

                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertSeriesTitles", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertSeriesTitles", e);
            }
        }

        /// <summary>
        /// Copies series title editor links with their order. The primary key spans series title,
        /// person and index.
        /// </summary>
        private static void ConvertSeriesTitleEditors(OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = @"SELECT SeriesTitleID, PersonID, [Index] FROM SeriesTitleEditor";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = @"INSERT INTO SeriesTitleEditor ( SeriesTitleID, PersonID, [Index] ) VALUES ( @SeriesTitleID, @PersonID, @Index )";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter seriesTitleId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@SeriesTitleID");
                    IDbDataParameter personId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@PersonID");
                    IDbDataParameter index = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Index");

                    while (oleDbDataReader.Read())
                    {
                        seriesTitleId.Value = oleDbDataReader[0];
                        personId.Value = oleDbDataReader[1];
                        index.Value = oleDbDataReader[2];

                        sqliteCommand.ExecuteNonQuery();

                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertSeriesTitleEditors", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertSeriesTitleEditors", e);
            }
        }

        /// <summary>
        /// Copies tasks into TaskItem. The caption becomes Name, with a legacy type name as
        /// fallback. Importance is remapped, and the file link is merged into Notes. Created and
        /// modified values are not taken from the old data.
        /// </summary>
        private static void ConvertTasks(GarvetroEngine engine, OleDbCommand oleDbCommand, SQLiteCommand sqliteCommand)
        {
            try
            {
                oleDbCommand.CommandText = @"SELECT ID, Caption, DueDate,  FileLink, Importance, [Index], Notes, ReferenceID, State, TaskTypeID FROM Task";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    sqliteCommand.CommandText = @"INSERT INTO TaskItem (  ID,  CreatedBy,  CreatedOn,  DueDate,  Importance,  ModifiedBy,  ModifiedOn,  Name,  Notes,  State,  ReferenceID,  ReferenceTaskIndex) VALUES ( @ID, @CreatedBy, @CreatedOn, @DueDate, @Importance, @ModifiedBy, @ModifiedOn, @Name, @Notes, @State, @ReferenceID, @ReferenceTaskIndex)";
                    sqliteCommand.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ID");
                    // Created and modified values are set once, before the loop, so every
                    // converted task gets the current user's initials and today's date.
                    IDbDataParameter createdBy = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CreatedBy", engine.Settings.General.Initials);
                    IDbDataParameter createdOn = DatabaseTool.AddParameterWithValue(sqliteCommand, "@CreatedOn", DateTime.Today);
                    IDbDataParameter dueDate = DatabaseTool.AddParameterWithValue(sqliteCommand, "@DueDate");
                    IDbDataParameter importance = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Importance");
                    IDbDataParameter modifiedBy = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ModifiedBy", engine.Settings.General.Initials);
                    IDbDataParameter modifiedOn = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ModifiedOn", DateTime.Today);
                    IDbDataParameter name = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Name");
                    IDbDataParameter notes = DatabaseTool.AddParameterWithValue(sqliteCommand, "@Notes");
                    IDbDataParameter state = DatabaseTool.AddParameterWithValue(sqliteCommand, "@State");
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceID");
                    IDbDataParameter referenceTaskIndex = DatabaseTool.AddParameterWithValue(sqliteCommand, "@ReferenceTaskIndex");

                    while (oleDbDataReader.Read())
                    {

                        id.Value = oleDbDataReader[0];
                        // The due date is copied as read, including null.
                        dueDate.Value = oleDbDataReader[2];

                        // Importance is remapped so the old scale 0, 1, 2 becomes 1, 0, -1. Any
                        // other value is kept as read.
                        short rawImportance = Convert.ToInt16(oleDbDataReader[4]);
                        switch(rawImportance)
                        {
                            case 0:
                                rawImportance = 1;
                                break;
                            case 1:
                                rawImportance = 0;
                                break;
                            case 2:
                                rawImportance = -1;
                                break;
                        }
                        
                        // Example: an old importance of 2 is stored as -1, and an old 5 is stored
                        // as 5.
                        importance.Value = rawImportance;

                        // A task without a caption is named from its legacy task type. If the type
                        // is also null, the fixed name "Sonstiges" is used.
                        if (oleDbDataReader.IsDBNull(1))
                        {
                            if (oleDbDataReader.IsDBNull(9))
                            {
                                // A task with neither caption nor type is named with this fixed
                                // text.
                                name.Value = "Sonstiges";
                            }
                            else
                            {
                                // The legacy type ID is passed as text and the returned name is
                                // stored instead of a caption.
                                name.Value = TaskItem.ConvertLegacyTaskTypeId(oleDbDataReader[9].ToString());
                            }
                        }
                        else
                        {
                            name.Value = oleDbDataReader[1];
                        }

                        // The file link and the notes are merged into Notes, with the link first
                        // and a blank line between them. If only one of them is present, it is
                        // stored alone, and if both are null, Notes is null.
                        if (oleDbDataReader.IsDBNull(6))
                        {
                            if (oleDbDataReader.IsDBNull(3))
                                notes.Value = DBNull.Value;
                            else
                                notes.Value = oleDbDataReader[3];
                        }
                        else
                        {
                            // Example: the link C:\a.txt with the notes "Check" becomes
                            // "C:\a.txt", two line breaks, then "Check".
                            if (oleDbDataReader.IsDBNull(3))
                                notes.Value = oleDbDataReader[6];
                            else
                                notes.Value = oleDbDataReader[3] + "\r\n\r\n" + oleDbDataReader[6];
                        }

                        // TaskItem's own FileLink column stays null, because the link has already
                        // gone into Notes.
                        state.Value = oleDbDataReader[8];
                        referenceId.Value = oleDbDataReader[7];
                        // The old [Index] becomes ReferenceTaskIndex, which the schema indexes
                        // together with ReferenceID.
                        referenceTaskIndex.Value = oleDbDataReader[5];


                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertTasks", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertTasks", e);
            }
        }

        /// <summary>
        /// Returns the preset name for the five known German labels and the input unchanged
        /// otherwise. An empty string stays empty.
        /// </summary>
        private static string ConvertTitleSource(String titleSource)
        {
            try
            {
                // The match is exact and case-sensitive, so "bibliothekskatalog" or a label with a
                // trailing space falls to the default and is stored unchanged.
                switch (titleSource)
                {
                    case "Verlagsprospekt":
                        return SourceOfBibliographicInformationPreset.PublisherBrochure.ToString();
                    case "Geprüft am Original":
                        return SourceOfBibliographicInformationPreset.OriginalSource.ToString();
                    case "Bibliothekskatalog":
                        return SourceOfBibliographicInformationPreset.LibraryCatalog.ToString();
                    case "Buchhandelskatalog":
                        return SourceOfBibliographicInformationPreset.BooksellerCatalog.ToString();
                    case "Fachinformationsanbieter":
                        return SourceOfBibliographicInformationPreset.InformationProvider.ToString();
                    default:
                        return titleSource;
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in ConvertTitleSource", e.Message);
                throw new ProjectDatabaseConversionException("Error in ConvertTitleSource", e);
            }
        }

        /// <summary>
        /// Re-parses the combined initials-and-date text already stored in the by-columns and
        /// writes the split values back. With the flag set, the LastModified columns are used
        /// instead of the Modified ones.
        /// </summary>
        internal static void CorrectDateTimeInitialFields(IDbCommand command, GarvetroEngine engine, bool useLastModifiedInsteadOfModified = false)
        {
            try
            {
                // Keys and values are kept as objects exactly as the reader returned them. IDs are
                // primary keys, so Add does not meet a repeated key.
                Dictionary<object, object> keyValuePairs = new Dictionary<object, object>();

                #region References

                // A null CreatedBy reads as an empty string below, so such rows get the default
                // initials and the current time.
                command.CommandText = "SELECT ID, CreatedBy FROM Reference";

                string _initials;
                DateTime _dateTime;

                // All rows are read into memory first, because the same command object is then
                // reused for the updates while the reader would otherwise still be open.
                using (IDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        keyValuePairs.Add(reader[0], reader[1]);

                // The update statement and its parameters are prepared only when rows exist. An
                // empty table skips to the next pass.
                if (keyValuePairs.Count > 0)
                {
                    command.CommandText = "UPDATE Reference SET CreatedBy = @CreatedBy, CreatedOn = @CreatedOn  WHERE ID = @ReferenceId";
                    command.Parameters.Clear();
                    IDbDataParameter initials = DatabaseTool.AddParameterWithValue(command, "@CreatedBy");
                    IDbDataParameter date = DatabaseTool.AddParameterWithValue(command, "@CreatedOn");
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(command, "@ReferenceId");

                    foreach (KeyValuePair<object, object> keyValuePair in keyValuePairs)
                    {
                        string initialField = keyValuePair.Value.ToString();

                        ParseDateTimeInitialField(initialField, out _initials, out _dateTime, engine);
                        initials.Value = _initials;
                        date.Value = _dateTime;
                        referenceId.Value = keyValuePair.Key;

                        command.ExecuteNonQuery();
                    }
                }

                keyValuePairs.Clear();

                // With the flag set, the same pass reads and writes the LastModified pair of
                // columns instead of the Modified pair.
                command.CommandText = useLastModifiedInsteadOfModified ? "SELECT ID, LastModifiedBy FROM Reference" : "SELECT ID, ModifiedBy FROM Reference";
                using (IDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        keyValuePairs.Add(reader[0], reader[1]);

                if (keyValuePairs.Count > 0)
                {
                    command.CommandText = useLastModifiedInsteadOfModified ? "UPDATE Reference SET LastModifiedBy = @ModifiedBy, LastModifiedOn = @ModifiedOn  WHERE ID = @ReferenceId" : "UPDATE Reference SET ModifiedBy = @ModifiedBy, ModifiedOn = @ModifiedOn  WHERE ID = @ReferenceId";

                    command.Parameters.Clear();
                    IDbDataParameter initials = DatabaseTool.AddParameterWithValue(command, "@ModifiedBy");
                    IDbDataParameter date = DatabaseTool.AddParameterWithValue(command, "@ModifiedOn");
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(command, "@ReferenceId");

                    foreach (KeyValuePair<object, object> keyValuePair in keyValuePairs)
                    {
                        string initialField = keyValuePair.Value.ToString();

                        ParseDateTimeInitialField(initialField, out _initials, out _dateTime, engine);
                        initials.Value = _initials;
                        date.Value = _dateTime;
                        referenceId.Value = keyValuePair.Key.ToString();

                        command.ExecuteNonQuery();
                    }
                } 

                #endregion

                #region Knowledge Items

                // Knowledge items get only the modified pass, because no created columns are
                // corrected for them here.
                command.CommandText = useLastModifiedInsteadOfModified ? "SELECT ID, LastModifiedBy FROM KnowledgeItem" : "SELECT ID, ModifiedBy FROM KnowledgeItem";
                keyValuePairs.Clear();

                using (IDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        keyValuePairs.Add(reader[0], reader[1]);

                if (keyValuePairs.Count > 0)
                {
                    command.CommandText = useLastModifiedInsteadOfModified ? "UPDATE KnowledgeItem SET LastModifiedBy = @ModifiedBy, LastModifiedOn = @ModifiedOn  WHERE ID = @KnowledgeItemId" : "UPDATE KnowledgeItem SET ModifiedBy = @ModifiedBy, ModifiedOn = @ModifiedOn  WHERE ID = @KnowledgeItemId";
                    command.Parameters.Clear();
                    IDbDataParameter initials = DatabaseTool.AddParameterWithValue(command, "@ModifiedBy");
                    IDbDataParameter date = DatabaseTool.AddParameterWithValue(command, "@ModifiedOn");
                    IDbDataParameter knowledgeItemId = DatabaseTool.AddParameterWithValue(command, "@KnowledgeItemId");

                    foreach (KeyValuePair<object, object> keyValuePair in keyValuePairs)
                    {
                        string initialField = keyValuePair.Value.ToString();

                        ParseDateTimeInitialField(initialField, out _initials, out _dateTime, engine);
                        initials.Value = _initials;
                        date.Value = _dateTime;
                        knowledgeItemId.Value = keyValuePair.Key;

                        command.ExecuteNonQuery();
                    }
                }

                #endregion
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in CorrectDateTimeInitialFields", e.Message);
                throw new ProjectDatabaseConversionException("Error in CorrectDateTimeInitialFields", e);
            }
        }

        /// <summary>
        /// ConvertToSQLite calls this only when the message-box font is not Tahoma. All candidate
        /// rows are read into a dictionary first, so the same command can run the updates without
        /// an open reader.
        /// </summary>
        internal static void CorrectKnowledgeItemRtfFields(IDbCommand command)
        {
            try
            {
                // Only items that have both Text and TextRTF are rewritten, and a row is written
                // back only when ChangeFont reports that it changed something.
                command.CommandText = $"SELECT ID, TextRTF FROM KnowledgeItem WHERE NOT TextRTF IS NULL AND NOT Text IS NULL";
                Dictionary<string, string> entryValues = new Dictionary<string, string>();

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // ToString turns the ID into the dictionary key, and the ID parameter
                        // later receives that string.
                        entryValues.Add(reader[0].ToString(), reader[1].ToString());
                    }
                }

                command.CommandText = $"UPDATE KnowledgeItem SET TextRTF = @TextRTF WHERE ID = @ID";
                command.Parameters.Clear();
                IDbDataParameter rtf = DatabaseTool.AddParameterWithValue(command, "@TextRTF");
                IDbDataParameter entryId = DatabaseTool.AddParameterWithValue(command, "@ID");

                foreach (KeyValuePair<string, string> entryValue in entryValues)
                {
                    bool foundForbiddenPhrases;
                    // ChangeFont returns the rewritten RTF and reports through its out flag
                    // whether it replaced anything. Only a true flag leads to a write.
                    string resolvedPhrase = entryValue.Value.ChangeFont(out foundForbiddenPhrases);

                    if (foundForbiddenPhrases)
                    {
                        rtf.Value = resolvedPhrase;
                        entryId.Value = entryValue.Key;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in CorrectKnowledgeItemRtfFields", e.Message);
                throw new ProjectDatabaseConversionException("Error in CorrectKnowledgeItemRtfFields", e);
            }
        }

        /// <summary>
        /// For references of type Lecture, moves the semicolon-separated names in Edition into
        /// collaborator links and turns publisher links into organization links. Person rows are
        /// created where no matching person is found, then the lectures' publisher links are
        /// removed, along with publishers that no reference uses any more. An in-memory Project,
        /// disposed by the using block even on an early return, is used only to match names against
        /// persons.
        /// </summary>
        internal static void CorrectLectureFields(IDbCommand command)
        {
            using (Project project = new Project())
            {
                try
                {
                    // Returns early when no lecture has either an Edition or a publisher link, so
                    // the in-memory project is created but never filled.
                    command.CommandText = $"SELECT COUNT(*) FROM Reference WHERE ReferenceType = 'Lecture' AND (NOT Edition IS NULL OR EXISTS (SELECT ReferenceID FROM ReferencePublisher WHERE ReferencePublisher.ReferenceID = Reference.ID))";
                    // This first count covers both sub-steps at once, so a project without
                    // relevant lectures costs a single query.
                    int rowCount = Convert.ToInt32(command.ExecuteScalar());

                    if (rowCount == 0) return;

                    #region Convert Edition to Author

                    command.CommandText = $"SELECT COUNT(*) FROM Reference WHERE ReferenceType = 'Lecture' AND NOT Edition IS NULL";
                    rowCount = Convert.ToInt32(command.ExecuteScalar());

                    if (rowCount != 0)
                    {
                        // The count is used as the list capacity, since every counted row is
                        // loaded below.
                        List<KeyValuePair<string, string>> referenceEditionPairs = new List<KeyValuePair<string, string>>(rowCount);
                        command.CommandText = $"SELECT ID, Edition FROM Reference WHERE ReferenceType = 'Lecture' AND NOT Edition IS NULL";

                        #region Fill Reference List

                        // GetString requires both ID and Edition to be text. Null editions are
                        // already excluded by the query.
                        using (IDataReader dataReader = command.ExecuteReader())
                            while (dataReader.Read())
                                referenceEditionPairs.Add(new KeyValuePair<string, string>(dataReader.GetString(0), dataReader.GetString(1)));

                        // Edition is cleared for every lecture, not just the rows loaded above.
                        // The loaded pairs are the only remaining copy of those values.
                        command.CommandText = $"UPDATE Reference SET Edition = NULL WHERE ReferenceType = 'Lecture'";
                        // The edition values are cleared before the persons are created, so from
                        // here on the loaded pairs are the only source of the names.
                        command.ExecuteNonQuery();

                        #endregion

                        #region Fill Person List

                        command.CommandText = $"SELECT COUNT(*) FROM Person";
                        rowCount = Convert.ToInt32(command.ExecuteScalar());
                        // Existing persons are loaded into an in-memory project so that Add below
                        // can return an already registered person with the same name instead of
                        // creating a duplicate.
                        List<Person> persons = new List<Person>(rowCount);

                        if (rowCount != 0)
                        {
                            // Title is not loaded, so it plays no part when Add compares a new
                            // person with the loaded ones.
                            command.CommandText = "SELECT ID, FirstName, LastName, MiddleName, Notes, Prefix, Protected, Suffix FROM Person";

                            using (IDataReader dataReader = command.ExecuteReader())
                                while (dataReader.Read())
                                {
                                    // Persons are built with loadData false and filled through
                                    // their value data directly, so no database read happens per
                                    // person.
                                    Person person = new Person(project, new Guid(dataReader.GetString(0)), loadData: false);
                                    person._valueData.FirstName = dataReader[1].ToString();
                                    person._valueData.LastName = dataReader[2].ToString();
                                    person._valueData.MiddleName = dataReader[3].ToString();
                                    person._valueData.Notes = dataReader[4].ToString();
                                    person._valueData.Prefix = dataReader[5].ToString();
                                    // A null Protected column reads as false.
                                    person._valueData.Protected = !dataReader.IsDBNull(6) && dataReader.GetBoolean(6);
                                    person._valueData.Suffix = dataReader[7].ToString();

                                    persons.Add(person);
                                }

                            // The collection is filled in one call and only when persons exist. An
                            // empty Person table leaves it empty, and every name then creates a
                            // new person.
                            project.Persons.InitializeBulk(persons);
                        }

                        #endregion

                        #region Convert References

                        foreach (KeyValuePair<string, string> keyValuePair in referenceEditionPairs)
                        {
                            // Existing collaborators of the lecture are removed first. The
                            // semicolon-separated names from Edition then become its
                            // collaborators, in their written order.
                            command.CommandText = "DELETE FROM ReferenceCollaborator WHERE ReferenceID = @ReferenceID";
                            command.Parameters.Clear();
                            DatabaseTool.AddParameterWithValue(command, "@ReferenceID", keyValuePair.Key);
                            command.ExecuteNonQuery();

                            // Empty pieces between consecutive semicolons are dropped, and spaces
                            // around a piece stay in the text passed to Person. "Miller;;Jones"
                            // gives two collaborators at indexes 0 and 1.
                            string[] splittedEdition = keyValuePair.Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                            for (int i = 0; i < splittedEdition.Length; i++)
                            {
                                Person lectureAuthor = new Person(project, splittedEdition[i]);

                                Person registeredLectureAuthor = ((GarvetroEntityCollection<Person>)project.Persons).Add(lectureAuthor);

                                // The returned instance is the same object only when no matching
                                // person existed, and only then is a new Person row inserted.
                                // Otherwise the existing person's ID is linked.
                                if ((object)lectureAuthor == (object)registeredLectureAuthor)
                                {
                                    // A newly created person is stored with ID and LastName only.
                                    // All other Person columns stay null.
                                    command.CommandText = "INSERT INTO Person ( ID, LastName ) VALUES ( @ID, @LastName )";
                                    command.Parameters.Clear();
                                    DatabaseTool.AddParameterWithValue(command, "@ID", registeredLectureAuthor.Id.ToString());
                                    DatabaseTool.AddParameterWithValue(command, "@LastName", registeredLectureAuthor.LastName);
                                    command.ExecuteNonQuery();
                                }


                                command.CommandText = "INSERT INTO ReferenceCollaborator ( ReferenceID, PersonID, [Index] ) VALUES ( @ReferenceID, @PersonID, @Index )";
                                command.Parameters.Clear();
                                DatabaseTool.AddParameterWithValue(command, "@ReferenceID", keyValuePair.Key);
                                DatabaseTool.AddParameterWithValue(command, "@PersonID", registeredLectureAuthor.Id.ToString());
                                // The index follows the position in Edition, starting at 0 for
                                // every lecture, because the lecture's old collaborator links were
                                // deleted above.
                                DatabaseTool.AddParameterWithValue(command, "@Index", i);
                                command.ExecuteNonQuery();
                            }
                        }

                        #endregion
                    }

                    #endregion

                    #region Convert Publisher

                    // This count uses the join, so it counts links rather than lectures; it is the
                    // capacity of the pair list.
                    command.CommandText = $"SELECT COUNT(*) FROM Reference INNER JOIN ReferencePublisher ON Reference.ID = ReferencePublisher.ReferenceID WHERE ReferenceType = 'Lecture'";
                    rowCount = Convert.ToInt32(command.ExecuteScalar());

                    // This return also skips the publisher cleanup, which has nothing to do when
                    // no lecture has a publisher.
                    if (rowCount == 0) return;

                    List<KeyValuePair<string, string>> referencePublisherPairs = new List<KeyValuePair<string, string>>(rowCount);
                    // Ordered by publisher index, so the running counter below gives each
                    // lecture's organizations the publishers' original order.
                    command.CommandText = "SELECT ReferencePublisher.ReferenceID, ReferencePublisher.PublisherID FROM Reference INNER JOIN ReferencePublisher ON Reference.ID = ReferencePublisher.ReferenceID WHERE ReferenceType = 'Lecture' ORDER BY ReferencePublisher.[Index]";

                    #region Fill Reference List

                    using (IDataReader dataReader = command.ExecuteReader())
                        while (dataReader.Read())
                            referencePublisherPairs.Add(new KeyValuePair<string, string>(dataReader.GetString(0), dataReader.GetString(1)));

                    #endregion

                    List<Publisher> publishers = new List<Publisher>(rowCount);

                    #region Fill Publisher List

                    // Each publisher is loaded by ID, one query per pair, with the ID parameter
                    // rebound before each run.
                    command.CommandText = "SELECT [ID], [Name], [Notes] FROM [Publisher] WHERE [ID] = @ID";
                    command.Parameters.Clear();
                    IDbDataParameter id = DatabaseTool.AddParameterWithValue(command, "@ID");

                    foreach (KeyValuePair<string, string> keyValuePair in referencePublisherPairs)
                    {
                        id.Value = keyValuePair.Value;

                        using (IDataReader dataReader = command.ExecuteReader())
                            while (dataReader.Read())
                            {
                                // GetGuid reads the text ID as a Guid, which FindId looks up again
                                // in the conversion loop.
                                Publisher publisher = new Publisher(project, dataReader.GetGuid(0), loadData: false);
                                publisher._valueData.Name = dataReader.GetString(1);
                                publisher._valueData.Notes = dataReader[2].ToString();

                                publishers.Add(publisher);
                            }
                    }

                    #endregion

                    #region Convert References

                    // A default pair has a null Key, which marks that no pair has been seen yet.
                    KeyValuePair<string, string> old = new KeyValuePair<string, string>();
                    int k = 0;

                    foreach (KeyValuePair<string, string> keyValuePair in referencePublisherPairs)
                    {
                        // k counts up while consecutive pairs share a reference and restarts at 0
                        // for a new one. This relies on the pairs for one reference being
                        // adjacent.
                        if (old.Key != null && old.Key == keyValuePair.Key)
                        {
                            k++;
                        }
                        else
                        {
                            k = 0;
                            old = keyValuePair;
                        }

                        // Each publisher becomes an organization person with the same name and
                        // notes, reusing a matching existing person where one is found.
                        Publisher publisher = publishers.FindId(new Guid(keyValuePair.Value));
                        // The person takes the publisher's name as its name text and the
                        // publisher's notes.
                        Person author = new Person(project, publisher.Name);
                        author.Notes = publisher.Notes;
                        Person tempAuthor = ((GarvetroEntityCollection<Person>)project.Persons).Add(author);

                        if ((object)author == (object)tempAuthor)
                        {
                            command.CommandText = "INSERT INTO Person ( ID, LastName, Notes ) VALUES ( @ID, @LastName, @Notes )";
                            command.Parameters.Clear();
                            DatabaseTool.AddParameterWithValue(command, "@ID", tempAuthor.Id.ToString());
                            DatabaseTool.AddParameterWithValue(command, "@LastName", tempAuthor.LastName);
                            // Empty notes are stored as null rather than as an empty string.
                            DatabaseTool.AddParameterWithValue(command, "@Notes", string.IsNullOrEmpty(tempAuthor.Notes) ? DBNull.Value : (object)tempAuthor.Notes);
                            command.ExecuteNonQuery();
                        }

                        command.CommandText = "INSERT INTO ReferenceOrganization ( ReferenceID, PersonID, [Index] ) VALUES ( @ReferenceID, @PersonID, @Index )";
                        command.Parameters.Clear();

                        DatabaseTool.AddParameterWithValue(command, "@ReferenceID", keyValuePair.Key);
                        DatabaseTool.AddParameterWithValue(command, "@PersonID", tempAuthor.Id.ToString());
                        // k is the organization's position within its lecture, computed by the
                        // counting above.
                        DatabaseTool.AddParameterWithValue(command, "@Index", k);

                        try
                        {
                            command.ExecuteNonQuery();
                        }
                        catch (SQLiteException e)
                        {
                            // A constraint violation, such as the same person already linked at
                            // the same index, is logged and the loop continues with the next pair.
                            if (e.ErrorCode == (int)SQLiteErrorCode.Constraint)
                                Log.Warning(e, string.Empty, e.Message, null);
                        }
                    }

                    // All publisher links of the converted lectures are removed after their
                    // organizations have been written.
                    command.CommandText = "DELETE FROM ReferencePublisher WHERE ReferenceID = @ReferenceID";
                    command.Parameters.Clear();
                    IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(command, "@ReferenceID");

                    // The pair list holds one entry per link, so a lecture with several publishers
                    // runs the same delete several times. The runs after the first find nothing.
                    foreach (KeyValuePair<string, string> keyValuePair in referencePublisherPairs)
                    {
                        referenceId.Value = keyValuePair.Key;
                        command.ExecuteNonQuery();
                    }

                    #endregion

                    #region Delete publishers wich are no longer linked

                    // Counting per publisher rather than per lecture lets publishers that
                    // non-lecture references still use survive.
                    command.CommandText = "SELECT COUNT(*) FROM ReferencePublisher WHERE PublisherID = @PublisherID";
                    command.Parameters.Clear();
                    IDbDataParameter publisherId = DatabaseTool.AddParameterWithValue(command, "@PublisherID");

                    // A publisher is deleted only when no reference links to it any more.
                    // Publishers still used by non-lecture references are kept.
                    foreach (KeyValuePair<string, string> keyValuePair in referencePublisherPairs)
                    {
                        publisherId.Value = keyValuePair.Value;
                        rowCount = Convert.ToInt32(command.ExecuteScalar());

                        if (rowCount == 0)
                        {
                            // The delete reuses the @PublisherID parameter already bound for the
                            // count. The Publisher delete trigger also removes EntityLink rows
                            // that point at the publisher.
                            command.CommandText = "DELETE FROM Publisher WHERE ID = @PublisherID";
                            command.ExecuteNonQuery();
                            // The command text is switched back after a delete, because the same
                            // command runs the count for the next pair.
                            command.CommandText = "SELECT COUNT(*) FROM ReferencePublisher WHERE PublisherID = @PublisherID";
                        }
                    }

                    #endregion

                    #endregion
                }
                catch (Exception e)
                {
                    Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in CorrectLectureFields", e.Message);
                    throw new ProjectDatabaseConversionException("Error in CorrectLectureFields", e);
                }
            }
        }

        /// <summary>
        /// Replaces empty RTF documents with null and applies ChangeFont to the rest of one
        /// reference column. databaseFieldName is placed directly into the SQL text.
        /// ConvertToSQLite passes only the fixed names AbstractRTF, EvaluationRTF and
        /// TableOfContentsRTF.
        /// </summary>
        internal static void CorrectReferenceRtfFields(IDbCommand command, string databaseFieldName)
        {
            try
            {
                command.CommandText = $"SELECT ID, {databaseFieldName} FROM Reference WHERE NOT {databaseFieldName} IS NULL";
                Dictionary<string, string> entryValues = new Dictionary<string, string>();

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Values are trimmed so the comparison with the empty templates below is
                        // not defeated by leading or trailing whitespace.
                        entryValues.Add(reader[0].ToString(), reader[1].ToString().Trim());
                    }
                }

                // An empty result ends the method before the update statement is prepared.
                if (!entryValues.Any())
                    return;

                command.CommandText = $"UPDATE Reference SET {databaseFieldName} = @RTF WHERE ID = @ID";
                command.Parameters.Clear();
                IDbDataParameter rtf = DatabaseTool.AddParameterWithValue(command, "@RTF");
                IDbDataParameter entryId = DatabaseTool.AddParameterWithValue(command, "@ID");

                foreach (KeyValuePair<string, string> entryValue in entryValues)
                {
                    // If we come along an empty rtf, then we just set the value to null
                    if (entryValue.Value.Length < 126 && (entryValue.Value.Equals(_emtpyRtfArialUnicodeGarvetro2, StringComparison.OrdinalIgnoreCase) || entryValue.Value.Equals(_emtpyRtfArialGarvetro2, StringComparison.OrdinalIgnoreCase)))
                    {
                        // A value equal to an empty template is written as null, so the column
                        // holds no document at all.
                        rtf.Value = DBNull.Value;
                        entryId.Value = entryValue.Key;
                        command.ExecuteNonQuery();
                        // A value written as null skips the font change below.
                        continue;
                    }

                    bool foundForbiddenPhrases;
                    string resolvedPhrase = entryValue.Value.ChangeFont(out foundForbiddenPhrases);
                    
                    // Rows where ChangeFont found nothing keep their stored value, including any
                    // whitespace that the Trim above removed only from the copy in memory.
                    if (foundForbiddenPhrases)
                    {
                        rtf.Value = resolvedPhrase;
                        entryId.Value = entryValue.Key;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in CorrectReferenceRtfFields", e.Message);
                throw new ProjectDatabaseConversionException("Error in CorrectReferenceRtfFields", e);
            }
        }

        /// <summary>
        /// For references of type StatuteOrRegulation, writes the old TitleSupplement text into
        /// Date2 and the old Date2 text into TitleSupplement. Both columns are read before any
        /// update.
        /// </summary>
        internal static void CorrectStatuteOrRegulationFields(IDbCommand command)
        {
            try
            {
                #region Load TitleSupplement and Date2

                // The values are loaded into two tables before anything is written, so each update
                // uses the original content of both columns.
                command.CommandText = $"SELECT ID, TitleSupplement FROM Reference WHERE ReferenceType = 'StatuteOrRegulation' AND NOT TitleSupplement IS NULL";

                // Despite its name, this table holds the TitleSupplement texts keyed by reference
                // ID. Its values become the new Date2.
                Hashtable date2Table = new Hashtable();
                // This table holds the Date2 texts keyed by reference ID. Its values become the
                // new TitleSupplement.
                Hashtable editionTable = new Hashtable();

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        date2Table.Add(reader[0].ToString(), reader[1].ToString());
                    }
                }

                command.CommandText = $"SELECT ID, Date2 FROM Reference WHERE ReferenceType = 'StatuteOrRegulation' AND NOT Date2 IS NULL";

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        editionTable.Add(reader[0].ToString(), reader[1].ToString());
                    }
                }

                #endregion

                // Nothing is written when no statute has a TitleSupplement. In that case Date2
                // values are left unchanged as well.
                if (date2Table.Count == 0) return;

                #region Updating Date2

                command.CommandText = $"UPDATE Reference SET Date2 = @Date2 WHERE ID = @ReferenceId";
                IDictionaryEnumerator enumerator = date2Table.GetEnumerator();
                command.Parameters.Clear();
                IDbDataParameter date2 = DatabaseTool.AddParameterWithValue(command, "@Date2");
                IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(command, "@ReferenceID");

                while (enumerator.MoveNext())
                {
                    date2.Value = enumerator.Value;
                    referenceId.Value = enumerator.Key;

                    command.ExecuteNonQuery();
                }

                #endregion

                // Returning here after the Date2 update leaves TitleSupplement unchanged when no
                // statute had a Date2.
                if (editionTable.Count == 0) return;

                #region Updating TitleSupplement

                command.CommandText = $"UPDATE Reference SET TitleSupplement = @TitleSupplement WHERE ID = @ReferenceId";
                enumerator = editionTable.GetEnumerator();
                command.Parameters.Clear();
                IDbDataParameter titleSupplement = DatabaseTool.AddParameterWithValue(command, "@TitleSupplement");
                referenceId = DatabaseTool.AddParameterWithValue(command, "@ReferenceID");

                while (enumerator.MoveNext())
                {
                    titleSupplement.Value = enumerator.Value;
                    referenceId.Value = enumerator.Key;

                    command.ExecuteNonQuery();
                }

                #endregion
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in CorrectStatuteOrRegulationFields", e.Message);
                throw new ProjectDatabaseConversionException("Error in CorrectStatuteOrRegulationFields", e);
            }
        }

        /// <summary>
        /// For references of type ComputerProgram, writes the old Edition text into SpecificField4
        /// and the old SpecificField4 text into Edition. Both columns are read before any update.
        /// </summary>
        internal static void CorrectComputerProgramFields(IDbCommand command)
        {
            try
            {
                #region Load SpecificField4 and Edition

                command.CommandText = $"SELECT ID, Edition FROM Reference WHERE ReferenceType = 'ComputerProgram' AND NOT Edition IS NULL";

                // entryValues1 holds the Edition texts and entryValues2 the SpecificField4 texts,
                // both keyed by reference ID.
                Dictionary<string, string> entryValues1 = new Dictionary<string, string>();
                Dictionary<string, string> entryValues2 = new Dictionary<string, string>();

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        entryValues1.Add(reader[0].ToString(), reader[1].ToString());
                    }
                }

                command.CommandText = $"SELECT ID, SpecificField4 FROM Reference WHERE ReferenceType = 'ComputerProgram' AND NOT SpecificField4 IS NULL";

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        entryValues2.Add(reader[0].ToString(), reader[1].ToString());
                    }
                }

                #endregion

                // Without any Edition values this returns early, and SpecificField4 values are
                // left unchanged as well.
                if (!entryValues1.Any()) return;

                #region Swap entries

                // Both columns are read before either update, so the two loops exchange values
                // instead of copying one into the other.
                command.CommandText = $"UPDATE Reference SET SpecificField4 = @SpecificField4 WHERE ID = @ReferenceId";
                command.Parameters.Clear();

                IDbDataParameter specificField4 = DatabaseTool.AddParameterWithValue(command, "@SpecificField4");
                IDbDataParameter referenceId = DatabaseTool.AddParameterWithValue(command, "@ReferenceID");

                // Example: a program with Edition "2.1" and SpecificField4 "Windows" ends with
                // SpecificField4 "2.1" and Edition "Windows".
                foreach (KeyValuePair<string, string> entry in entryValues1)
                {
                    specificField4.Value = entry.Value;
                    referenceId.Value = entry.Key;
                    command.ExecuteNonQuery();
                }

                command.CommandText = $"UPDATE Reference SET Edition = @Edition WHERE ID = @ReferenceId";
                command.Parameters.Clear();

                IDbDataParameter edition = DatabaseTool.AddParameterWithValue(command, "@Edition");
                referenceId = DatabaseTool.AddParameterWithValue(command, "@ReferenceID");

                foreach (KeyValuePair<string, string> entry in entryValues2)
                {
                    edition.Value = entry.Value;
                    referenceId.Value = entry.Key;
                    command.ExecuteNonQuery();
                }

                #endregion
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in CorrectComputerProgramFields", e.Message);
                throw new ProjectDatabaseConversionException("Error in CorrectComputerProgramFields", e);
            }
        }

        /// <summary>
        ///     Creates the SQLite project file with its tables, indices and triggers.
        /// </summary>
        /// <param name="filePath">The absolute path to the Garvetro SQLite project file.</param>
        private static void CreateGarvetro4Db(string filePath)
        {
            // CreateFile produces a new empty file. The schema is then built inside one
            // transaction, so a failure leaves no partially created tables.
            SQLiteConnection.CreateFile(filePath);

            // This connection and its transaction exist only to build the schema. They are closed
            // before ConvertToSQLite opens its own connection.
            using (SasSQLiteConnection sqLiteConnection = SasSQLiteConnection.CreateAndOpen(filePath))
            {
                using (SQLiteTransaction sqliteTransaction = sqLiteConnection.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand sqliteCommand = sqLiteConnection.CreateCommand())
                        {
                            #region Tables

                            #region Category

                            // Every entity table starts with the same audit columns, from
                            // CreatedBy to ModifiedOn, and ends with ReservedData and
                            // RecordVersion. The conversion never writes ReservedData, and
                            // RecordVersion keeps its default of 0.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE Category (
                                 ID TEXT CONSTRAINT PK_Category PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 [Name] TEXT,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region CategoryCategory

                            // A subcategory has exactly one parent. Inserting the same
                            // SubcategoryID again replaces the earlier row instead of failing.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE CategoryCategory (
                                 ParentCategoryID TEXT,
                                 SubcategoryID    TEXT PRIMARY KEY ON CONFLICT REPLACE,
                                 [Index]          INT DEFAULT 0)";

                            // The table is created without rows. ConvertCategories writes one row
                            // per category into it.
                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region GarvetroInternal

                            // The key spans all three info columns with REPLACE on conflict, so
                            // inserting the same triple again overwrites the row instead of
                            // failing.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE GarvetroInternal (
                                 Info1         INT  DEFAULT 0,
                                 Info2         TEXT DEFAULT '',
                                 Info3         TEXT DEFAULT '',
                                 RecordVersion INT,
                                 PRIMARY KEY (
                                    Info1,
                                    Info2,
                                    Info3
                                 ) ON CONFLICT REPLACE
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region DBVersion

                            // DummyPK as the only key column means every insert addresses the same
                            // logical row.
                            sqliteCommand.CommandText =
                                @"CREATE TABLE DBVersion (DummyPK INT, Version TEXT, ServiceRelease INT, PRIMARY KEY (DummyPK) ON CONFLICT REPLACE)";
                            sqliteCommand.ExecuteNonQuery();

                            // DBVersion holds a single row with DummyPK 0. ON CONFLICT REPLACE
                            // keeps it at one row if it is inserted again.
                            sqliteCommand.CommandText =
                                @"INSERT INTO DBVersion (DummyPK, Version, ServiceRelease) VALUES (0, @Version, @ServiceRelease)";
                            // These are the same Version and ServiceRelease values that
                            // ConvertToSQLite writes again before its commit.
                            DatabaseTool.AddParameterWithValue(sqliteCommand, "@Version", new Version(3, 9, 9));
                            DatabaseTool.AddParameterWithValue(sqliteCommand, "@ServiceRelease", 1);
                            sqliteCommand.ExecuteNonQuery();
                            // The parameters are cleared so the next statement that binds
                            // parameters does not carry @Version and @ServiceRelease along.
                            sqliteCommand.Parameters.Clear();

                            #endregion

                            #region EntityLink

                            // ConvertReviews fills this table with one row per old review.
                            // ActiveEntityName and PassiveEntityName name the kind of row that
                            // each ID belongs to.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE EntityLink (
                                 ID                TEXT CONSTRAINT PK_EntityLink PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 ActiveEntityName  TEXT,
                                 ActiveEntityID    TEXT,
                                 ActiveEntityPages TEXT,
                                 Notes             TEXT,
                                 PassiveEntityName TEXT,
                                 PassiveEntityID   TEXT,
                                 PassiveEntityPages TEXT,
                                 RelationType      INT,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region Keyword

                            // Keywords are filled by ConvertKeywords and later merged by name in
                            // PerformKeyCheck.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE Keyword (
                                 ID TEXT CONSTRAINT PK_Keyword PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 [Name] TEXT,
                                 Notes TEXT,
                                 [Protected] BOOL,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region KnowledgeItem

                            // ConvertKnowledgeItems fills all of these columns except
                            // QuotationType, CreatedBy and CreatedOn and the other audit columns
                            // besides ModifiedBy and ModifiedOn.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE KnowledgeItem (
                                 ID TEXT CONSTRAINT PK_KnowledgeItem PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 Address TEXT,
                                 AddressInfo INT,
                                 CoreStatement TEXT,
                                 CoreStatementUpdateType INT,
                                 EndPage TEXT,
                                 ImageDescription TEXT,
                                 KnowledgeItemType INT,
                                 NumberingType INT,
                                 NumeralSystem INT,
                                 QuotationIndex INT,
                                 QuotationType INT,
                                 ReferenceID TEXT,
                                 StartPage TEXT,
                                 [Text] TEXT,
                                 TextRTF TEXT,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region KnowledgeItemCategory

                            // The key is the pair of item and category, so an item can appear only
                            // once in each category.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE KnowledgeItemCategory (
                                 KnowledgeItemID    TEXT,
                                 CategoryID         TEXT,
                                 KnowledgeItemIndex INT,
                                 PRIMARY KEY (
                                    KnowledgeItemID,
                                    CategoryID
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region KnowledgeItemKeyword

                            // The key is the pair of item and keyword. Each side keeps its own
                            // index column for its ordering.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE KnowledgeItemKeyword (
                                 KnowledgeItemID    TEXT,
                                 KeywordID          TEXT,
                                 KnowledgeItemIndex INT,
                                 KeywordIndex       INT,
                                 PRIMARY KEY (
                                    KnowledgeItemID,
                                    KeywordID
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region Library

                            // Libraries come from ConvertLibraries, with the old index stored as
                            // Priority.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE Library (
                                 ID TEXT PK_Libary PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 Abbreviation TEXT,
                                 [Name] TEXT,
                                 Notes TEXT,
                                 Priority INT,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region Location

                            // One table holds all location kinds: library locations, private
                            // collection items and electronic addresses from four reference
                            // fields. LocationType and AddressInfo tell them apart.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE Location (
                                 ID TEXT CONSTRAINT PK_Location PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 Address TEXT,
                                 AddressInfo INT,
                                 CallNumber TEXT,
                                 LibraryID TEXT,
                                 LocationType INT,
                                 MirrorsReferencePropertyId TEXT,
                                 Notes TEXT,
                                 PreviewBehaviour INT,
                                 ReferenceID TEXT,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region Person

                            // ConvertPersons fills every column except Abbreviation and Sex.
                            // CorrectLectureFields adds persons with only ID, LastName and
                            // sometimes Notes.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE Person (
                                 ID TEXT CONSTRAINT PK_Person PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 Abbreviation   TEXT,
                                 FirstName      TEXT,
                                 LastName       TEXT,
                                 MiddleName     TEXT,
                                 Notes          TEXT,
                                 Prefix         TEXT,
                                 [Protected]    BOOL,
                                 Sex INT,
                                 Suffix         TEXT,
                                 Title          TEXT,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region Periodical

                            // ConvertPeriodicals copies the old journals into this table.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE Periodical (
                                 ID TEXT CONSTRAINT PK_Periodical PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 ISSN                  TEXT,
                                 [Name]                TEXT,
                                 Notes                 TEXT,
                                 [Protected]           BOOL,
                                 StandardAbbreviation TEXT,
                                 UserAbbreviation1     TEXT,
                                 UserAbbreviation2     TEXT,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region ProjectSettings

                            // The table holds one row, inserted right below with only CanWrite
                            // set.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE ProjectSettings (
                                Settings TEXT, 
                                LastChangeTime DATETIME, 
                                LastReferenceID TEXT, 
                                CanWrite BOOL, 
                                ProjectRecordVersion LONG DEFAULT '0',
                                RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            // This single ProjectSettings row is the one that the unconditional
                            // UPDATE in ConvertProjectSettings fills later.
                            sqliteCommand.CommandText = @"INSERT INTO ProjectSettings (CanWrite) VALUES (@CanWrite)";
                            // CanWrite is the only value given at creation. ConvertProjectSettings
                            // fills Settings, LastChangeTime and LastReferenceID later.
                            DatabaseTool.AddParameterWithValue(sqliteCommand, "@CanWrite", true);
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.Parameters.Clear();

                            #endregion

                            #region Publisher

                            // Publishers come from ConvertPublishers. CorrectLectureFields may
                            // delete those that are left without links.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE Publisher (
                                 ID TEXT CONSTRAINT PK_Publisher PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 [Name]      TEXT,
                                 Notes       TEXT,
                                 [Protected] BOOL,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region Reference

                            // ConvertReferences fills most of these columns. The correction steps
                            // later rewrite Edition, Date2, TitleSupplement and SpecificField4 for
                            // some reference types.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE Reference (
                                 ID TEXT CONSTRAINT PK_Reference PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 Abstract                           TEXT,
                                 AbstractRTF                        TEXT,
                                 AccessDate                         TEXT,
                                 Additions                          TEXT,
                                 BibTeXKey                          TEXT,
                                 CitationKey                        TEXT,
                                 CitationKeyUpdateType              INT,
                                 CoverPath                          TEXT,
                                 CustomField1                       TEXT,
                                 CustomField2                       TEXT,
                                 CustomField3                       TEXT,
                                 CustomField4                       TEXT,
                                 CustomField5                       TEXT,
                                 CustomField6                       TEXT,
                                 CustomField7                       TEXT,
                                 CustomField8                       TEXT,
                                 CustomField9                       TEXT,
                                 [Date]                             TEXT,
                                 Date2                              TEXT,
                                 DefaultLocationID                  TEXT,
                                 DOI                                TEXT,
                                 Edition                            TEXT,
                                 EndPage                            TEXT,
                                 Evaluation                         TEXT,
                                 EvaluationRTF                      TEXT,
                                 HasLabel1                          BOOL,
                                 HasLabel2                          BOOL,
                                 ISBN                               TEXT,
                                 [Language]                         TEXT,
                                 Notes                              TEXT,
                                 [Number]                           TEXT,
                                 NumberOfVolumes                    TEXT,
                                 OnlineAddress                      TEXT,
                                 OriginalCheckedBy                  TEXT,
                                 OriginalPublication                TEXT,
                                 PageCount                          TEXT,
                                 PageCountNumeralSystem             INT,
                                 PageRangeNumberingType             INT,
                                 PageRangeNumeralSystem             INT,
                                 ParallelTitle                      TEXT,
                                 PeriodicalID                       TEXT,
                                 PlaceOfPublication                 TEXT,
                                 Price                              TEXT,
                                 PubMedID                           TEXT,
                                 Rating                             INT,
                                 ReferenceType                      TEXT,
                                 SequenceNumber                     INT,
                                 SeriesTitleID                      TEXT,
                                 ShortTitle                         TEXT,
                                 ShortTitleUpdateType               INT,
                                 SourceOfBibliographicInformation   TEXT,
                                 SpecificField1                     TEXT,
                                 SpecificField2                     TEXT,
                                 SpecificField3                     TEXT,
                                 SpecificField4                     TEXT,
                                 SpecificField5                     TEXT,
                                 SpecificField6                     TEXT,
                                 SpecificField7                     TEXT,
                                 StartPage                          TEXT,
                                 StorageMedium                      TEXT,
                                 Subtitle                           TEXT,
                                 SubtitleTagged						TEXT,
                                 TableOfContents                    TEXT,
                                 TableOfContentsRTF                 TEXT,
                                 TextLinks                          TEXT,
                                 Title                              TEXT,
								 TitleTagged						TEXT,
                                 TitleInOtherLanguages              TEXT,
                                 TitleSupplement                    TEXT,
                                 TitleSupplementTagged				TEXT,
                                 TranslatedTitle                    TEXT,
                                 UniformTitle                       TEXT,
                                 [Volume]                           TEXT,
                                 [Year]                             TEXT,
                                 ReservedData                       TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region ReferenceAuthor

                            // The role tables share this layout. The three-column key lets one
                            // person appear more than once per reference only at different
                            // indexes.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE ReferenceAuthor (
                                 ReferenceID TEXT,
                                 PersonID    TEXT,
                                 [Index]     INT,
                                 PRIMARY KEY (
                                    ReferenceID,
                                    PersonID,
                                    [Index]
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();
                            #endregion

                            #region ReferenceCategory

                            // The pair of reference and category is the key, without an order
                            // column.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE ReferenceCategory (
                                 ReferenceID TEXT,
                                 CategoryID  TEXT,
                                 PRIMARY KEY (
                                    ReferenceID,
                                    CategoryID
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region ReferenceCollaborator

                            sqliteCommand.CommandText =
                            @"CREATE TABLE ReferenceCollaborator (
                                 ReferenceID TEXT,
                                 PersonID    TEXT,
                                 [Index]     INT,
                                 PRIMARY KEY (
                                    ReferenceID,
                                    PersonID,
                                    [Index]
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region ReferenceEditor

                            sqliteCommand.CommandText =
                            @"CREATE TABLE ReferenceEditor (
                                 ReferenceID TEXT,
                                 PersonID    TEXT,
                                 [Index]     INT,
                                 PRIMARY KEY (
                                    ReferenceID,
                                    PersonID,
                                    [Index]
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region ReferenceOrganization

                            // ConvertReferencePersons fills this table for the organization role,
                            // and CorrectLectureFields adds the organizations made from lecture
                            // publishers.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE ReferenceOrganization (
                                 ReferenceID TEXT,
                                 PersonID    TEXT,
                                 [Index]     INT,
                                 PRIMARY KEY (
                                    ReferenceID,
                                    PersonID,
                                    [Index]
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region ReferenceKeyword

                            // The key leaves out [Index], so a second link between the same
                            // reference and keyword is a conflict regardless of its position.
                            // PerformKeyCheck's UPDATE OR IGNORE relies on that.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE ReferenceKeyword (
                                 ReferenceID TEXT,
                                 KeywordID   TEXT,
                                 [Index]     INT,
                                 PRIMARY KEY (
                                    ReferenceID,
                                    KeywordID
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region ReferenceOthersInvolved

                            sqliteCommand.CommandText =
                            @"CREATE TABLE ReferenceOthersInvolved (
                                 ReferenceID TEXT,
                                 PersonID    TEXT,
                                 [Index]     INT,
                                 PRIMARY KEY (
                                    ReferenceID,
                                    PersonID,
                                    [Index]
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region ReferencePublisher

                            // One link per reference and publisher pair. A second link between the
                            // same pair fails on the primary key.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE ReferencePublisher (
                                 ReferenceID TEXT,
                                 PublisherID TEXT,
                                 [Index]     INT,
                                 PRIMARY KEY (
                                    ReferenceID,
                                    PublisherID
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region ReferenceReference

                            // Filled by the second pass of ConvertReferences. The pair of parent
                            // and child is the key.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE ReferenceReference (
                                 ParentReferenceID TEXT,
                                 ChildReferenceID  TEXT,
                                 PRIMARY KEY (
                                    ParentReferenceID,
                                    ChildReferenceID
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region SeriesTitle

                            sqliteCommand.CommandText =
                            @"CREATE TABLE SeriesTitle (
                                 ID TEXT CONSTRAINT PK_SeriesTitle PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 [Name]                TEXT,
                                 Notes                 TEXT,
                                 [Protected]           BOOL,
                                 StandardAbbreviation  TEXT,
                                 UserAbbreviation1     TEXT,
                                 UserAbbreviation2     TEXT,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region SeriesTitleEditor

                            // Filled by ConvertSeriesTitleEditors and repointed by PerformKeyCheck
                            // when persons or series titles are merged.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE SeriesTitleEditor (
                                 SeriesTitleID TEXT,
                                 PersonID      TEXT,
                                 [Index]       INT,
                                 PRIMARY KEY (
                                    SeriesTitleID,
                                    PersonID,
                                    [Index]
                                 )
                              )";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region TaskItem

                            // ConvertTasks leaves FileLink null and merges the old link into Notes
                            // instead.
                            sqliteCommand.CommandText =
                            @"CREATE TABLE TaskItem (
                                 ID TEXT CONSTRAINT PK_TaskItem PRIMARY KEY,
                                 CreatedBy TEXT,
                                 CreatedByGarvetroId TEXT,
                                 CreatedBySid TEXT,
                                 CreatedOn DATETIME,
                                 ModifiedBy TEXT,
                                 ModifiedByGarvetroId TEXT,
                                 ModifiedBySid TEXT,
                                 ModifiedOn DATETIME,
                                 DueDate DATETIME,
                                 FileLink TEXT,
                                 Importance INT,
                                 Name   TEXT,
                                 Notes  TEXT,
                                 ReferenceID TEXT,
                                 ReferenceTaskIndex Integer,
                                 [State] INT,
                                 ReservedData TEXT,
                                 RecordVersion LONG DEFAULT '0')";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #endregion

                            #region Indices

                            // The indexes are created before any data is copied, so SQLite keeps
                            // them up to date during every insert of the conversion.
                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Category_RecordVersion] ON [Category] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Category_ParentCategory] ON [CategoryCategory]([ParentCategoryID], [Index])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_CITAVIINTERNAL_Info1] ON [GarvetroInternal]([Info1])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_CITAVIINTERNAL_Info2] ON [GarvetroInternal]([Info2])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_CITAVIINTERNAL_RecordVersion] ON [GarvetroInternal]([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_EntityLink_RecordVersion] ON [EntityLink] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Keyword_RecordVersion] ON [Keyword] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            // This index covers the lookup of a reference's knowledge items in
                            // QuotationIndex order, the order that ConvertKnowledgeItems computes.
                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_KnowledgeItem_Reference] ON [KnowledgeItem]([ReferenceID], [QuotationIndex])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_KnowledgeItem_RecordVersion] ON [KnowledgeItem] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_KnowledgeItemCategory_CategoryKnowledgeItem] ON [KnowledgeItemCategory]([CategoryID], [KnowledgeItemID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_KnowledgeItemCategory_CategoryKnowledgeItemIndex] ON [KnowledgeItemCategory]([CategoryID], [KnowledgeItemIndex])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_KnowledgeItemCategory_KnowledgeItem] ON [KnowledgeItemCategory]([KnowledgeItemID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_KnowledgeItemCategory_Category] ON [KnowledgeItemCategory] ([CategoryID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_KnowledgeItemKeyword_KnowledgeItemKeyword] ON [KnowledgeItemKeyword]([KnowledgeItemID], [KeywordID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_KnowledgeItemKeyword_KnowledgeItemKeywordIndex] ON [KnowledgeItemKeyword]([KnowledgeItemID], [KeywordIndex])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_KnowledgeItemKeyword_KeywordKnowledgeItemIndex] ON [KnowledgeItemKeyword]([KeywordID], [KnowledgeItemIndex])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_KnowledgeItemKeyword_Keyword] ON [KnowledgeItemKeyword] ([KeywordID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Library_RecordVersion] ON [Library] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            // Locations are looked up by reference and by library, matching the
                            // two link columns that the conversion fills.
                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Location_Reference] ON [Location]([ReferenceID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Location_Library] ON [Location] ([LibraryID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Location_RecordVersion] ON [Location] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Periodical_RecordVersion] ON [Periodical] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Person_RecordVersion] ON [Person] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Publisher_RecordVersion] ON [Publisher] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Reference_ID] ON [Reference] ([ID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_SequenceNumber] ON [Reference] ([SequenceNumber])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Reference_Periodical] ON [Reference] ([PeriodicalID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Reference_SeriesTitle] ON [Reference] ([SeriesTitleID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_Reference_RecordVersion] ON [Reference] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            // Each role table gets one index for the reference in index order and
                            // one for the person. These are the columns PerformKeyCheck updates
                            // when persons are merged.
                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceAuthor_ReferenceIndex] ON [ReferenceAuthor] ([ReferenceID], [Index])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceAuthor_Person] ON [ReferenceAuthor] ([PersonID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceCategory_Reference] ON [ReferenceCategory]([ReferenceID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceCategory_Category] ON [ReferenceCategory] ([CategoryID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceCollaborator_ReferenceIndex] ON [ReferenceCollaborator]([ReferenceID], [Index])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceCollaborator_Person] ON [ReferenceCollaborator] ([PersonID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceEditor_ReferenceIndex] ON [ReferenceEditor]([ReferenceID], [Index])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceEditor_Person] ON [ReferenceEditor] ([PersonID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceOrganization_ReferenceIndex] ON [ReferenceOrganization]([ReferenceID], [Index])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceOrganization_Person] ON [ReferenceOrganization] ([PersonID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceKeyword_ReferenceIndex] ON [ReferenceKeyword]([ReferenceID], [Index])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceKeyword_Keyword] ON [ReferenceKeyword] ([KeywordID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceOthersInvolved_ReferenceIndex] ON [ReferenceOthersInvolved]([ReferenceID], [Index])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceOthersInvolved_Person] ON [ReferenceOthersInvolved] ([PersonID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferencePublisher_ReferenceIndex] ON [ReferencePublisher]([ReferenceID], [Index])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_ReferenceKeyword_Publisher] ON [ReferencePublisher] ([PublisherID])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_SeriesTitle_RecordVersion] ON [SeriesTitle] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_TaskItem_Reference] ON [TaskItem]([ReferenceID], [ReferenceTaskIndex])";
                            sqliteCommand.ExecuteNonQuery();

                            sqliteCommand.CommandText = @"CREATE INDEX [IDX_TaskItem_RecordVersion] ON [TaskItem] ([RecordVersion])";
                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            #region Triggers

                            // The triggers emulate cascading deletes. The merges in
                            // PerformKeyCheck depend on links being repointed before a row is
                            // deleted.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER Category_CascadeDelete " +
                                    "AFTER DELETE ON Category " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                        "DELETE FROM KnowledgeItemCategory WHERE CategoryID = OLD.ID; " +
                                        "DELETE FROM ReferenceCategory WHERE CategoryID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            // Deleting a keyword removes its reference and knowledge item links.
                            // PerformKeyCheck repoints links first, so only conflicting links are
                            // removed by this trigger.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER Keyword_CascadeDelete " +
                                    "AFTER DELETE ON Keyword " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                        "DELETE FROM ReferenceKeyword WHERE KeywordID = OLD.ID; " +
                                        "DELETE FROM KnowledgeItemKeyword WHERE KeywordID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            // Deleting a knowledge item removes its category and keyword links and
                            // any entity links that point at it.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER KnowledgeItem_CascadeDelete " +
                                    "AFTER DELETE ON KnowledgeItem " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                        "DELETE FROM KnowledgeItemCategory WHERE KnowledgeItemID = OLD.ID; " +
                                        "DELETE FROM KnowledgeItemKeyword WHERE KnowledgeItemID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            // For libraries the dependent locations are kept and only their
                            // LibraryID is set to null.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER Library_CascadeDeleteAndSetNull " +
                                    "AFTER DELETE ON Library " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                        "UPDATE Location SET LibraryID = NULL WHERE LibraryID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            // Locations have no link tables of their own, so their trigger only
                            // removes entity links.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER Location_CascadeDelete " +
                                    "AFTER DELETE ON Location " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            // Deleting a periodical keeps its references and sets their
                            // PeriodicalID to null.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER Periodical_CascadeDeleteAndSetNull " +
                                    "AFTER DELETE ON Periodical " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                        "UPDATE Reference SET PeriodicalID = NULL WHERE PeriodicalID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            // Deleting a person removes its links from all five role tables and
                            // from SeriesTitleEditor, the same tables PerformKeyCheck repoints
                            // before deleting duplicates.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER Person_CascadeDelete " +
                                    "AFTER DELETE ON Person " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                        "DELETE FROM ReferenceAuthor WHERE PersonID = OLD.ID; " +
                                        "DELETE FROM ReferenceCollaborator WHERE PersonID = OLD.ID; " +
                                        "DELETE FROM ReferenceEditor WHERE PersonID = OLD.ID; " +
                                        "DELETE FROM ReferenceOrganization WHERE PersonID = OLD.ID; " +
                                        "DELETE FROM ReferenceOthersInvolved WHERE PersonID = OLD.ID; " +
                                        "DELETE FROM SeriesTitleEditor WHERE PersonID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            // Deleting a publisher removes its remaining ReferencePublisher links.
                            // In CorrectLectureFields no links remain at that point, because only
                            // unlinked publishers are deleted.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER Publisher_CascadeDelete " +
                                    "AFTER DELETE ON Publisher " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                        "DELETE FROM ReferencePublisher WHERE PublisherID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            // Deleting a reference also removes its knowledge items, locations,
                            // tasks and every link table entry that points at it.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER Reference_CascadeDelete " +
                                    "AFTER DELETE ON Reference " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                        "DELETE FROM KnowledgeItem WHERE ReferenceID = OLD.ID; " +
                                        "DELETE FROM Location WHERE ReferenceID = OLD.ID; " +
                                        "DELETE FROM ReferenceAuthor WHERE ReferenceID = OLD.ID; " +
                                        "DELETE FROM ReferenceCategory WHERE ReferenceID = OLD.ID; " +
                                        "DELETE FROM ReferenceCollaborator WHERE ReferenceID = OLD.ID; " +
                                        "DELETE FROM ReferenceEditor WHERE ReferenceID = OLD.ID; " +
                                        "DELETE FROM ReferenceKeyword WHERE ReferenceID = OLD.ID; " +
                                        "DELETE FROM ReferenceOrganization WHERE ReferenceID = OLD.ID; " +
                                        "DELETE FROM ReferenceOthersInvolved WHERE ReferenceID = OLD.ID; " +
                                        "DELETE FROM ReferencePublisher WHERE ReferenceID = OLD.ID; " +
                                        "DELETE FROM ReferenceReference WHERE ParentReferenceID = OLD.ID OR ChildReferenceID = OLD.ID; " +
                                        "DELETE FROM TaskItem WHERE ReferenceID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            // Deleting a series title keeps its references, setting their
                            // SeriesTitleID to null, and removes its editor links.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER SeriesTitle_CascadeDeleteAndSetNull " +
                                    "AFTER DELETE ON SeriesTitle " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                        "UPDATE Reference SET SeriesTitleID = NULL WHERE SeriesTitleID = OLD.ID; " +
                                        "DELETE FROM SeriesTitleEditor WHERE SeriesTitleID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            // Tasks have no link tables of their own, so only entity links are
                            // removed.
                            sqliteCommand.CommandText =
                                @"CREATE TRIGGER TaskItem_CascadeDelete " +
                                    "AFTER DELETE ON TaskItem " +
                                    "FOR EACH ROW " +
                                    "BEGIN " +
                                        "DELETE FROM EntityLink WHERE ActiveEntityID = OLD.ID; " +
                                        "DELETE FROM EntityLink WHERE PassiveEntityID = OLD.ID; " +
                                    "END;";

                            sqliteCommand.ExecuteNonQuery();

                            #endregion

                            // The commit also covers the DBVersion and ProjectSettings rows
                            // inserted above.
                            sqliteTransaction.Commit();
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is rethrown without wrapping. ConvertToSQLite calls this
                        // method before its own try block, so a schema failure leaves the newly
                        // created file without any tables.
                        Log.Warning(e, string.Empty, e.Message, null);
                        sqliteTransaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Splits a combined text such as "AB, 01.02.03" or "AB (01.02.03)" into initials and a
        /// date. It never throws: parse errors are logged, and the defaults at the end fill
        /// whatever is still missing, so both outputs always hold usable values.
        /// </summary>
        private static void ParseDateTimeInitialField(string text, out string initials, out DateTime dateTime, GarvetroEngine engine)
        {
            initials = string.Empty;
            dateTime = DateTime.MinValue;

            try
            {
                // Initials are the text before the first comma or opening bracket. For "AB,
                // 01.02.03" they are "AB". The date is parsed from the whole text first, and then
                // from a "(dd.dd.dd)" group as a fallback.
                initials = Regex.Match(text, @"(?<INITIAL>^.+?),|(?<INITIAL>^.+?)\(", RegexOptions.Multiline).Groups["INITIAL"].Value.Trim();

                // The whole text is tried first, so a text that DateTimeInformation can read as a
                // date never reaches the bracket fallback below.
                bool result = DateTimeInformation.TryParse(text, out dateTime);

                if (!result)
                {
                    // The fallback only looks for two digits, dot, two digits, dot, two digits
                    // inside round brackets. Other bracket contents leave the date at MinValue.
                    if (Regex.IsMatch(text, @"\(\d\d\.\d\d\.\d\d\)"))
                    {
                        // DateTime.TryParse reads "01.02.03" by the current culture's rules, so
                        // the order of day, month and year follows the culture in use. A failed
                        // parse leaves MinValue, which the default below replaces.
                        string timeStampString = Regex.Match(text, @"\((?<DATE>\d\d\.\d\d\.\d\d)\)").Groups["DATE"].Value;
                        DateTime.TryParse(timeStampString, out dateTime);
                    }
                }
            }
            catch (Exception e)
            {
                // After a logged error the initials may still be empty, and the defaults below
                // fill them in.
                Log.Warning(e, string.Empty, e.Message, null);
            }

            // Missing initials fall back to the user's initials from the settings, or to the NA
            // string when those are empty. A missing date becomes the current time, so the method
            // never returns MinValue.
            if (string.IsNullOrEmpty(initials))
            {
                initials = string.IsNullOrEmpty(engine.Settings.General.Initials) ? Resources.Strings.NA : engine.Settings.General.Initials;
            }

            if (dateTime == DateTime.MinValue)
                dateTime = DateTime.Now;
        }

        /// <summary>
        /// Merges rows with the same identity within each lookup table, ignoring case. The first
        /// row read keeps its ID, links from every later duplicate are moved to it, and then the
        /// duplicate is deleted.
        /// </summary>
        private static void PerformKeyCheck(IDbCommand command)
        {
            try
            {
                string lastId;
                // Each pair stores the kept ID as Key and the duplicate's ID as Value. The update
                // loops bind them to @NewID and @OldID.
                List<KeyValuePair<string, string>> transferIds = new List<KeyValuePair<string, string>>();
                Dictionary<string, string> dictionary;
                IDbDataParameter oldId;
                IDbDataParameter newId;

                #region Keyword

                command.CommandText = $"SELECT Count(*) FROM Keyword";
                // The count decides whether the table is scanned at all, and it sizes the
                // dictionary.
                int entryCount = Convert.ToInt32(command.ExecuteScalar());

                // With fewer than two rows there can be no duplicates, so the table is skipped.
                if (entryCount >= 2)
                {
                    // OrdinalIgnoreCase makes "Physics" and "physics" the same keyword, and the
                    // first of them read keeps its ID.
                    dictionary = new Dictionary<string, string>(entryCount, StringComparer.OrdinalIgnoreCase);

                    // There is no ORDER BY, so "first" means the first row in the order SQLite
                    // returns them.
                    command.CommandText = $"SELECT ID, [Name] FROM Keyword";

                    using (IDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // A null name reads as an empty string, so all keywords without a name
                            // are merged into one.
                            string name = dataReader[1].ToString();

                            if (dictionary.TryGetValue(name, out lastId))
                            {
                                // Der Keyword ist schon vorhanden
                                // Wir speichern die vorhandene ID an erster Stelle und die nicht verwendete ID an zweiter Stelle
                                transferIds.Add(new KeyValuePair<string, string>(lastId, dataReader[0].ToString()));
                            }
                            else
                            {
                                dictionary.Add(name, dataReader[0].ToString());
                            }
                        }
                    }

                    // Parameters are bound only when there is something to merge, and the same two
                    // parameter objects serve both statements in the loop.
                    if (transferIds.Any())
                    {
                        command.Parameters.Clear();
                        oldId = DatabaseTool.AddParameterWithValue(command, "@OldID");
                        newId = DatabaseTool.AddParameterWithValue(command, "@NewID");

                        foreach (KeyValuePair<string, string> pair in transferIds)
                        {
                            oldId.Value = pair.Value;
                            newId.Value = pair.Key;

                            // Links are moved before the delete, because the delete trigger would
                            // otherwise remove the ReferenceKeyword rows that still point at the
                            // old ID.
                            command.CommandText = $"UPDATE OR IGNORE ReferenceKeyword SET KeywordID = @NewID WHERE KeywordID = @OldID";
                            command.ExecuteNonQuery();

                            // Any ReferenceKeyword row that UPDATE OR IGNORE left on the old ID,
                            // because the reference already linked the kept keyword, is removed by
                            // the Keyword delete trigger.
                            command.CommandText = $"DELETE FROM Keyword WHERE ID = @OldID";
                            command.ExecuteNonQuery();
                        }
                    }
                }

                #endregion

                #region Library

                command.CommandText = $"SELECT Count(*) FROM Library";
                entryCount = Convert.ToInt32(command.ExecuteScalar());

                if (entryCount >= 2)
                {
                    dictionary = new Dictionary<string, string>(entryCount, StringComparer.OrdinalIgnoreCase);
                    transferIds.Clear();

                    // Name and abbreviation form the key, so two libraries with the same name but
                    // different abbreviations are kept apart.
                    command.CommandText = $"SELECT ID, [Name], Abbreviation FROM Library";

                    using (IDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // Name and abbreviation are joined without a separator, so "AB"+"C"
                            // and "A"+"BC" give the same key and count as duplicates.
                            string labelNameAbbreviation = dataReader[1].ToString() + dataReader[2];

                            if (dictionary.TryGetValue(labelNameAbbreviation, out lastId))
                            {
                                // Die Kombination aus Name und Abkürzung ist schon vorhanden
                                // Wir speichern die vorhandene ID an erster Stelle und die nicht verwendete ID an zweiter Stelle
                                transferIds.Add(new KeyValuePair<string, string>(lastId, dataReader[0].ToString()));
                            }
                            else
                            {
                                dictionary.Add(labelNameAbbreviation, dataReader[0].ToString());
                            }
                        }
                    }

                    if (transferIds.Any())
                    {
                        command.Parameters.Clear();
                        oldId = DatabaseTool.AddParameterWithValue(command, "@OldID");
                        newId = DatabaseTool.AddParameterWithValue(command, "@NewID");

                        foreach (KeyValuePair<string, string> pair in transferIds)
                        {
                            oldId.Value = pair.Value;
                            newId.Value = pair.Key;

                            // Locations are repointed first. The Library trigger would otherwise
                            // set their LibraryID to null.
                            command.CommandText = $"UPDATE Location SET LibraryID = @NewID WHERE LibraryID = @OldID";
                            command.ExecuteNonQuery();

                            command.CommandText = $"DELETE FROM Library WHERE ID = @OldID";
                            command.ExecuteNonQuery();
                        }
                    }
                }

                #endregion

                #region Periodical

                command.CommandText = $"SELECT Count(*) FROM Periodical";
                entryCount = Convert.ToInt32(command.ExecuteScalar());

                if (entryCount >= 2)
                {
                    dictionary = new Dictionary<string, string>(entryCount, StringComparer.OrdinalIgnoreCase);
                    transferIds.Clear();

                    // Only name and standard abbreviation are compared; the user abbreviations
                    // play no part.
                    command.CommandText = $"SELECT ID, [Name], StandardAbbreviation FROM Periodical";

                    using (IDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            string labelNameAbbreviation = dataReader[1].ToString() + dataReader[2];

                            if (dictionary.TryGetValue(labelNameAbbreviation, out lastId))
                            {
                                // Die Kombination aus Name und Abkürzung ist schon vorhanden
                                // Wir speichern die vorhandene ID an erster Stelle und die nicht verwendete ID an zweiter Stelle
                                transferIds.Add(new KeyValuePair<string, string>(lastId, dataReader[0].ToString()));
                            }
                            else
                            {
                                dictionary.Add(labelNameAbbreviation, dataReader[0].ToString());
                            }
                        }
                    }

                    if (transferIds.Any())
                    {
                        command.Parameters.Clear();
                        oldId = DatabaseTool.AddParameterWithValue(command, "@OldID");
                        newId = DatabaseTool.AddParameterWithValue(command, "@NewID");

                        foreach (KeyValuePair<string, string> pair in transferIds)
                        {
                            oldId.Value = pair.Value;
                            newId.Value = pair.Key;

                            // References are repointed first, because the Periodical trigger would
                            // otherwise set their PeriodicalID to null.
                            command.CommandText = $"UPDATE Reference SET PeriodicalID = @NewID WHERE PeriodicalID = @OldID";
                            command.ExecuteNonQuery();

                            command.CommandText = $"DELETE FROM Periodical WHERE ID = @OldID";
                            command.ExecuteNonQuery();
                        }
                    }
                }

                #endregion

                #region Person

                command.CommandText = $"SELECT Count(*) FROM Person";
                entryCount = Convert.ToInt32(command.ExecuteScalar());

                if (entryCount >= 2)
                {
                    dictionary = new Dictionary<string, string>(entryCount, StringComparer.OrdinalIgnoreCase);
                    transferIds.Clear();

                    // Title and Notes are not selected, so they take no part in the key.
                    command.CommandText = $"SELECT ID, FirstName, LastName, MiddleName, Prefix, Suffix FROM Person";

                    using (IDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // Persons count as duplicates when first, last and middle name, prefix
                            // and suffix join to the same text. Title and notes are not compared.
                            string fullName = dataReader[1].ToString() + dataReader[2] + dataReader[3] + dataReader[4] + dataReader[5];

                            // Example: first name John with last name Smith and no other parts
                            // gives the key "JohnSmith". Another person with the same parts, in
                            // any letter case, is merged into the one read first.
                            if (dictionary.TryGetValue(fullName, out lastId))
                            {
                                // Die Person ist schon vorhanden
                                // Wir speichern die vorhandene ID an erster Stelle und die nicht verwendete ID an zweiter Stelle
                                transferIds.Add(new KeyValuePair<string, string>(lastId, dataReader[0].ToString()));
                            }
                            else
                            {
                                dictionary.Add(fullName, dataReader[0].ToString());
                            }
                        }
                    }

                    if (transferIds.Any())
                    {
                        command.Parameters.Clear();
                        oldId = DatabaseTool.AddParameterWithValue(command, "@OldID");
                        newId = DatabaseTool.AddParameterWithValue(command, "@NewID");

                        foreach (KeyValuePair<string, string> pair in transferIds)
                        {
                            oldId.Value = pair.Value;
                            newId.Value = pair.Key;

                            // All five role tables and the series editors are repointed before the
                            // duplicate person is deleted. Its delete trigger would otherwise
                            // remove those links.
                            command.CommandText = $"UPDATE ReferenceAuthor SET PersonID = @NewID WHERE PersonID = @OldID";
                            command.ExecuteNonQuery();

                            command.CommandText = $"UPDATE ReferenceCollaborator SET PersonID = @NewID WHERE PersonID = @OldID";
                            command.ExecuteNonQuery();
                            command.CommandText = $"UPDATE ReferenceEditor SET PersonID = @NewID WHERE PersonID = @OldID";
                            command.ExecuteNonQuery();
                            command.CommandText = $"UPDATE ReferenceOrganization SET PersonID = @NewID WHERE PersonID = @OldID";
                            command.ExecuteNonQuery();
                            command.CommandText = $"UPDATE ReferenceOthersInvolved SET PersonID = @NewID WHERE PersonID = @OldID";
                            command.ExecuteNonQuery();
                            command.CommandText = $"UPDATE SeriesTitleEditor SET PersonID = @NewID WHERE PersonID = @OldID";
                            command.ExecuteNonQuery();
                            command.CommandText = $"DELETE FROM Person WHERE ID = @OldID";
                            command.ExecuteNonQuery();
                        }
                    }
                }

                #endregion

                #region Publisher

                command.CommandText = $"SELECT Count(*) FROM Publisher";
                entryCount = Convert.ToInt32(command.ExecuteScalar());

                if (entryCount >= 2)
                {
                    dictionary = new Dictionary<string, string>(entryCount, StringComparer.OrdinalIgnoreCase);
                    transferIds.Clear();

                    // Publishers are compared by name alone, so the same name with different notes
                    // still counts as a duplicate.
                    command.CommandText = $"SELECT ID, [Name] FROM Publisher";

                    using (IDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            string name = dataReader[1].ToString();

                            if (dictionary.TryGetValue(name, out lastId))
                            {
                                // Der Name ist schon vorhanden
                                // Wir speichern die vorhandene ID an erster Stelle und die nicht verwendete ID an zweiter Stelle
                                transferIds.Add(new KeyValuePair<string, string>(lastId, dataReader[0].ToString()));
                            }
                            else
                            {
                                dictionary.Add(name, dataReader[0].ToString());
                            }
                        }
                    }

                    if (transferIds.Any())
                    {
                        command.Parameters.Clear();
                        oldId = DatabaseTool.AddParameterWithValue(command, "@OldID");
                        newId = DatabaseTool.AddParameterWithValue(command, "@NewID");

                        foreach (KeyValuePair<string, string> pair in transferIds)
                        {
                            oldId.Value = pair.Value;
                            newId.Value = pair.Key;

                            // Links are moved before the delete, because the Publisher trigger
                            // would otherwise remove the ReferencePublisher rows that still point
                            // at the old ID.
                            command.CommandText = $"UPDATE ReferencePublisher SET PublisherID = @NewID WHERE PublisherID = @OldID";
                            command.ExecuteNonQuery();

                            command.CommandText = $"DELETE FROM Publisher WHERE ID = @OldID";
                            command.ExecuteNonQuery();
                        }
                    }
                }

                #endregion

                #region SeriesTitle

                command.CommandText = $"SELECT Count(*) FROM SeriesTitle";
                entryCount = Convert.ToInt32(command.ExecuteScalar());

                // SeriesTitle is the last table, so returning here ends the whole check.
                if (entryCount < 2)
                    return; // Definitiv am Ende

                dictionary = new Dictionary<string, string>(entryCount, StringComparer.OrdinalIgnoreCase);
                transferIds.Clear();

                // Series titles use the same name-plus-standard-abbreviation key as periodicals.
                command.CommandText = $"SELECT ID, [Name], StandardAbbreviation FROM SeriesTitle";

                using (IDataReader dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        string labelNameAbbreviation = dataReader[1].ToString() + dataReader[2];

                        if (dictionary.TryGetValue(labelNameAbbreviation, out lastId))
                        {
                            // Die Kombination aus Name und Abkürzung ist schon vorhanden
                            // Wir speichern die vorhandene ID an erster Stelle und die nicht verwendete ID an zweiter Stelle
                            transferIds.Add(new KeyValuePair<string, string>(lastId, dataReader[0].ToString()));
                        }
                        else
                        {
                            dictionary.Add(labelNameAbbreviation, dataReader[0].ToString());
                        }
                    }
                }

                // Returning here also ends the method, as this is the last table checked.
                if (!transferIds.Any()) return;

                command.Parameters.Clear();
                oldId = DatabaseTool.AddParameterWithValue(command, "@OldID");
                newId = DatabaseTool.AddParameterWithValue(command, "@NewID");

                foreach (KeyValuePair<string, string> pair in transferIds)
                {
                    oldId.Value = pair.Value;
                    newId.Value = pair.Key;

                    // Both the reference links and the series editor links are moved before the
                    // duplicate series title is deleted.
                    command.CommandText = $"UPDATE Reference SET SeriesTitleID = @NewID WHERE SeriesTitleID = @OldID";
                    command.ExecuteNonQuery();
                    // Editor links are moved as well, because the SeriesTitle trigger would
                    // otherwise delete the editor rows of the duplicate.
                    command.CommandText = $"UPDATE SeriesTitleEditor SET SeriesTitleID = @NewID WHERE SeriesTitleID = @OldID";
                    command.ExecuteNonQuery();
                    command.CommandText = $"DELETE FROM SeriesTitle WHERE ID = @OldID";
                    command.ExecuteNonQuery();
                }

                #endregion
            }
            catch (Exception e)
            {
                Log.Warning(string.Empty, "ProjectDatabaseConversionException - Error in PerformKeyCheck", e.Message);
                // Any failure in the merge, for example a constraint error while repointing links,
                // reaches ConvertToSQLite wrapped and rolls back the whole conversion.
                throw new ProjectDatabaseConversionException("Error in PerformKeyCheck", e);
            }
        }

        #endregion
    }
}
