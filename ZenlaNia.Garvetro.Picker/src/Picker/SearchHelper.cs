/*
 * Each entry point builds a list of search terms and passes it to the list overload of
 * StartOnlineRequest. That overload connects to Garvetro, runs the search in a modal progress
 * dialog and branches on the hit count: none shows a message, one is imported at once, and several
 * are offered in an import dialog for the user to choose from.
 */
namespace ZenlaNia.Garvetro.Picker
{
    /// <summary>
    /// Entry points that turn a DOI, ISBN, free text or dialog input into an online lookup and send
    /// the chosen hits to Garvetro.
    /// </summary>
    internal class SearchHelper
    {
        #region Constructors

        internal SearchHelper()
        {
        }

        #endregion

        #region Methods

        internal static void ShowSearchDialog(string query, System.Windows.Forms.IWin32Window owner)
        {
            try
            {
                using (ZenlaNia.Garvetro.Picker.Dialogs.SearchDialog searchDialog = new ZenlaNia.Garvetro.Picker.Dialogs.SearchDialog())
                {
                    searchDialog.SelectedText = query;

                    // An OK with no terms counts as a cancel, so no connection or search is
                    // attempted.
                    if (searchDialog.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK && searchDialog.SearchTerms.Count > 0)
                    {
                        StartOnlineRequest(searchDialog.SearchTerms, owner);
                    }
                }
            }
            catch (System.Exception ex)
            {
                PickerEngine.Trace(ex);
            }
        }

        internal static void StartDOIRequest(string doi, System.Windows.Forms.IWin32Window owner)
        {
            // The question appears only when the identifier is already in the project, and No
            // abandons the request; the check uses the DOI before its spaces are stripped.
            if (GarvetroEngine.IsIdentifierAlreadyInProject(doi) && System.Windows.Forms.MessageBox.Show(Properties.Resources.DOIIdentifierAlreadyInProject, "Garvetro Picker", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            // Zero-width spaces become ordinary spaces so the next line removes both kinds, e.g.
            // "10.1000/ ab" with a zero-width space before "ab" becomes "10.1000/ab".
            doi = doi.Replace('\u200B', ' '); //Zero width space to space
            doi = doi.Replace(" ", string.Empty); //Remove normal spaces

            StartOnlineRequest(new System.Collections.Generic.List<SearchTerm>()
            {
                new SearchTerm() {  SearchAttribute = "Doi", Text = doi}
            }, owner);
        }

        internal static void StartISBNRequest(string isbn, System.Windows.Forms.IWin32Window owner)
        {
            if (GarvetroEngine.IsIdentifierAlreadyInProject(isbn) && System.Windows.Forms.MessageBox.Show(Properties.Resources.ISBNIdentifierAlreadyInProject, "Garvetro Picker", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            // Unlike the DOI path, the ISBN is sent exactly as passed in, spaces included.
            StartOnlineRequest(new System.Collections.Generic.List<SearchTerm>()
            {
                new SearchTerm() { SearchAttribute = "Isbn", Text = isbn }
            }, owner);
        }

        internal static void StartOnlineRequest(string text, System.Windows.Forms.IWin32Window owner)
        {
            StartOnlineRequest(new System.Collections.Generic.List<SearchTerm>()
            {
                new SearchTerm() {SearchAttribute = "AnyField", Text = text}
            }, owner);
        }

        internal static void StartOnlineRequest(System.Collections.Generic.List<SearchTerm> searchTerms, System.Windows.Forms.IWin32Window owner)
        {
            System.Collections.Generic.List<ReferenceData> references = new System.Collections.Generic.List<ReferenceData>();

            // A failed connection ends the request before any dialog is shown.
            if (!GarvetroEngine.ConnectToGarvetro())
            {
                return;
            }

            try
            {
                using (ZenlaNia.Garvetro.Picker.Dialogs.ProgressDialog progressDialog = new Dialogs.ProgressDialog(searchTerms))
                {
                    // The dialog receives the terms and afterwards exposes the found references;
                    // Cancel ends the request with nothing imported.
                    if (progressDialog.ShowDialog(owner) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }

                    // Read before the using block disposes the dialog.
                    references = progressDialog.References;
                }

                // The connection is checked again, with false, after the search and before
                // anything is sent.
                if (!GarvetroEngine.ConnectToGarvetro(false))
                {
                    return;
                }

                if (references.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.NothingFound, "Garvetro Picker", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else if (references.Count == 1)
                {
                    // A single hit is imported without asking the user to confirm it.
                    GarvetroEngine.SendXMLImport(references);
                    PickerEngine.ShowImportSuccessMsgBox(owner);
                }
                else
                {
                    // Stays null unless the import dialog closes with OK, which is how a cancel is
                    // detected below.
                    System.Collections.Generic.List<ReferenceData> refListToImport = null;

                    using (ZenlaNia.Garvetro.Picker.Dialogs.ImportDialog importDialog = new ZenlaNia.Garvetro.Picker.Dialogs.ImportDialog())
                    {
                        importDialog.References = references;

                        if (importDialog.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
                        {
                            // An OK with nothing checked gives an empty list, not null, so it
                            // passes the test below and is still sent.
                            refListToImport = importDialog.References.FindAll(item => item.Checked);
                        }
                    }

                    if (refListToImport == null)
                    {
                        return;
                    }

                    GarvetroEngine.SendXMLImport(refListToImport);
                    PickerEngine.ShowImportSuccessMsgBox(owner);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions after the first connection check are traced rather than rethrown, so
                // the caller sees no error.
                PickerEngine.Trace(ex);
            }
        }

        #endregion
    }
}
