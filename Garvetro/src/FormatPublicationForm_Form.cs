using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using ZenlaNia.Collections;
using ZenlaNia.Drawing;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The window of the job "format a publication": documents with placeholders are added and scanned against the
	/// project's references, each placeholder entry is matched (or assigned) to a reference, a citation style is chosen,
	/// and the publication is formatted into one new document per manuscript.
	/// </summary>
	partial class FormatPublicationForm
	{
		#region Fields

		// The publication whose documents the tree shows; formatting and the citation manager work on it.
		RawFileFormatPublication _publication;

		// The result of the last background run (scan, citation refresh or format); the waits of the callers end on it.
		RunWorkerCompletedEventArgs _lastResult;

		// The document whose counts the status bar shows.
		RawFileFormatCitationDocument _lastStatusBarDocument;

		// Set when the project's references change; the next citation refresh matches the entries again first.
		bool _projectReferencesChangePending;

		bool _eventsSuspended;
		bool _cancelBackgroundWorker;

		// Characters of context around the placeholder in the preview (ViewPreviewSmall/Default/Large).
		int _previewSize = 400;

		// The references listed under the preview for the selected entry, and the grid's rows built from them.
		FormatPublicationReferenceCollection _displayReferences;
		FormatPublicationDisplayCollection _displayCollection;

		// The reference that "EditShowReference" shows in the main window.
		Reference _activeReference;

		#endregion

		#region Constructors

		public FormatPublicationForm(ProjectShell projectShell) : this(projectShell, null, true) { }

		/// <param name="mruFile">A recently formatted document (or set of documents) to open at once.</param>
		/// <param name="showFileAddSelector">True to ask for the documents with the file dialog once the form shows.</param>
		public FormatPublicationForm(ProjectShell projectShell, IMruFile mruFile, bool showFileAddSelector) : base(projectShell)
		{
			InitializeComponent();

			_publication = new RawFileFormatPublication(Program.Engine);

			_displayReferences = new FormatPublicationReferenceCollection();
			_displayCollection = new FormatPublicationDisplayCollection(_displayReferences);
			_displayCollection.ListChanged += displayCollection_ListChanged;
			referenceGridBindingSource.DataSource = _displayCollection;

			// As in the TeX publication form: the file dialog opens from the timer, after the form has shown.
			if (showFileAddSelector)
			{
				startTimer.Start();
			}
			else if (mruFile != null)
			{
				_pendingMruFile = mruFile;
			}
		}

		IMruFile _pendingMruFile;

		#endregion

		#region Overrides

		protected override void OnLoad(EventArgs e)
		{
			mainTree.ImageList = TreeNodeIconManager.Instance.ImageList;

			Observe(true);

			RefreshCitationStyleList(Project.ProjectUserSettings.CitationStyle);
			UpdateMruList();
			UpdateFormatButton();
			UpdatePreview();

			base.OnLoad(e);

			if (_pendingMruFile != null)
			{
				var mruFile = _pendingMruFile;
				_pendingMruFile = null;
				AddFiles(mruFile);
			}
		}

		// The labels and buttons take their texts from ControlTexts, as the TeX publication form's do.
		public override void Localize()
		{
			ZenlaNia.Controls.LocalizationSupport.LocalizeControls(this, placeholdersLabel, previewLabel, referencesLabel, noReferencesFoundLabel, assignReferenceButton, citationStyleLabel, formatButton, cancelledButton);
			base.Localize();
		}

		/// <summary>
		/// Changes to the project's references since the last refresh are taken into the matches when the form is
		/// activated again.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			if (_projectReferencesChangePending && _publication.RawFileFormatCitationDocuments.Any())
			{
				_lastStatusBarDocument = null;
				RefreshCitationManagerAsync();
				UpdateTree();
				UpdatePreview();
				OnPublicationScanned();
			}
		}

		protected override void OnBeforeToolDropDown(BeforeToolDropdownEventArgs e)
		{
			if (e.Tool.Key == "ShowCitationStyleList")
			{
				// The known citation styles, the publication's own one checked.
				var list = (ListTool)toolbarsManager.Tools["CitationStyleList"];
				var wasEnabled = toolbarsManager.EventManager.AllEventsEnabled;
				toolbarsManager.EventManager.AllEventsEnabled = false;

				try
				{
					list.ListToolItems.Clear();

					foreach (var knownCitationStyle in Program.Engine.CitationStyleManager.KnownCitationStyles.OrderBy(style => style.Name))
					{
						var item = list.ListToolItems.Add(knownCitationStyle.Id.ToString(), knownCitationStyle.Name, _publication.CitationStyle != null && knownCitationStyle.Id == _publication.CitationStyle.Id);
						item.Tag = knownCitationStyle;
					}
				}
				finally
				{
					toolbarsManager.EventManager.AllEventsEnabled = wasEnabled;
				}
			}

			base.OnBeforeToolDropDown(e);
		}

		protected override void ChangeColorScheme(ColorScheme colorScheme)
		{
			helpBox.ChangeColorScheme(colorScheme);
			mainStatusBar.Appearance.BackColor = colorScheme.Dark;
			base.ChangeColorScheme(colorScheme);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds the chosen documents to the publication in the order given, scans each of them and remembers them in the
		/// list of recent documents.
		/// </summary>
		void AddFiles(params string[] fileNames)
		{
			if (fileNames == null || fileNames.Length == 0)
				return;

			UltraTreeNode lastNode = null;
			var added = new List<string>();

			foreach (var fileName in fileNames)
			{
				var node = ScanDocument(fileName, -1);
				if (node == null)
					continue;

				lastNode = node;
				added.Add(fileName);
			}

			if (added.Count == 1)
				Program.Settings.General.FormatPublicationMruFiles.AddFile(added[0]);
			else if (added.Count > 1)
				Program.Settings.General.FormatPublicationMruFiles.AddMultiFile(added.ToArray());

			UpdateMruList();

			if (lastNode != null)
			{
				mainTree.ActiveNode = lastNode;
				lastNode.Selected = true;
				OnPublicationScanned();
			}
		}

		/// <summary>
		/// Opens a recent document (or set of documents) again; files that no longer exist are dropped from the entry
		/// (and the entry from the list when none is left).
		/// </summary>
		void AddFiles(IMruFile mruFile)
		{
			try
			{
				Cursor = Cursors.WaitCursor;

				if (mruFile is Settings.MruSingleFile mruSingleFile)
				{
					if (!mruSingleFile.Exists)
					{
						Program.Settings.General.FormatPublicationMruFiles.Remove(mruSingleFile);
						UpdateMruList();
						MessageBox.Show(this, string.Format(Strings.MruSingleFileMissing, mruSingleFile.FileName), ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}

					AddFiles(mruSingleFile.FileName);
				}
				else if (mruFile is Settings.MruMultiFile mruMultiFile)
				{
					var existingFiles = mruMultiFile.Cast<Settings.MruSingleFile>().Where(file => file.Exists).Select(file => file.FileName).ToArray();

					if (existingFiles.Length == 0)
					{
						Program.Settings.General.FormatPublicationMruFiles.Remove(mruMultiFile);
						UpdateMruList();
						MessageBox.Show(this, Strings.MruMultiFileAllMissing, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}

					if (existingFiles.Length != mruMultiFile.Count)
					{
						Program.Settings.General.FormatPublicationMruFiles.Remove(mruMultiFile);
						MessageBox.Show(this, Strings.MruMultiFileSomeMissing, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}

					AddFiles(existingFiles);
				}
			}
			finally
			{
				((ListTool)toolbarsManager.Tools["RecentList"]).SelectedItemIndex = -1;
				UpdateFormatButton();
				Cursor = Cursors.Default;
				Activate();
			}
		}

		/// <summary>
		/// Makes the style the publication's one and refreshes the citations, the tree and the preview with it.
		/// </summary>
		void ChangeCitationStyle(CitationStyle citationStyle)
		{
			if (citationStyle == null)
				return;

			_publication.CitationStyle = citationStyle;

			CitationStyle_ChangeComplete(this, EventArgs.Empty);
		}

		/// <summary>
		/// After a scan or a change of an entry: the format button and the tools follow the publication's state.
		/// </summary>
		void OnPublicationScanned()
		{
			UpdateFormatButton();
			UpdateGui();
		}

		/// <summary>The project's references are watched while the form is open (see <see cref="OnActivated"/>).</summary>
		void Observe(bool start)
		{
			if (Project == null)
				return;

			if (start)
				Project.References.CollectionChanged += ProjectReferences_CollectionChanged;
			else
				Project.References.CollectionChanged -= ProjectReferences_CollectionChanged;
		}

		#endregion

		#region Event handlers

		void ProjectReferences_CollectionChanged(object sender, CollectionChangedEventArgs<Reference> e)
		{
			_projectReferencesChangePending = true;
		}

		void refreshCitationManagerBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			var worker = (BackgroundWorker)sender;

			if (_projectReferencesChangePending)
				_publication.RefreshReferenceMatches(Project.References);

			_publication.RefreshCitationManager(worker);
		}

		void refreshCitationManagerBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			formatBackgroundWorker_ProgressChanged(sender, e);
		}

		void refreshCitationManagerBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			formatBackgroundWorker_RunWorkerCompleted(sender, e);
		}

		/// <summary>
		/// A right click on the node that is already active opens the context menu of its kind (document, or placeholder
		/// and entry); the first right click on another node selects it.
		/// </summary>
		void mainTree_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;

			var node = mainTree.GetNodeFromPoint(e.X, e.Y);

			if (node == null)
			{
				toolbarsManager.ShowPopup("StandardContextMenu");
			}
			else if (node != mainTree.ActiveNode)
			{
				mainTree.ActiveNode = node;
				node.Selected = true;
			}
			else if (node.Tag is RawFileFormatCitationDocument)
			{
				toolbarsManager.ShowPopup("DocumentNodeContextMenu");
			}
			else
			{
				toolbarsManager.ShowPopup("PlaceholderNodeContextMenu");
			}
		}

		void previewEditor_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				toolbarsManager.ShowPopup("PreviewEditorContextMenu");
		}

		/// <summary>
		/// The user's check box on a found reference takes effect at once: the item takes the cell's value, and the
		/// collection reports the change (after the grid has finished its edit) to <see cref="displayCollection_ListChanged"/>,
		/// which makes it the entry's reference. Checks set by the form itself report nothing.
		/// </summary>
		void referenceGrid_CellChange(object sender, CellEventArgs e)
		{
			if (e.Cell.Column.Key != "Checked")
				return;

			var item = e.Cell.Row.ListObject as FormatPublicationDisplayItem;
			if (item == null)
				return;

			item.Checked = e.Cell.Value is bool && (bool)e.Cell.Value;
			BeginInvoke((MethodInvoker)(() => _displayCollection.OnItemCheckedChanged(item)));
		}

		void startTimer_Tick(object sender, EventArgs e)
		{
			startTimer.Stop();
			PerformCommand("FileAdd", null);
		}

		#endregion
	}

	/// <summary>The references listed for the selected placeholder entry.</summary>
	public class FormatPublicationReferenceCollection : NotificationCollection<Reference>
	{
		public void ReplaceBy(IEnumerable<Reference> references)
		{
			var list = references.ToList();

			SuspendNotification();
			try
			{
				Clear();
				AddRange(list);
			}
			finally
			{
				ResumeNotification();
			}
		}
	}

	/// <summary>
	/// The rows of the found-references grid: one item per listed reference (its short title), rebuilt whenever the list
	/// changes.
	/// </summary>
	public class FormatPublicationDisplayCollection : BindingList<FormatPublicationDisplayItem>
	{
		readonly FormatPublicationReferenceCollection _references;

		public FormatPublicationDisplayCollection() : this(new FormatPublicationReferenceCollection()) { }

		public FormatPublicationDisplayCollection(FormatPublicationReferenceCollection references)
		{
			_references = references;
			_references.CollectionChanged += (sender, e) => Rebuild();
		}

		static readonly PropertyDescriptor CheckedProperty = TypeDescriptor.GetProperties(typeof(FormatPublicationDisplayItem))[nameof(FormatPublicationDisplayItem.Checked)];

		/// <summary>Reports that the user checked or unchecked the item.</summary>
		public void OnItemCheckedChanged(FormatPublicationDisplayItem item)
		{
			var index = IndexOf(item);
			if (index >= 0)
				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index, CheckedProperty));
		}

		void Rebuild()
		{
			RaiseListChangedEvents = false;
			try
			{
				Clear();
				foreach (var reference in _references)
					Add(new FormatPublicationDisplayItem(reference, reference.ToString()));
			}
			finally
			{
				RaiseListChangedEvents = true;
				ResetBindings();
			}
		}
	}

	public class FormatPublicationDisplayItem
	{
		public FormatPublicationDisplayItem(Reference reference, string formattedReference)
		{
			Reference = reference;
			FormattedReference = formattedReference;
		}

		public bool Checked { get; set; }

		public string FormattedReference { get; }

		[Browsable(false)]
		public Reference Reference { get; }
	}
}
