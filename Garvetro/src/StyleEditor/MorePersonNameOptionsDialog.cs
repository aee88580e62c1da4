/*
 * A modal dialog that edits how the last person name in a list is formatted, and which separator
 * and style are used when exactly two persons are present. The caller passes a
 * MorePersonNameOptionsTransport to the constructor, which only stores it. OnLoad fills the enum
 * lists and then copies the transport values into the controls. Afterwards the caller reads Result
 * to get a new transport built from the controls. The three font style editors share two drop-down
 * handlers, which keep each editor's SelectedItem and Text in step.
 */
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Shell.Properties;
using ZenlaNia.Garvetro.Styles;
using ZenlaNia.Collections;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using ZenlaNia.Resources;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell.StyleEditor
{
  /// <summary>
  /// A FormBase dialog whose constructor passes the owner form to the base. Localize and
  /// LocalizeFormText replace the designer captions with localized text.
  /// </summary>
  public class MorePersonNameOptionsDialog : FormBase
  {
    #region Variables

    /// <summary>
    /// Set once by the constructor and read only by Initialize; Result never writes back to it.
    /// </summary>
    MorePersonNameOptionsTransport _transport;

    #endregion

    #region Overrides

    protected override void OnLoad(EventArgs e)
    {
      Icon = Properties.Resources.App3;
      // The lists must be filled before Initialize runs, because Initialize assigns SelectedItem
      // from the transport values and a selection can only match an item that is already in the
      // list.
      lastPersonPersonNameOrderEditor.SetListItemsFromEnum(typeof(PersonNameOrder));
      // The first and middle name format editors both list the NameFormat enum, so they offer the
      // same items.
      lastPersonFirstNameFormatEditor.SetListItemsFromEnum(typeof(NameFormat));
      lastPersonMiddleNameFormatEditor.SetListItemsFromEnum(typeof(NameFormat));
      lastPersonMiddleNameUsageEditor.SetListItemsFromEnum(typeof(MiddleNameUsage));

      // Initialize runs before base.OnLoad, so the controls already show the transport values when
      // the base load logic runs.
      Initialize();

      base.OnLoad(e);
    }

    /// <summary>
    /// The transport is only stored here. Controls are filled from it in OnLoad, after the enum
    /// lists exist.
    /// </summary>
    internal MorePersonNameOptionsDialog(Form dialogOwner, MorePersonNameOptionsTransport transport) : base(dialogOwner)
    {
      // The control fields are created here, so every other member that touches a control depends
      // on this call running first.
      InitializeComponent();
      _transport = transport;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Read this only after OnLoad has filled the editors and selected their items. Before that the
    /// enum editors have no selection for the casts below to convert.
    /// </summary>
    internal MorePersonNameOptionsTransport Result
    {
      get
      {
        // Each read builds a new transport from the controls and leaves _transport untouched, so
        // the values passed in stay as they were when the dialog is cancelled. Every editor must
        // hold a selection: casting a null SelectedItem to an enum throws.
        return new MorePersonNameOptionsTransport
        {
          UseDifferentFormatForLastPerson = useDifferentFormatForLastPersonCheckBox.Checked,
          LastPersonPersonNameOrder = (PersonNameOrder)lastPersonPersonNameOrderEditor.SelectedItem,
          LastPersonFirstNameFormat = (NameFormat)lastPersonFirstNameFormatEditor.SelectedItem,
          LastPersonMiddleNameFormat = (NameFormat)lastPersonMiddleNameFormatEditor.SelectedItem,
          LastPersonMiddleNameUsage = (MiddleNameUsage)lastPersonMiddleNameUsageEditor.SelectedItem,
          LastPersonFirstAndMiddleNameFontStyle = (FontStyle)lastPersonFirstAndMiddleNameFontStyleEditor.SelectedItem,
          LastPersonLastNameFontStyle = (FontStyle)lastPersonLastNameFontStyleEditor.SelectedItem,
          UseDifferentLastPersonSeparatorIfExactlyTwoPersons = useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox.Checked,
          LastPersonSeparatorIfExactlyTwoPersons = lastPersonSeparatorIfExactlyTwoPersonsEditor.Text,
          LastPersonSeparatorIfExactlyTwoPersonsFontStyle = (FontStyle)lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.SelectedItem,
        };
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copies every transport value into its control. The separator text is assigned directly, so a
    /// null separator leaves the editor empty.
    /// </summary>
    void Initialize()
    {
      useDifferentFormatForLastPersonCheckBox.Checked = _transport.UseDifferentFormatForLastPerson;

      lastPersonPersonNameOrderEditor.SelectedItem = _transport.LastPersonPersonNameOrder;
      lastPersonFirstNameFormatEditor.SelectedItem = _transport.LastPersonFirstNameFormat;
      lastPersonMiddleNameFormatEditor.SelectedItem = _transport.LastPersonMiddleNameFormat;
      lastPersonMiddleNameUsageEditor.SelectedItem = _transport.LastPersonMiddleNameUsage;

      lastPersonFirstAndMiddleNameFontStyleEditor.SelectedItem = _transport.LastPersonFirstAndMiddleNameFontStyle;
      // The font style editors open a drop-down form instead of a list, so the displayed text is
      // set separately from SelectedItem; setting only one would leave the box showing a different
      // style from the one stored.
      lastPersonFirstAndMiddleNameFontStyleEditor.Text = ResourceHelper.GetEnumName(_transport.LastPersonFirstAndMiddleNameFontStyle);

      lastPersonLastNameFontStyleEditor.SelectedItem = _transport.LastPersonLastNameFontStyle;
      lastPersonLastNameFontStyleEditor.Text = ResourceHelper.GetEnumName(_transport.LastPersonLastNameFontStyle);

      useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox.Checked = _transport.UseDifferentLastPersonSeparatorIfExactlyTwoPersons;
      lastPersonSeparatorIfExactlyTwoPersonsEditor.Text = _transport.LastPersonSeparatorIfExactlyTwoPersons;
      lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.SelectedItem = _transport.LastPersonSeparatorIfExactlyTwoPersonsFontStyle;
      lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.Text = ResourceHelper.GetEnumName(_transport.LastPersonSeparatorIfExactlyTwoPersonsFontStyle);
    }

    #endregion

    #region Localization

    public override void Localize()
    {
      // Controls listed here get localized text, which replaces the designer's default captions.
      LocalizationSupport.LocalizeControls(this, okButton,
                                                 cancelledButton,
                                                 lastPersonPersonNameOrderLabel,
                                                 lastPersonFirstNameFormatLabel,
                                                 lastPersonMiddleNameFormatLabel,
                                                 lastPersonMiddleNameUsageLabel,
                                                 lastPersonFirstAndMiddleNameFontStyleLabel,
                                                 lastPersonLastNameFontStyleLabel,
                                                 lastPersonSeparatorIfExactlyTwoPersonsLabel,
                                                 lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel,
                                                 lastPersonGroupBox,
                                                 differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox,
                                                 useDifferentFormatForLastPersonCheckBox,
                                                 useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox);
      base.Localize();
    }

    public override void LocalizeFormText()
    {
      // The form caption is set before the base call, like the control texts in Localize.
      Text = FormTexts.MorePersonNameOptionsDialog;
      base.LocalizeFormText();
    }


    #endregion

    #region Designer
    /// <summary>
    /// This handler is shared by all three font style editors, so the editor is taken from sender.
    /// A new drop-down form is created on each open and starts from that editor's current style.
    /// </summary>
    private void fontStyleEditor_InitializeCustomDropDownForm(object sender, DropDownCustomFormInitializingEventArgs e)
    {
      // The three font style editors created in InitializeComponent are the only controls wired to
      // this handler, so the cast to TextEditor holds for them.
      var fontStyleEditor = (TextEditor)sender;

      // Reads the editor's SelectedItem, which Initialize or an earlier confirmed drop-down has
      // set. Without that value, the cast to FontStyle fails.
      e.DropDownCustomForm = new FontStyleDropDownForm((FontStyle)fontStyleEditor.SelectedItem);
      // Gives the drop-down the dialog's own ColorScheme so it matches the dialog's colors.
      e.DropDownCustomForm.ColorScheme = ColorScheme;
    }
    private void fontStyleEditor_CloseCustomDropDownForm(object sender, DropDownCustomFormClosingEventArgs e)
    {
      // Only a confirmed drop-down changes the style; any other result keeps the previous value.
      if (e.DropDownCustomForm.DialogResult != DialogResult.OK)
        return;

      var fontStyleEditor = (TextEditor)sender;
      // The cast is valid because the initialize handler always creates a FontStyleDropDownForm
      // for these editors.
      var mode = ((FontStyleDropDownForm)e.DropDownCustomForm).FontStyle;

      // Text must be set together with SelectedItem, as in Initialize, so that the box and the
      // stored value agree.
      fontStyleEditor.SelectedItem = mode;
      fontStyleEditor.Text = ResourceHelper.GetEnumName(mode);
    }

    /// <summary>
    /// Docked to fill the client area, it hosts both group boxes and both buttons, so the form
    /// itself holds only this panel.
    /// </summary>
    private System.Windows.Forms.Panel redrawPanel;
    private ZenlaNia.Controls.TextEditor lastPersonSeparatorIfExactlyTwoPersonsEditor;
    private ZenlaNia.Controls.Label lastPersonSeparatorIfExactlyTwoPersonsLabel;
    private ZenlaNia.Controls.CheckBox useDifferentFormatForLastPersonCheckBox;
    private ZenlaNia.Controls.Label lastPersonMiddleNameUsageLabel;
    private ZenlaNia.Controls.TextEditor lastPersonMiddleNameUsageEditor;
    private ZenlaNia.Controls.Label lastPersonFirstNameFormatLabel;
    private ZenlaNia.Controls.Label lastPersonMiddleNameFormatLabel;
    private ZenlaNia.Controls.TextEditor lastPersonPersonNameOrderEditor;
    private ZenlaNia.Controls.TextEditor lastPersonFirstNameFormatEditor;
    private ZenlaNia.Controls.TextEditor lastPersonMiddleNameFormatEditor;
    private ZenlaNia.Controls.Label lastPersonPersonNameOrderLabel;
    private ZenlaNia.Controls.CheckBox useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox;
    private ZenlaNia.Controls.Button cancelledButton;
    /// <summary>
    /// The OK and cancel buttons carry DialogResult.OK and DialogResult.Cancel and are set as the
    /// form's AcceptButton and CancelButton. Enter and Esc therefore close the dialog with those
    /// results.
    /// </summary>
    private ZenlaNia.Controls.Button okButton;
    private ZenlaNia.Controls.GroupBox differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox;
    private ZenlaNia.Controls.GroupBox lastPersonGroupBox;
    /// <summary>
    /// These three editors are read-only, use the DropDownForm style, and subscribe to both shared
    /// font style handlers. A style can only be chosen through the drop-down form, not typed.
    /// </summary>
    private ZenlaNia.Controls.TextEditor lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor;
    private ZenlaNia.Controls.TextEditor lastPersonLastNameFontStyleEditor;
    private ZenlaNia.Controls.TextEditor lastPersonFirstAndMiddleNameFontStyleEditor;
    private ZenlaNia.Controls.Label lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel;
    private ZenlaNia.Controls.Label lastPersonLastNameFontStyleLabel;
    private ZenlaNia.Controls.Label lastPersonFirstAndMiddleNameFontStyleLabel;

    /// <summary>
    /// Layout is suspended and the group boxes get BeginInit before any child is added or
    /// positioned. EndInit, ResumeLayout and PerformLayout run at the end, so the layout is
    /// calculated once with every control in place.
    /// </summary>
    private void InitializeComponent()
    {
      redrawPanel = new System.Windows.Forms.Panel();
      differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox = new ZenlaNia.Controls.GroupBox();
      lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor = new ZenlaNia.Controls.TextEditor();
      useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox = new ZenlaNia.Controls.CheckBox();
      lastPersonSeparatorIfExactlyTwoPersonsEditor = new ZenlaNia.Controls.TextEditor();
      lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel = new ZenlaNia.Controls.Label();
      lastPersonSeparatorIfExactlyTwoPersonsLabel = new ZenlaNia.Controls.Label();
      lastPersonGroupBox = new ZenlaNia.Controls.GroupBox();
      lastPersonLastNameFontStyleEditor = new ZenlaNia.Controls.TextEditor();
      lastPersonFirstAndMiddleNameFontStyleEditor = new ZenlaNia.Controls.TextEditor();
      useDifferentFormatForLastPersonCheckBox = new ZenlaNia.Controls.CheckBox();
      lastPersonLastNameFontStyleLabel = new ZenlaNia.Controls.Label();
      lastPersonFirstAndMiddleNameFontStyleLabel = new ZenlaNia.Controls.Label();
      lastPersonMiddleNameUsageLabel = new ZenlaNia.Controls.Label();
      lastPersonPersonNameOrderLabel = new ZenlaNia.Controls.Label();
      lastPersonMiddleNameUsageEditor = new ZenlaNia.Controls.TextEditor();
      lastPersonMiddleNameFormatEditor = new ZenlaNia.Controls.TextEditor();
      lastPersonFirstNameFormatLabel = new ZenlaNia.Controls.Label();
      lastPersonFirstNameFormatEditor = new ZenlaNia.Controls.TextEditor();
      lastPersonMiddleNameFormatLabel = new ZenlaNia.Controls.Label();
      lastPersonPersonNameOrderEditor = new ZenlaNia.Controls.TextEditor();
      cancelledButton = new ZenlaNia.Controls.Button();
      okButton = new ZenlaNia.Controls.Button();
      redrawPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox)).BeginInit();
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.lastPersonGroupBox)).BeginInit();
      this.lastPersonGroupBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // redrawPanel
      // 
      redrawPanel.Controls.Add(this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox);
      redrawPanel.Controls.Add(this.lastPersonGroupBox);
      redrawPanel.Controls.Add(cancelledButton);
      redrawPanel.Controls.Add(okButton);
      redrawPanel.Cursor = System.Windows.Forms.Cursors.Default;
      redrawPanel.Dock = DockStyle.Fill;
      redrawPanel.Location = new System.Drawing.Point(0, 0);
      redrawPanel.Name = "redrawPanel";
      redrawPanel.Size = new System.Drawing.Size(550, 355);
      redrawPanel.TabIndex = 0;
      // 
      // differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox
      // 
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.Controls.Add(this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor);
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.Controls.Add(this.useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox);
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.Controls.Add(this.lastPersonSeparatorIfExactlyTwoPersonsEditor);
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.Controls.Add(this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel);
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.Controls.Add(this.lastPersonSeparatorIfExactlyTwoPersonsLabel);
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.Location = new System.Drawing.Point(10, 210);
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.Margin = new System.Windows.Forms.Padding(10);
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.Name = "differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox";
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.Size = new System.Drawing.Size(529, 103);
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.TabIndex = 1;
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.Text = "Abweichendes Trennzeichen bei genau 2 Personen";
      // 
      // lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor
      // 
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.AllowContextMenu = false;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.AllowCut = false;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.AllowPaste = false;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.AllowUndo = false;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.AllowZoom = false;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.DropDownStyle = ZenlaNia.Controls.DropDownStyle.DropDownForm;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.Location = new System.Drawing.Point(209, 70);
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.Name = "lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor";
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.ReadOnly = true;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.DropDownList;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.Size = new System.Drawing.Size(280, 21);
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.TabIndex = 4;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.CloseDropDownCustomForm += new DropDownCustomFormClosingEventHandler(fontStyleEditor_CloseCustomDropDownForm);
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleEditor.InitializeDropDownCustomForm += new DropDownCustomFormInitializingEventHandler(fontStyleEditor_InitializeCustomDropDownForm);
      // 
      // useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox
      // 
      this.useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox.AutoSize = true;
      this.useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox.Location = new System.Drawing.Point(10, 25);
      this.useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox.Name = "useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox";
      this.useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox.Size = new System.Drawing.Size(488, 19);
      this.useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox.TabIndex = 0;
      this.useDifferentLastPersonSeparatorIfExactlyTwoPersonsCheckBox.Text = "Abweichendes Trennzeichen verwenden, wenn die Gesamtzahl der Personen genau 2 ist" +
    "";
      // 
      // lastPersonSeparatorIfExactlyTwoPersonsEditor
      // 
      this.lastPersonSeparatorIfExactlyTwoPersonsEditor.Cursor = System.Windows.Forms.Cursors.IBeam;
      this.lastPersonSeparatorIfExactlyTwoPersonsEditor.Location = new System.Drawing.Point(209, 50);
      this.lastPersonSeparatorIfExactlyTwoPersonsEditor.MaxLength = 100;
      this.lastPersonSeparatorIfExactlyTwoPersonsEditor.Name = "lastPersonSeparatorIfExactlyTwoPersonsEditor";
      this.lastPersonSeparatorIfExactlyTwoPersonsEditor.Size = new System.Drawing.Size(280, 21);
      this.lastPersonSeparatorIfExactlyTwoPersonsEditor.TabIndex = 2;
      // 
      // lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel
      // 
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel.Location = new System.Drawing.Point(10, 73);
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel.Name = "lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel";
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel.Size = new System.Drawing.Size(26, 15);
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel.TabIndex = 3;
      this.lastPersonSeparatorIfExactlyTwoPersonsFontStyleLabel.Text = "Stil:";
      // 
      // lastPersonSeparatorIfExactlyTwoPersonsLabel
      // 
      this.lastPersonSeparatorIfExactlyTwoPersonsLabel.Location = new System.Drawing.Point(10, 53);
      this.lastPersonSeparatorIfExactlyTwoPersonsLabel.Name = "lastPersonSeparatorIfExactlyTwoPersonsLabel";
      this.lastPersonSeparatorIfExactlyTwoPersonsLabel.Size = new System.Drawing.Size(81, 15);
      this.lastPersonSeparatorIfExactlyTwoPersonsLabel.TabIndex = 1;
      this.lastPersonSeparatorIfExactlyTwoPersonsLabel.Text = "Trennzeichen:";
      // 
      // lastPersonGroupBox
      // 
      this.lastPersonGroupBox.Controls.Add(this.lastPersonLastNameFontStyleEditor);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonFirstAndMiddleNameFontStyleEditor);
      this.lastPersonGroupBox.Controls.Add(this.useDifferentFormatForLastPersonCheckBox);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonLastNameFontStyleLabel);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonFirstAndMiddleNameFontStyleLabel);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonMiddleNameUsageLabel);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonPersonNameOrderLabel);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonMiddleNameUsageEditor);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonMiddleNameFormatEditor);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonFirstNameFormatLabel);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonFirstNameFormatEditor);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonMiddleNameFormatLabel);
      this.lastPersonGroupBox.Controls.Add(this.lastPersonPersonNameOrderEditor);
      this.lastPersonGroupBox.Location = new System.Drawing.Point(10, 10);
      this.lastPersonGroupBox.Margin = new System.Windows.Forms.Padding(10);
      this.lastPersonGroupBox.Name = "lastPersonGroupBox";
      this.lastPersonGroupBox.Size = new System.Drawing.Size(529, 183);
      this.lastPersonGroupBox.TabIndex = 0;
      this.lastPersonGroupBox.Text = "Letzter Personenname";
      // 
      // lastPersonLastNameFontStyleEditor
      // 
      this.lastPersonLastNameFontStyleEditor.AllowContextMenu = false;
      this.lastPersonLastNameFontStyleEditor.AllowCut = false;
      this.lastPersonLastNameFontStyleEditor.AllowPaste = false;
      this.lastPersonLastNameFontStyleEditor.AllowUndo = false;
      this.lastPersonLastNameFontStyleEditor.AllowZoom = false;
      this.lastPersonLastNameFontStyleEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.lastPersonLastNameFontStyleEditor.DropDownStyle = ZenlaNia.Controls.DropDownStyle.DropDownForm;
      this.lastPersonLastNameFontStyleEditor.Location = new System.Drawing.Point(209, 130);
      this.lastPersonLastNameFontStyleEditor.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
      this.lastPersonLastNameFontStyleEditor.Name = "lastPersonLastNameFontStyleEditor";
      this.lastPersonLastNameFontStyleEditor.ReadOnly = true;
      this.lastPersonLastNameFontStyleEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.DropDownList;
      this.lastPersonLastNameFontStyleEditor.Size = new System.Drawing.Size(280, 21);
      this.lastPersonLastNameFontStyleEditor.TabIndex = 10;
      this.lastPersonLastNameFontStyleEditor.CloseDropDownCustomForm += new DropDownCustomFormClosingEventHandler(fontStyleEditor_CloseCustomDropDownForm);
      this.lastPersonLastNameFontStyleEditor.InitializeDropDownCustomForm += new DropDownCustomFormInitializingEventHandler(fontStyleEditor_InitializeCustomDropDownForm);
      // 
      // lastPersonFirstAndMiddleNameFontStyleEditor
      // 
      this.lastPersonFirstAndMiddleNameFontStyleEditor.AllowContextMenu = false;
      this.lastPersonFirstAndMiddleNameFontStyleEditor.AllowCut = false;
      this.lastPersonFirstAndMiddleNameFontStyleEditor.AllowPaste = false;
      this.lastPersonFirstAndMiddleNameFontStyleEditor.AllowUndo = false;
      this.lastPersonFirstAndMiddleNameFontStyleEditor.AllowZoom = false;
      this.lastPersonFirstAndMiddleNameFontStyleEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.lastPersonFirstAndMiddleNameFontStyleEditor.DropDownStyle = ZenlaNia.Controls.DropDownStyle.DropDownForm;
      this.lastPersonFirstAndMiddleNameFontStyleEditor.Location = new System.Drawing.Point(209, 150);
      this.lastPersonFirstAndMiddleNameFontStyleEditor.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
      this.lastPersonFirstAndMiddleNameFontStyleEditor.Name = "lastPersonFirstAndMiddleNameFontStyleEditor";
      this.lastPersonFirstAndMiddleNameFontStyleEditor.ReadOnly = true;
      this.lastPersonFirstAndMiddleNameFontStyleEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.DropDownList;
      this.lastPersonFirstAndMiddleNameFontStyleEditor.Size = new System.Drawing.Size(280, 21);
      this.lastPersonFirstAndMiddleNameFontStyleEditor.TabIndex = 12;
      this.lastPersonFirstAndMiddleNameFontStyleEditor.CloseDropDownCustomForm += new DropDownCustomFormClosingEventHandler(fontStyleEditor_CloseCustomDropDownForm);
      this.lastPersonFirstAndMiddleNameFontStyleEditor.InitializeDropDownCustomForm += new DropDownCustomFormInitializingEventHandler(fontStyleEditor_InitializeCustomDropDownForm);
      // 
      // useDifferentFormatForLastPersonCheckBox
      // 
      this.useDifferentFormatForLastPersonCheckBox.AutoSize = true;
      this.useDifferentFormatForLastPersonCheckBox.Location = new System.Drawing.Point(10, 25);
      this.useDifferentFormatForLastPersonCheckBox.Name = "useDifferentFormatForLastPersonCheckBox";
      this.useDifferentFormatForLastPersonCheckBox.Size = new System.Drawing.Size(450, 19);
      this.useDifferentFormatForLastPersonCheckBox.TabIndex = 0;
      this.useDifferentFormatForLastPersonCheckBox.Text = "Letzten Personennamen abweichend formatieren (wenn mindestens 2 Personen)";
      // 
      // lastPersonLastNameFontStyleLabel
      // 
      this.lastPersonLastNameFontStyleLabel.Location = new System.Drawing.Point(10, 133);
      this.lastPersonLastNameFontStyleLabel.Name = "lastPersonLastNameFontStyleLabel";
      this.lastPersonLastNameFontStyleLabel.Size = new System.Drawing.Size(112, 15);
      this.lastPersonLastNameFontStyleLabel.TabIndex = 9;
      this.lastPersonLastNameFontStyleLabel.Text = "Stil für Nachnamen:";
      // 
      // lastPersonFirstAndMiddleNameFontStyleLabel
      // 
      this.lastPersonFirstAndMiddleNameFontStyleLabel.Location = new System.Drawing.Point(10, 153);
      this.lastPersonFirstAndMiddleNameFontStyleLabel.Name = "lastPersonFirstAndMiddleNameFontStyleLabel";
      this.lastPersonFirstAndMiddleNameFontStyleLabel.Size = new System.Drawing.Size(165, 15);
      this.lastPersonFirstAndMiddleNameFontStyleLabel.TabIndex = 11;
      this.lastPersonFirstAndMiddleNameFontStyleLabel.Text = "Stil für Vor- und Mittelnamen:";
      // 
      // lastPersonMiddleNameUsageLabel
      // 
      this.lastPersonMiddleNameUsageLabel.Location = new System.Drawing.Point(10, 113);
      this.lastPersonMiddleNameUsageLabel.Name = "lastPersonMiddleNameUsageLabel";
      this.lastPersonMiddleNameUsageLabel.Size = new System.Drawing.Size(150, 15);
      this.lastPersonMiddleNameUsageLabel.TabIndex = 7;
      this.lastPersonMiddleNameUsageLabel.Text = "Mittelnamen-Verwendung:";
      // 
      // lastPersonPersonNameOrderLabel
      // 
      this.lastPersonPersonNameOrderLabel.Location = new System.Drawing.Point(10, 53);
      this.lastPersonPersonNameOrderLabel.Name = "lastPersonPersonNameOrderLabel";
      this.lastPersonPersonNameOrderLabel.Size = new System.Drawing.Size(73, 15);
      this.lastPersonPersonNameOrderLabel.TabIndex = 1;
      this.lastPersonPersonNameOrderLabel.Text = "Reihenfolge:";
      // 
      // lastPersonMiddleNameUsageEditor
      // 
      this.lastPersonMiddleNameUsageEditor.AllowCut = false;
      this.lastPersonMiddleNameUsageEditor.AllowPaste = false;
      this.lastPersonMiddleNameUsageEditor.AllowUndo = false;
      this.lastPersonMiddleNameUsageEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.lastPersonMiddleNameUsageEditor.DropDownAutoWidth = false;
      this.lastPersonMiddleNameUsageEditor.DropDownStyle = ZenlaNia.Controls.DropDownStyle.DropDown;
      this.lastPersonMiddleNameUsageEditor.Location = new System.Drawing.Point(209, 110);
      this.lastPersonMiddleNameUsageEditor.Name = "lastPersonMiddleNameUsageEditor";
      this.lastPersonMiddleNameUsageEditor.ReadOnly = true;
      this.lastPersonMiddleNameUsageEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.DropDownList;
      this.lastPersonMiddleNameUsageEditor.Size = new System.Drawing.Size(280, 21);
      this.lastPersonMiddleNameUsageEditor.TabIndex = 8;
      // 
      // lastPersonMiddleNameFormatEditor
      // 
      this.lastPersonMiddleNameFormatEditor.AllowCut = false;
      this.lastPersonMiddleNameFormatEditor.AllowPaste = false;
      this.lastPersonMiddleNameFormatEditor.AllowUndo = false;
      this.lastPersonMiddleNameFormatEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.lastPersonMiddleNameFormatEditor.DropDownAutoWidth = false;
      this.lastPersonMiddleNameFormatEditor.DropDownStyle = ZenlaNia.Controls.DropDownStyle.DropDown;
      this.lastPersonMiddleNameFormatEditor.Location = new System.Drawing.Point(209, 90);
      this.lastPersonMiddleNameFormatEditor.Name = "lastPersonMiddleNameFormatEditor";
      this.lastPersonMiddleNameFormatEditor.ReadOnly = true;
      this.lastPersonMiddleNameFormatEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.DropDownList;
      this.lastPersonMiddleNameFormatEditor.Size = new System.Drawing.Size(280, 21);
      this.lastPersonMiddleNameFormatEditor.TabIndex = 6;
      // 
      // lastPersonFirstNameFormatLabel
      // 
      this.lastPersonFirstNameFormatLabel.Location = new System.Drawing.Point(10, 73);
      this.lastPersonFirstNameFormatLabel.Name = "lastPersonFirstNameFormatLabel";
      this.lastPersonFirstNameFormatLabel.Size = new System.Drawing.Size(108, 15);
      this.lastPersonFirstNameFormatLabel.TabIndex = 3;
      this.lastPersonFirstNameFormatLabel.Text = "Vornamen-Format:";
      // 
      // lastPersonFirstNameFormatEditor
      // 
      this.lastPersonFirstNameFormatEditor.AllowCut = false;
      this.lastPersonFirstNameFormatEditor.AllowPaste = false;
      this.lastPersonFirstNameFormatEditor.AllowUndo = false;
      this.lastPersonFirstNameFormatEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.lastPersonFirstNameFormatEditor.DropDownAutoWidth = false;
      this.lastPersonFirstNameFormatEditor.DropDownStyle = ZenlaNia.Controls.DropDownStyle.DropDown;
      this.lastPersonFirstNameFormatEditor.Location = new System.Drawing.Point(209, 70);
      this.lastPersonFirstNameFormatEditor.MaxLength = 10;
      this.lastPersonFirstNameFormatEditor.Name = "lastPersonFirstNameFormatEditor";
      this.lastPersonFirstNameFormatEditor.ReadOnly = true;
      this.lastPersonFirstNameFormatEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.DropDownList;
      this.lastPersonFirstNameFormatEditor.Size = new System.Drawing.Size(280, 21);
      this.lastPersonFirstNameFormatEditor.TabIndex = 4;
      // 
      // lastPersonMiddleNameFormatLabel
      // 
      this.lastPersonMiddleNameFormatLabel.Location = new System.Drawing.Point(10, 93);
      this.lastPersonMiddleNameFormatLabel.Name = "lastPersonMiddleNameFormatLabel";
      this.lastPersonMiddleNameFormatLabel.Size = new System.Drawing.Size(121, 15);
      this.lastPersonMiddleNameFormatLabel.TabIndex = 5;
      this.lastPersonMiddleNameFormatLabel.Text = "Mittelnamen-Format:";
      // 
      // lastPersonPersonNameOrderEditor
      // 
      this.lastPersonPersonNameOrderEditor.AllowCut = false;
      this.lastPersonPersonNameOrderEditor.AllowPaste = false;
      this.lastPersonPersonNameOrderEditor.AllowUndo = false;
      this.lastPersonPersonNameOrderEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.lastPersonPersonNameOrderEditor.DropDownAutoWidth = false;
      this.lastPersonPersonNameOrderEditor.DropDownStyle = ZenlaNia.Controls.DropDownStyle.DropDown;
      this.lastPersonPersonNameOrderEditor.Location = new System.Drawing.Point(209, 50);
      this.lastPersonPersonNameOrderEditor.Name = "lastPersonPersonNameOrderEditor";
      this.lastPersonPersonNameOrderEditor.ReadOnly = true;
      this.lastPersonPersonNameOrderEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.DropDownList;
      this.lastPersonPersonNameOrderEditor.Size = new System.Drawing.Size(280, 21);
      this.lastPersonPersonNameOrderEditor.TabIndex = 2;
      // 
      // cancelledButton
      // 
      cancelledButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      cancelledButton.DialogResult = DialogResult.Cancel;
      cancelledButton.Location = new System.Drawing.Point(454, 322);
      cancelledButton.Margin = new System.Windows.Forms.Padding(0, 10, 10, 10);
      cancelledButton.Name = "cancelledButton";
      cancelledButton.Size = new System.Drawing.Size(85, 23);
      cancelledButton.TabIndex = 3;
      cancelledButton.Text = "Abbrechen";
      // 
      // okButton
      // 
      okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      okButton.DialogResult = DialogResult.OK;
      okButton.Location = new System.Drawing.Point(359, 322);
      okButton.Margin = new System.Windows.Forms.Padding(10);
      okButton.Name = "okButton";
      okButton.Size = new System.Drawing.Size(85, 23);
      okButton.TabIndex = 2;
      okButton.Text = "OK";
      // 
      // MorePersonNameOptionsDialog
      // 
      AcceptButton = okButton;
      CancelButton = cancelledButton;
      ClientSize = new System.Drawing.Size(550, 355);
      Controls.Add(this.redrawPanel);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "MorePersonNameOptionsDialog";
      ShowInTaskbar = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Weitere Namensoptionen";
      redrawPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox)).EndInit();
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.ResumeLayout(false);
      this.differentLastPersonSeparatorIfExactlyTwoPersonsGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.lastPersonGroupBox)).EndInit();
      this.lastPersonGroupBox.ResumeLayout(false);
      this.lastPersonGroupBox.PerformLayout();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Plain value holder for the dialog's input and output. Result always returns a new instance,
    /// so the caller decides whether to apply the edited values.
    /// </summary>
    internal class MorePersonNameOptionsTransport
    {
      /// <summary>
      /// Both checkboxes are copied independently. Initialize and Result move each checked state
      /// without touching the editors next to it.
      /// </summary>
      public bool UseDifferentFormatForLastPerson;

      /// <summary>
      /// The enum fields must hold values that appear in the lists filled by OnLoad for their
      /// editors, since Initialize selects them by value.
      /// </summary>
      public PersonNameOrder LastPersonPersonNameOrder;
      public NameFormat LastPersonFirstNameFormat;
      public NameFormat LastPersonMiddleNameFormat;
      public MiddleNameUsage LastPersonMiddleNameUsage;

      /// <summary>
      /// The three FontStyle fields pass through the font style editors, which show
      /// ResourceHelper.GetEnumName of the value as their text.
      /// </summary>
      public FontStyle LastPersonFirstAndMiddleNameFontStyle;
      public FontStyle LastPersonLastNameFontStyle;

      public bool UseDifferentLastPersonSeparatorIfExactlyTwoPersons;
      /// <summary>
      /// This is the only free-text field. Its editor accepts at most 100 characters, and Result
      /// returns the editor's Text as typed, without trimming or checking.
      /// </summary>
      public string LastPersonSeparatorIfExactlyTwoPersons;
      public FontStyle LastPersonSeparatorIfExactlyTwoPersonsFontStyle;
    }

    #endregion
  }
}
