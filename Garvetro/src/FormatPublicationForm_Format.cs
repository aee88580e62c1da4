/*
 * Runs the whole format-publication flow for this form. It first checks that the placeholders
 * feature is allowed and that the publication has citations, and lets the user settle each
 * conflicting nobib parameter. It then asks for a save path for each raw-file-format document and
 * deletes any file already at those paths. Next it starts a BackgroundWorker wired to the
 * formatBackgroundWorker handlers and pumps UI messages until the worker stops and the shared
 * _lastResult field is non-null. On success the user may open the generated files and the form
 * closes; exceptions reaching the outer catch are logged and shown as a failure message.
 */
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.BackOffice;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Controls;
using ZenlaNia.Resources;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
    public partial class FormatPublicationForm : ProjectShellForm
    {
        /// <summary>
        /// Declared async void so it can await the service check; it has no caller that could
        /// observe a thrown exception, so the outer try/catch reports failures itself.
        /// </summary>
        private async void FormatPublication()
        {
            try
            {
                #region Input Validation

                bool? isPlaceholdersFeatureAlloxed = await ServiceManager.IsPlaceholdersFeatureAllowed();

                // A null answer from the service falls back to the locally stored setting, while
                // an explicit true or false from the service takes precedence over it.
                bool PlacholderFeatureIsAllowed = isPlaceholdersFeatureAlloxed ?? Program.Engine.Settings.General.IsPlaceholdersFeatureAllowed;

                if ( !PlacholderFeatureIsAllowed )
                {
                    MessageBox.Show( this, Strings.PlaceholdersFeatureDisallowedMessage, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                    return;
                }

                if( !_publication.HasCitations )
                {
                    MessageBox.Show( this, Strings.FormatPublicationNoCitations, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
                    return;
                }

                /* We originally disallowed formatting when there were conflicting nobib parameters.
                 * But this made little sense, because users would find it very hard to resolve these
                 * conflicts in the Text Editor, because it does not easily reveal nobib parameters.
                 * Therefore, we now offer the choice between ignoring and resolving the conflicts. */
                var conflictingNoBibParameters = _publication.CitationManager.GetConflictingNoBibParameters();
                // Each conflict is asked about in turn: Yes clears NoBib, No sets it, and Cancel
                // aborts the whole format. Conflicts answered before a Cancel keep the values
                // already assigned to them.
                if( conflictingNoBibParameters.Count > 0 )
                {
                    foreach ( var conflict in conflictingNoBibParameters )
                    {
                        var answer = MessageBox.Show( this, string.Format( Strings.ConflictingNoBibParameterMessage, conflict.Reference ), ProductName, MessageBoxButtons.YesNoCancel );
                        switch( answer )
                        {
                            case DialogResult.Cancel:
                                return;
                            case DialogResult.Yes:
                                conflict.NoBib = false;
                                break;
                            case DialogResult.No:
                                conflict.NoBib = true;
                                break;
                        }
                    }
                }

                // One save dialog per document, shown in sequence. Cancelling any dialog aborts
                // the format, but documents handled earlier keep their newly assigned SaveAsPath.
                foreach( var document in _publication.RawFileFormatCitationDocuments )
                {
                    using ( var saveFileDialog = new SaveFileDialog() )
                    {
                        // The dialog is seeded from the current SaveAsPath. For example,
                        // "C:\out\Paper.docx" gives the name "Paper", default extension ".docx"
                        // and the filter "*.docx|*.docx".
                        saveFileDialog.FileName = Path.GetFileNameWithoutExtension( document.SaveAsPath );
                        var extension = Path.GetExtension( document.SaveAsPath );
                        saveFileDialog.DefaultExt = extension;
                        saveFileDialog.Filter = $"*{extension}|*{extension}";
                        if ( saveFileDialog.ShowDialog( this ) == DialogResult.Cancel ) return;
                        try
                        {
                            // Rejects a target equal to the manuscript's own FileName
                            // (case-insensitive string compare), so the source document is not
                            // overwritten.
                            if ( document.FileName.Equals( saveFileDialog.FileName, StringComparison.OrdinalIgnoreCase ) )
                            {
                                MessageBox.Show( this, Strings.CannotOverwriteManuscript, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                                return;
                            }

                            // Assigned only after the overwrite check passes, so a rejected path
                            // never replaces the previous one.
                            document.SaveAsPath = saveFileDialog.FileName;
                        }
                        catch ( PathTooLongException pathEx )
                        {
                            Gibraltar.Agent.Log.Warning( string.Empty, "Error in FormatPublication > Path too long", "Path to desired output file is too long:\n\r{0}\n\r\n\r{1}", document.SaveAsPath, pathEx.Message );
                            MessageBox.Show( this, string.Format( Strings.PathTooLongWarning_FormatPublication, document.SaveAsPath ), ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                            return;

                        }
                        catch ( Exception ex )
                        {
                            // Logged here and rethrown, so the outer catch also logs it and shows
                            // FormatPublication_Failure.
                            Gibraltar.Agent.Log.Warning( string.Empty, "Error in FormatPublication > Asking user for path+name to save each document to be formatted:\n\r{0}", ex.Message );
                            throw ex;
                        }

                    }
                }

                /* IMPORTANT: We must first delete any pre-existing manuscripts in the save-as-paths
                 * that the user has chosen. This is necessary because the RawFileFormatCitationDocument
                 * constructor checks for write access to the save-as-path. Thus, if there is a pre-
                 * existing manuscript in the path the user chooses to save his new files and the format
                 * thus aborts because the document cannot be opened for writing, the manuscripts would
                 * be lost in the end. */
                foreach( var document in _publication.RawFileFormatCitationDocuments )
                {
                    // A failed delete shows the exception text and aborts before any formatting
                    // starts.
                    if( File.Exists( document.SaveAsPath ) )
                    {
                        try
                        {
                            File.Delete( document.SaveAsPath );
                        }
                        catch ( Exception ex )
                        {
                            MessageBox.Show( this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
                            return;
                        }
                    }
                }
                #endregion

                Cursor = Cursors.WaitCursor;
                // Forces an immediate repaint so the wait cursor shows before the UI thread is
                // tied up below.
                Refresh();

                try
                {
                    Cursor = Cursors.WaitCursor;

                    // Setup background worker
                    using ( var backgroundWorker = new BackgroundWorker() )
                    {
                        // Cleared so the wait loop below ends only on a result produced by this
                        // run, not by an earlier one.
                        _lastResult = null;
                        backgroundWorker.DoWork += formatBackgroundWorker_DoWork;
                        backgroundWorker.ProgressChanged += formatBackgroundWorker_ProgressChanged;
                        backgroundWorker.RunWorkerCompleted += formatBackgroundWorker_RunWorkerCompleted;
                        // Without this, any progress reporting from the worker would throw,
                        // because BackgroundWorker rejects progress reports unless it is enabled.
                        backgroundWorker.WorkerReportsProgress = true;

                        // Setup progress bar
                        var progressPanel = mainStatusBar.Panels["Progress"];
                        progressPanel.ProgressBarInfo.Value = 0;

                        // BeginUpdate and EndUpdate batch the panel visibility changes into one
                        // redraw, swapping the Info panel for the progress panels.
                        mainStatusBar.BeginUpdate();
                        mainStatusBar.Panels["Info"].Visible = false;
                        mainStatusBar.Panels["Progress"].Visible = true;
                        mainStatusBar.Panels["ProgressInfo"].Visible = true;
                        mainStatusBar.EndUpdate();

                        cancelledButton.Enabled = false;
                        // Only cancelledButton is re-enabled in the finally below, so formatButton
                        // stays disabled after this point.
                        formatButton.Enabled = false;

                        // Paired with ResumeUserInteraction in the finally, so interaction is
                        // restored whether the worker succeeds, fails or is cancelled.
                        Program.SuspendUserInteraction();

                        // Start the background worker asynchronous operation
                        backgroundWorker.RunWorkerAsync();

                        // The UI thread keeps pumping messages so the worker's ProgressChanged and
                        // RunWorkerCompleted events, which are raised back on this thread, can
                        // run. A second loop then sleeps until _lastResult is set, covering the
                        // gap between IsBusy turning false and the result being stored.
                        Application.DoEvents();

                        // Wait until the asynchronous operation is finished.
                        while( backgroundWorker.IsBusy ) Application.DoEvents();

                        // Wait until we finally have the result
                        while( _lastResult == null ) Thread.Sleep( 1 );

                        // If the operation was successful, we display a list of the files generated.
                        if( _lastResult.Error != null )
                        {
                            // The worker's error is logged and rethrown, so the outer catch logs
                            // it a second time and shows the failure message.
                            Gibraltar.Agent.Log.Error( _lastResult.Error, string.Empty, _lastResult.Error.Message, null );
                            throw _lastResult.Error;
                        }

                        // A cancelled run returns without the success prompt; the finally blocks
                        // still restore the cursor and interaction, and the form stays open.
                        if( _lastResult.Cancelled ) return;
                    }
                }
                finally
                {
                    Cursor = Cursors.Default;
                    Program.ResumeUserInteraction();
                    cancelledButton.Enabled = true;
                }

                Program.ActivateForm( this );
                // The success message is built from the number of documents that were formatted.
                var text = StringUtility.FormatSmart( Strings.DocumentFormattingSuccessful_Smart, _publication.RawFileFormatCitationDocuments.Count() );
                var dialogResult = MessageBox.Show( this, text, ProductName, MessageBoxButtons.YesNo );
                if( dialogResult == DialogResult.Yes )
                {
                    foreach( var document in _publication.RawFileFormatCitationDocuments )
                    {
                        // Each document is checked separately; a missing output file is reported
                        // and the loop continues with the remaining documents.
                        if( File.Exists( document.SaveAsPath ) )
                        {
                            // Opens the output with the application the shell associates with its
                            // file type.
                            Process.Start( document.SaveAsPath );
                        }
                        else
                        {
                            MessageBox.Show( this, string.Format( Strings.FormattedDocumentMissing, Path.GetFileName( document.SaveAsPath ) ), ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
                        }
                    }
                }

                // Reached only after a successful, uncancelled run.
                Close();
            }
            catch( Exception ex )
            {
                // The form stays open after a failure, so the user can retry.
                Gibraltar.Agent.Log.Error( ex, string.Empty, ex.Message, null );
                MessageBox.Show( this, string.Format( Strings.FormatPublication_Failure, ex.Message ), ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
            finally
            {
                // Restores the cursor on every exit path, including the early returns during
                // validation.
                Cursor = Cursors.Default;
            }
        }
    }
}
