/*
 * Starts an online lookup for a DOI or ISBN and imports the results into Garvetro. Both entry
 * points first ask whether to continue when the identifier is already in the project, then build
 * one search term and pass it to a shared routine. That routine connects, runs the search in a
 * progress dialog, and then imports a single hit directly or lets the user choose among several.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZenlaNia.Garvetro.IEPicker.Dialogs;
using ZenlaNia.Garvetro.IEPicker.Properties;

namespace ZenlaNia.Garvetro.IEPicker
{
	[ComVisible(false)]
	internal class SearchHelper
	{
		internal SearchHelper()
		{
		}

		internal static void StartDOIRequest(string doi, IWin32Window owner)
		{
			// Ask user to import duplicate...
			if (GarvetroBridge.IsIdentifierAlreadyInProject(doi))
				if (MessageBox.Show(Resources.AlreadyInProject_DOI, "Garvetro Picker", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					return;

			// Remove white spaces
			doi = doi.Replace('\u200B', ' ');
			// Zero-width spaces were turned into ordinary spaces above, so this one Replace strips
			// both kinds, e.g. "10.1000/ xyz" becomes "10.1000/xyz".
			doi = doi.Replace(" ", string.Empty);
			StartOnlineRequest(new List<SearchTerm>
			{
				new SearchTerm{ SearchAttribute = "Doi", Text = doi }
			}, owner);
		}

		internal static void StartISBNRequest(string isbn, IWin32Window owner)
		{
			// Ask user to import duplicate...
			if (GarvetroBridge.IsIdentifierAlreadyInProject(isbn))
				if (MessageBox.Show(Resources.AlreadyInProject_ISBN, "Garvetro Picker", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					return;

			// Unlike the DOI path, the ISBN is passed on with its spaces unchanged.
			StartOnlineRequest(new List<SearchTerm>
			{
				new SearchTerm{ SearchAttribute = "Isbn", Text = isbn }
			}, owner);
		}

		private static void StartOnlineRequest(List<SearchTerm> searchTerms, IWin32Window owner)
		{
			var refs = new List<ReferenceData>();
			// No search runs unless a connection to Garvetro can be made.
			if (!GarvetroBridge.ConnectToGarvetro()) return;

			try
			{
				using (var progressDialog = new ProgressDialog(searchTerms))
				{
					// Cancelling the search returns without any message or import.
					if (progressDialog.ShowDialog(owner) == DialogResult.Cancel) return;
					refs = progressDialog.References;
				}
				// The connection is checked again after the search, and nothing is imported if it
				// fails.
				if (!GarvetroBridge.ConnectToGarvetro(false)) return;

				// Nothing found
				if (refs.Count == 0)
					MessageBox.Show(Resources.NoResultsWereFoundForTheseCriteria, "Garvetro Picker", MessageBoxButtons.OK, MessageBoxIcon.Information);
				// 1 result found...
				else if (refs.Count == 1)
				{
					GarvetroBridge.SendXMLImport(refs);
					PickerEngine.ShowImportSuccessMsgBox(owner);
				}
				// Multiple results found...
				else
				{
					// This stays null unless the import dialog closes with OK, so the return below
					// skips the import. If OK is pressed with nothing checked, an empty list is
					// still sent.
					List<ReferenceData> selectedRefs = null;
					using (var importDialog = new ImportDialog { References = refs })
					{
						// Save and close...
						if (importDialog.ShowDialog(owner) == DialogResult.OK)
							selectedRefs = importDialog.References.FindAll(item => item.Checked);
					}
					if (selectedRefs == null) return;
					GarvetroBridge.SendXMLImport(selectedRefs);
					PickerEngine.ShowImportSuccessMsgBox(owner);
				}
			}
			catch (Exception e)
			{
				// Errors are only traced, not shown to the user.
				PickerEngine.Trace(e, "StartOnlineRequest");
			}
		}
	}
}
