using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The references of an import, before they go into the project: the user checks references in the list, then accepts
	/// or rejects the import. Accepting asks (<see cref="AcceptImportDialog"/>) whether all or only the checked references
	/// are taken, with or without their keywords and locations, and copies those into the project; rejecting adds none.
	/// </summary>
	public class ImportForm : ProjectShellForm
	{
		readonly List<Reference> _importedReferences;

		private System.Windows.Forms.CheckedListBox referencesListBox;
		private ZenlaNia.Controls.Button acceptButton;
		private ZenlaNia.Controls.Button rejectButton;

		/// <param name="importedReferences">The references that the import made (in a project of the import's own).</param>
		public ImportForm(ProjectShell projectShell, IEnumerable<Reference> importedReferences) : base(projectShell)
		{
			InitializeComponent();
			_importedReferences = importedReferences.ToList();
			foreach (var reference in _importedReferences)
				referencesListBox.Items.Add(reference);
		}

		/// <summary>All references of the import.</summary>
		public List<Reference> GetImportedReferences() => _importedReferences.ToList();

		/// <summary>The references that the user checked in the list.</summary>
		public List<Reference> GetCheckedReferences() => referencesListBox.CheckedItems.Cast<Reference>().ToList();

		void acceptButton_Click(object sender, EventArgs e)
		{
			var hasKeywords = _importedReferences.Any(reference => reference.Keywords.Count > 0);
			var hasLocations = _importedReferences.Any(reference => reference.Locations.Count > 0);
			using (var dialog = new AcceptImportDialog(this, hasKeywords, hasLocations))
			{
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;

				ClonePool.Reset();
				try
				{
					// A contribution comes with its book (copied once in this run, before it), which stays its parent reference.
					foreach (var reference in dialog.References.SelectMany(item => new[] { item.ParentReference, item }).Where(item => item != null).Distinct())
					{
						var copy = reference.Clone(Project, new GarvetroEntityCloneOptions());
						if (dialog.RemoveKeywords) copy.Keywords.Clear();
						if (dialog.RemoveLocations) copy.Locations.Clear();
						if (reference.ParentReference != null) copy.ParentReference = reference.ParentReference.Clone(Project, new GarvetroEntityCloneOptions());
						Project.References.Add(copy);
					}
				}
				finally
				{
					ClonePool.Reset();
				}
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		public override void Localize()
		{
			ZenlaNia.Controls.LocalizationSupport.LocalizeControls(this, acceptButton, rejectButton);
			base.Localize();
		}

		void rejectButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		[System.CodeDom.Compiler.GeneratedCode("Windows Forms Designer", "2010")]
		private void InitializeComponent()
		{
			this.referencesListBox = new System.Windows.Forms.CheckedListBox();
			this.acceptButton = new ZenlaNia.Controls.Button();
			this.rejectButton = new ZenlaNia.Controls.Button();
			this.SuspendLayout();
			// 
			// referencesListBox
			// 
			this.referencesListBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.referencesListBox.CheckOnClick = true;
			this.referencesListBox.Location = new System.Drawing.Point(12, 12);
			this.referencesListBox.Name = "referencesListBox";
			this.referencesListBox.Size = new System.Drawing.Size(460, 300);
			this.referencesListBox.TabIndex = 0;
			// 
			// acceptButton
			// 
			this.acceptButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.acceptButton.Location = new System.Drawing.Point(296, 326);
			this.acceptButton.Name = "acceptButton";
			this.acceptButton.Size = new System.Drawing.Size(85, 23);
			this.acceptButton.TabIndex = 1;
			this.acceptButton.Text = "Übernehmen";
			this.acceptButton.Click += new System.EventHandler(this.acceptButton_Click);
			// 
			// rejectButton
			// 
			this.rejectButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.rejectButton.Location = new System.Drawing.Point(387, 326);
			this.rejectButton.Name = "rejectButton";
			this.rejectButton.Size = new System.Drawing.Size(85, 23);
			this.rejectButton.TabIndex = 2;
			this.rejectButton.Text = "Verwerfen";
			this.rejectButton.Click += new System.EventHandler(this.rejectButton_Click);
			// 
			// ImportForm
			// 
			this.ClientSize = new System.Drawing.Size(484, 361);
			this.Controls.Add(this.referencesListBox);
			this.Controls.Add(this.acceptButton);
			this.Controls.Add(this.rejectButton);
			this.Name = "ImportForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import";
			this.ResumeLayout(false);
		}
	}
}
