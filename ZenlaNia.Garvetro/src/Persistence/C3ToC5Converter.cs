/*
 * Converts a Garvetro 3 project into a Garvetro 4/5 project at a new path. It first requires the
 * target folder to be missing or empty, apart from a single empty attachments folder. It then
 * copies the old GarvetroFiles folder and the cover pages into "Garvetro Attachments", recording
 * any cover file that had to be renamed. Next it copies the database to a temp file and, in one
 * SQLite transaction, does three things: gives the settings a new CacheId, rewrites electronic
 * addresses relative to the new project file, and updates cover paths for renamed covers. Finally
 * it moves the temp file to the target path. On cancellation the target folder and temp file are
 * deleted and the method returns normally. On an exception they are deleted and the exception is
 * rethrown.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using ZenlaNia.Resources;

#endregion Using Directives

namespace ZenlaNia.Garvetro.Persistence
{
    /// <summary>
    /// Static class that handles conversions of Garvetro 3 projects to Garvetro 4/5 projects.
    /// </summary>
    internal static class C3ToC5Converter
    {
        /// <summary>
        /// desktopConfiguration.ConnectionIdentifier is used as the path of the old database file,
        /// and its directory is the source folder. Progress is reported at 5, 15, 20, 80 and 100
        /// percent, with per-file percentages while covers are copied. The configuration is reset
        /// to the new path only after everything succeeds.
        /// </summary>
        public static void ConvertToC5(DesktopProjectConfiguration desktopConfiguration, string c5ProjectFilePath, BackgroundWorker backgroundWorker = null)
        {
            DirectoryInfo c3ProjectFolder = new DirectoryInfo(Path.GetDirectoryName(desktopConfiguration.ConnectionIdentifier));
            DirectoryInfo c5ProjectFolder = new DirectoryInfo(Path.GetDirectoryName(c5ProjectFilePath));
            string tempFile = null;
            // Both URIs point at database files rather than folders. Relative addresses therefore
            // resolve against, and are made relative to, each file's directory.
            Uri c3ProjectFolderUri = new Uri(desktopConfiguration.ConnectionIdentifier);
            Uri c5ProjectUri = new Uri(c5ProjectFilePath);

            // Pairs each cover page's original file name with the name it got in the target. The
            // pairs are filled during copying and consumed by the CoverPath update inside the
            // database transaction.
            List<KeyValuePair<string, string>> renamedFilesMap = new List<KeyValuePair<string, string>>();

            // Copy files to destination

            if (c5ProjectFolder.Exists)
            {
                // The target folder may only hold an empty attachments folder
                bool emptyFolder = c5ProjectFolder.GetFiles().Any() == false;
                // A folder with no files counts as empty only if it holds exactly one "Garvetro
                // Attachments" folder that is itself empty.
                if (emptyFolder)
                {
                    DirectoryInfo[] recents = c5ProjectFolder.GetDirectories("Garvetro Attachments");
                    // Any other subfolder, or any content in the attachments folder, makes the
                    // target count as not empty.
                    emptyFolder = recents.Length == 1 &&
                        recents.First().GetFiles().Any() == false &&
                        recents.First().GetDirectories().Any() == false;
                }

                if (emptyFolder == false)
                {
                    // This throws before the try block, so a folder that already held data is
                    // never cleaned up or deleted.
                    throw new InvalidOperationException(Strings.ConversionToGarvetro4Failed_TargetDirectoryNotEmpty);
                }
            }

            // From here on, any failure deletes the whole target folder and the temp file before
            // rethrowing.
            try
            {
                backgroundWorker?.ReportProgressSafe(5);

                DirectoryInfo garvetroFilesSource = new DirectoryInfo(Path.Combine(c3ProjectFolder.FullName, "GarvetroFiles"));
                DirectoryInfo garvetroFilesTarget = new DirectoryInfo(Path.Combine(c5ProjectFolder.FullName, "Garvetro Attachments"));
                if (garvetroFilesSource.Exists)
                {
                    Path2.CopyTo(garvetroFilesSource, garvetroFilesTarget, backgroundWorker);

                    if (backgroundWorker?.CancellationPending == true)
                    {
                        CleanupCancelledProjectConversion(c5ProjectFolder);
                        return;
                    }
                }

                backgroundWorker?.ReportProgressSafe(15);

                DirectoryInfo garvetroCoverPages = new DirectoryInfo(Path.Combine(c3ProjectFolder.FullName, "GarvetroCovers"));
                if (garvetroCoverPages.Exists)
                {
                    List<string> garvetroCoverPagesNotCopied = new List<string>();

                    // filesOverall is only counted when the worker reports progress. When it is 0,
                    // the loop below skips both the per-file progress and the cancellation check.
                    int filesOverall = backgroundWorker?.WorkerReportsProgress == true
                        ? Path2.GetFilesSafe(garvetroCoverPages, string.Empty, SearchOption.AllDirectories).Length
                        : 0;
                    int counter = 0;

                    foreach (FileInfo coverPageFile in Path2.GetFilesSafe(garvetroCoverPages))
                    {
                        string source = coverPageFile.FullName;
                        // Covers go into the same attachments folder as the copied GarvetroFiles.
                        // A unique path keeps them from overwriting files with the same name.
                        string destination = Path2.GetUniqueFilePath(garvetroFilesTarget, coverPageFile.Name);
                        FileInfo destinationFile = new FileInfo(destination);

                        // The name comparison ignores case, so only a real rename is recorded.
                        if (destinationFile.Name.Equals(coverPageFile.Name, StringComparison.OrdinalIgnoreCase) == false)
                        {
                            // map original path to the possibly new path
                            renamedFilesMap.Add(new KeyValuePair<string, string>(coverPageFile.Name, destinationFile.Name));
                        }

                        if (Environment.VerboseLogging)
                            Gibraltar.Agent.Log.Verbose(string.Empty, "Copy File", "Source: {0}\r\nDestination: {1}", source, destination);

                        try
                        {
                            coverPageFile.CopyTo(destination, true);
                        }
                        catch (PathTooLongException pathTooLongException)
                        {
                            Gibraltar.Agent.Log.Error(string.Empty, pathTooLongException.Message, "Destination path too long: {0}", destination);
                            garvetroCoverPagesNotCopied.Add(destination);
                        }
                        if (filesOverall != 0)
                        {
                            if (backgroundWorker?.CancellationPending == true)
                            {
                                CleanupCancelledProjectConversion(c5ProjectFolder);
                                return;
                            }

                            counter++;
                            // Example: after the 3rd of 12 files, 3/12*100 = 25 is reported along
                            // with the file name.
                            int percentage = Convert.ToInt32((Convert.ToSingle(counter) / Convert.ToSingle(filesOverall)) * 100);

                            backgroundWorker?.ReportProgressSafe(percentage, coverPageFile.Name);
                        }
                    }

                    DirectoryInfo[] subDirectories = garvetroCoverPages.GetDirectories();
                    foreach (DirectoryInfo directoryInfo in subDirectories)
                    {
                        // Each cover subfolder is copied under a unique name. Renamed subfolders
                        // are not added to renamedFilesMap.
                        string destination = Path2.GetUniqueFilePath(garvetroFilesTarget, directoryInfo.Name);

                        // Each subdirectory is copied into its own folder inside the attachments folder.
                        Path2.CopyTo(directoryInfo, new DirectoryInfo(destination), backgroundWorker);

                        if (backgroundWorker?.CancellationPending == true)
                        {
                            CleanupCancelledProjectConversion(c5ProjectFolder);
                            return;
                        }
                    }
                }
                backgroundWorker?.ReportProgressSafe(20);

                // Copy DB file to destination

                tempFile = Path.GetTempFileName();
                File.Copy(desktopConfiguration.ConnectionIdentifier, tempFile, overwrite: true);

                // The copy may be read only, so remove this attribute
                FileInfo fileInfo = new FileInfo(tempFile);

                FileAttributes fileAttributes = fileInfo.Attributes;
                // Only the read-only bit is cleared; every other attribute is kept.
                if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    fileInfo.Attributes = fileAttributes & ~FileAttributes.ReadOnly;

                if (backgroundWorker?.CancellationPending == true)
                {
                    CleanupCancelledProjectConversion(c5ProjectFolder, tempFile);
                    return;
                }

                // All updates share one transaction. It is committed only after the last update,
                // and any failure rolls it back before the exception reaches the outer cleanup.
                using (SasSQLiteConnection sQLiteConnection = SasSQLiteConnection.CreateAndOpen(tempFile))
                using (SQLiteTransaction sQLiteTransaction = sQLiteConnection.BeginTransaction())
                using (SQLiteCommand sQLiteCommand = sQLiteConnection.CreateCommand())
                    try
                    {
                        // projectsettings: cacheId (drittanbieteruuid , teil der Settings) muss einzigartig sein pro Projekt, auch bei Backups etc. soll eindeutig bleiben
                        sQLiteCommand.CommandText = "SELECT Settings FROM ProjectSettings";
                        string settings = sQLiteCommand.ExecuteScalar().ToString();
                        if (string.IsNullOrEmpty(settings) == false)
                        {
                            XmlDocument settingsDocument = new XmlDocument();
                            // With no resolver, loading the settings XML does not fetch external
                            // DTDs or entities.
                            settingsDocument.XmlResolver = null;
                            settingsDocument.LoadXml(settings);

                            bool changed = false;

                            XmlNode cacheIdNode = settingsDocument.SelectSingleNode("//CacheId");
                            if (cacheIdNode != null)
                            {
                                // Each conversion gets a new GUID, so the converted project never
                                // shares its CacheId with the source.
                                cacheIdNode.InnerText = Guid.NewGuid().ToString();
                                changed = true;
                            }

                            // The UPDATE has no WHERE clause and runs only when a CacheId node was
                            // found. BaseCtaSR is written in the same statement, so it is changed
                            // only in that case too.
                            if (changed)
                            {
                                using (StringWriter stringWriter = new StringWriter())
                                {
                                    using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings() { Indent = true }))
                                    {
                                        settingsDocument.WriteTo(xmlWriter);
                                        xmlWriter.Flush();
                                        settings = stringWriter.ToString();
                                    }
                                }

                                sQLiteCommand.CommandText = "UPDATE ProjectSettings SET Settings = @Settings, BaseCtaSR = @BaseCtaSR";
                                sQLiteCommand.AddParameterWithValue("@Settings", settings);
                                sQLiteCommand.AddParameterWithValue("@BaseCtaSR", 7);
                                sQLiteCommand.ExecuteNonQuery();
                            }
                        }

                        // Update attachments path
                        List<Tuple<string, string>> map = new List<Tuple<string, string>>();

                        // Locations
                        sQLiteCommand.CommandText = "SELECT ID, Address FROM Location WHERE LocationType = 2 AND AddressInfo = 4"; //Electronic
                        // All rows are read into map, and the reader is disposed, before the same
                        // command is reused for the UPDATE statements.
                        using (SQLiteDataReader reader = sQLiteCommand.ExecuteReader())
                            while (reader.Read())
                            {
                                map.Add(Tuple.Create(reader[0].ToString(), reader[1].ToString()));
                            }
                        List<Tuple<string, string>> updatedValues = new List<Tuple<string, string>>(map.Count);

                        foreach (Tuple<string, string> reference in map)
                        {
                            // Example: old file C:/a/x.db with Address "F/1.pdf" resolves to
                            // C:/a/F/1.pdf. Relative to a new file C:/b/y.db, that becomes
                            // "../a/F/1.pdf". Unescaping turns %20 back into spaces.
                            Uri originalUri = new Uri(c3ProjectFolderUri, reference.Item2);
                            string relativeFilePath = UriUtility.UnescapeDataString(c5ProjectUri.MakeRelativeUri(originalUri).ToString());

                            updatedValues.Add(Tuple.Create(reference.Item1, relativeFilePath));
                        }

                        sQLiteCommand.CommandText = "UPDATE Location SET Address = @Address WHERE ID = @ID";
                        // Removes the @Settings and @BaseCtaSR parameters left from the settings
                        // update, so only @ID and @Address are bound.
                        sQLiteCommand.Parameters.Clear();

                        IDataParameter parameterID = sQLiteCommand.AddParameterWithValue("@ID");
                        IDataParameter parameterAddress = sQLiteCommand.AddParameterWithValue("@Address");

                        foreach (Tuple<string, string> updatedValue in updatedValues)
                        {
                            parameterID.Value = updatedValue.Item1;
                            parameterAddress.Value = updatedValue.Item2;

                            sQLiteCommand.ExecuteNonQuery();
                        }

                        // Knowledge Items
                        sQLiteCommand.CommandText = "SELECT ID, Address FROM KnowledgeItem WHERE KnowledgeItemType = 1 AND AddressInfo = 4"; //Electronic
                        // @ID and @Address stay attached to the command, so the KnowledgeItem
                        // SELECT and UPDATE below reuse them without clearing.
                        map.Clear();
                        using (SQLiteDataReader reader = sQLiteCommand.ExecuteReader())
                            while (reader.Read())
                            {
                                map.Add(Tuple.Create(reader[0].ToString(), reader[1].ToString()));
                            }
                        updatedValues = new List<Tuple<string, string>>(map.Count);

                        foreach (Tuple<string, string> reference in map)
                        {
                            Uri originalUri = new Uri(c3ProjectFolderUri, reference.Item2);
                            string relativeFilePath = UriUtility.UnescapeDataString(c5ProjectUri.MakeRelativeUri(originalUri).ToString());

                            updatedValues.Add(Tuple.Create(reference.Item1, relativeFilePath));
                        }

                        sQLiteCommand.CommandText = "UPDATE KnowledgeItem SET Address = @Address WHERE ID = @ID";

                        foreach (Tuple<string, string> updatedValue in updatedValues)
                        {
                            parameterID.Value = updatedValue.Item1;
                            parameterAddress.Value = updatedValue.Item2;

                            sQLiteCommand.ExecuteNonQuery();
                        }

                        // Rename Coverpages

                        if (renamedFilesMap.Any())
                        {
                            // Only references whose CoverPath equals the old file name exactly are
                            // changed.
                            sQLiteCommand.CommandText = "UPDATE Reference SET CoverPath = @NewName WHERE CoverPath = @OldName";
                            sQLiteCommand.Parameters.Clear();

                            IDataParameter parameterOldName = sQLiteCommand.AddParameterWithValue("@OldName");
                            IDataParameter parameterNewName = sQLiteCommand.AddParameterWithValue("@NewName");

                            foreach (KeyValuePair<string, string> fileMap in renamedFilesMap)
                            {
                                parameterOldName.Value = fileMap.Key;
                                parameterNewName.Value = fileMap.Value;

                                sQLiteCommand.ExecuteNonQuery();
                            }
                            sQLiteCommand.Parameters.Clear();
                        }

                        sQLiteTransaction.Commit();
                    }
                    catch
                    {
                        sQLiteTransaction.Rollback();
                        throw;
                    }

                backgroundWorker?.ReportProgressSafe(80);

                // Move temp file to final destination

                File.Move(tempFile, c5ProjectFilePath);

                // A cancellation at this point deletes the target folder, including the database
                // file just moved into it.
                if (backgroundWorker?.CancellationPending == true)
                {
                    CleanupCancelledProjectConversion(c5ProjectFolder, tempFile);
                    return;
                }

                backgroundWorker?.ReportProgressSafe(100);

                desktopConfiguration.SQLiteProjectInfo.Reset(c5ProjectFilePath);
            }
            catch
            {
                CleanupCancelledProjectConversion(c5ProjectFolder, tempFile);
                throw;
            }
        }

        /// <summary>
        /// Each delete is tried up to 3 times, with a 100 ms pause after each failure. Errors are
        /// only logged, so cleanup never throws. The folder is deleted recursively before the temp
        /// file.
        /// </summary>
        private static void CleanupCancelledProjectConversion(DirectoryInfo targetParentFolder, string tempFile = null)
        {
            // Cleanup partially copied files or directories if necessary
            int numberOfRetry = 0;
            while (numberOfRetry < 3)
            {
                try
                {
                    if (targetParentFolder != null)
                        if (targetParentFolder.Exists)
                            targetParentFolder.Delete(true);
                }
                catch (Exception exception)
                {
                    numberOfRetry++;
                    Gibraltar.Agent.Log.Error(exception, string.Empty, exception.Message, null);
                    Thread.Sleep(100);
                    continue;
                }
                break;
            }

            numberOfRetry = 0;
            while (numberOfRetry < 3)
            {
                try
                {
                    // When called with no temp file, for example after a cancelled copy, this loop
                    // finds nothing to delete and exits on its first pass.
                    if (tempFile != null && tempFile.Length > 0)
                        if (File.Exists(tempFile))
                            File.Delete(tempFile);
                }
                catch (Exception exception)
                {
                    numberOfRetry++;
                    Gibraltar.Agent.Log.Error(exception, string.Empty, exception.Message, null);
                    Thread.Sleep(100);
                    continue;
                }
                break;
            }
        }
    }
}
