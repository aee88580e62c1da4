/*
 * Shows either ReferenceData items by ShortTitle or HunterReference items by Title as checkboxes,
 * built when a list is assigned. Each check change is written back to the item's Checked flag, so
 * callers read the choice from the same objects, and the import button stays enabled only while
 * something is checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenlaNia.Garvetro.Picker.Hunters;
using ZenlaNia.Garvetro.Picker.Properties;

namespace ZenlaNia.Garvetro.Picker.Dialogs
{
	public partial class ImportDialog : FormBase
	{
		private List<ReferenceData> _references;
		private List<HunterReference> _hunterReferences = new List<HunterReference>();

		public ImportDialog()
		{
			Application.EnableVisualStyles();
			InitializeComponent();
		}

		internal List<ReferenceData> References
		{
			get { return _references; }
			set
			{
				// A null list is ignored: the previous list stays and no rows are added.
				if( value == null )
					return;

				_references = value;

				Init();
			}
		}

		internal List<HunterReference> HunterReference
		{
			get { return _hunterReferences; }
			set
			{
				_hunterReferences = value;

				// Init builds from _references whenever that is set, so hunter references appear
				// only if References was never given a list.
				Init();
			}
		}
		
		void Init()
		{
			recordsListView.BeginUpdate();
			// The header is hidden, so this column only sets the width of the title text: the list
			// width less 20.
			recordsListView.Columns.Add( "Title", recordsListView.Width - 20, HorizontalAlignment.Center );

			if( _references == null )
			{
				foreach( HunterReference hunterReference in _hunterReferences )
				{
					if( hunterReference == null )
						continue;

					ListViewItem listViewItem = new ListViewItem( hunterReference.Title );
					listViewItem.Tag = hunterReference;

					recordsListView.Items.Add( listViewItem ).Checked = true;
				}
			}
			else
			{
				foreach( ReferenceData data in _references )
				{
					if( data == null )
						continue;

					ListViewItem item = new ListViewItem( data.ShortTitle );
					item.Tag = data;

					recordsListView.Items.Add( item ).Checked = true;
				}
			}

			recordsListView.EndUpdate();
		}

		internal override void Localize()
		{
			Text = Resources.ImportDialog_Title;
			titleLabel.Text = Resources.ImportDialog_TitleLabel;
			selectAllLabel.Text = Resources.ImportDialog_Select_All;
			deselectAllLabel.Text = Resources.ImportDialog_Deselect_All;
			importButton.Text = Resources.ResultDialog_ImportButton;
			cancelButton.Text = Resources.CancelButton;
			
			base.Localize();
		}

		void recordsListView_ItemChecked( object sender, ItemCheckedEventArgs e )
		{
			// Tags hold the type of the list Init chose, which the same null test on _references
			// decides.
			if( _references == null )
				( (HunterReference)e.Item.Tag ).Checked = e.Item.Checked;
			else
				( (ReferenceData)e.Item.Tag ).Checked = e.Item.Checked;

			importButton.Enabled = recordsListView.CheckedItems.Count > 0;
		}

		private void selectAllLabel_Click( object sender, EventArgs e )
		{
			foreach( ListViewItem listViewItem in recordsListView.Items )
				listViewItem.Checked = true;
		}

		private void deselectAllLabel_Click( object sender, EventArgs e )
		{
			foreach( ListViewItem listViewItem in recordsListView.Items )
				listViewItem.Checked = false;
		}
	}
}
