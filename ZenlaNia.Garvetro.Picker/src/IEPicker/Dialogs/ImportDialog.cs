/*
 * Checkbox dialog that lists references for the user to pick before import. Assigning References
 * or HunterReference fills the list through Init, and each row is tagged with its object. Ticking
 * a row copies the state to that object's Checked flag, and the select and deselect labels tick or
 * untick every row through the same path. The import button is enabled only while at least one row
 * is ticked.
 */
namespace ZenlaNia.Garvetro.IEPicker.Dialogs
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;
  using ZenlaNia.Garvetro.IEPicker.Hunters;
  using ZenlaNia.Garvetro.IEPicker.Properties;

  [ComVisible(false)]
  internal partial class ImportDialog : FormBase
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of <see cref="ImportDialog"/>.
    /// </summary>
    public ImportDialog()
    {
      // Called before InitializeComponent so the controls it creates take visual styles.
      Application.EnableVisualStyles();
      InitializeComponent();
    }
    #endregion

    #region Private Members

    private List<ReferenceData> _references;

    #endregion

    #region Internal Properties

    /// <summary>
    /// Gets the References list
    /// </summary>
    internal List<ReferenceData> References
    {
      get
      { return _references; }
      set
      {
        // A null assignment is ignored, which keeps the previous list and rows.
        if (value == null) return;
        _references = value;
        Init();
      }
    }

    private List<HunterReference> _hunterReferences = new List<HunterReference>();

    internal List<HunterReference> HunterReference
    {
      get { return _hunterReferences; }
      set
      {
        _hunterReferences = value;
        Init();
      }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// A non-null _references takes precedence over _hunterReferences. Rows show ShortTitle or
    /// Title, null entries are skipped, and every row starts ticked. The column is 20 pixels
    /// narrower than the list, e.g. 498 at the designer width of 518.
    /// </summary>
    private void Init()
    {
      recordsListView.BeginUpdate();
      recordsListView.Columns.Add("Title", recordsListView.Width - 20, HorizontalAlignment.Center);

      if (_references == null)
      {
        foreach (var reference in _hunterReferences)
        {
          if (reference == null)
            continue;

          var item = new ListViewItem(reference.Title);
          item.Tag = reference;
          recordsListView.Items.Add(item).Checked = true;
        }
      }
      else
      {
        foreach (var reference in _references)
        {
          if (reference == null)
            continue;

          var item = new ListViewItem(reference.ShortTitle);
          item.Tag = reference;
          recordsListView.Items.Add(item).Checked = true;
        }
      }
      recordsListView.EndUpdate();
    }

    /// <summary>
    /// Replaces the designer's texts with resource strings; FormBase.OnLoad calls it after the
    /// fonts are set.
    /// </summary>
    internal override void Localize()
    {
      titleLabel.Text = Properties.Resources.ImportDialog_TitleLabel;
      selectAllLabel.Text = Properties.Resources.Select_All;
      deselectAllLabel.Text = Properties.Resources.Deselect_All;
      importButton.Text = Properties.Resources.Import;
      cancelButton.Text = Properties.Resources.Cancel;
      base.Localize();
    }
    #endregion

    #region Event Handlers

    private void recordsListView_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
      // Uses the same _references test as Init, so the cast matches the tag type that Init stored.
      if(_references == null)
        ((HunterReference) e.Item.Tag).Checked = e.Item.Checked;
      else
      ((ReferenceData) e.Item.Tag).Checked = e.Item.Checked;

      // Runs on every tick change, including those made by the select and deselect labels.
      importButton.Enabled = recordsListView.CheckedItems.Count > 0;
    }

    private void selectAllLabel_Click(object sender, EventArgs e)
    {
      foreach (ListViewItem item in recordsListView.Items)
      {
        item.Checked = true;
      }
    }

    private void deselectAllLabel_Click(object sender, EventArgs e)
    {
      foreach (ListViewItem item in recordsListView.Items)
      {
        item.Checked = false;
      }
    }

    #endregion
  }
}
