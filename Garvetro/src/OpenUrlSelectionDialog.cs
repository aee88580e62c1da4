using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Gibraltar.Agent;

using Infragistics.Win.UltraWinTree;

using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Shell.Controls.Help;

using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
  /// <summary>
  /// Diese Klasse beschreibt den Dialog zur Auswahl einer OpenUrl
  /// </summary>
  public class OpenUrlSelectionDialog : ProjectShellForm
  {
    #region Fields 
    string _url = string.Empty;
    List<UltraTreeNode> _parentNodeList = new List<UltraTreeNode>();
    List<string> _cultureInfos = new List<string>();
    List<OpenUrl> _openUrlProxies = new List<OpenUrl>();
    #endregion

    #region Controls 
    System.Windows.Forms.Panel paddingPanel;
    ZenlaNia.Controls.Button cancelledButton;
    ZenlaNia.Controls.Button okButton;
    Tree mainTree;
    GarvetroHelpBox helpBox;
    ZenlaNia.Controls.Label titleLabel;
    #endregion

    #region Contructors 
    public OpenUrlSelectionDialog(ProjectShellForm dialogOwner) : base(dialogOwner)
    {
      InitializeComponent();
    }
    #endregion
    #region Properties 
    internal string Url
    {
      get
      {
        return _url;
      }
    }
    #endregion
    #region Methods 
    protected override void OnLoad(EventArgs e)
    {
      this.RefereshInternal();
      this.helpBox.ShowHelp(HelpContext.SelectOpenUrl);
      base.OnLoad(e);
      // Without the back office there are no link resolvers to choose from: the title says so.
      if (this.mainTree.Nodes.Count == 0) { this.titleLabel.AutoSize = true; this.titleLabel.Text = Strings.BackOfficeNotReachable; }
    }
    protected override void ChangeColorScheme(ColorScheme colorScheme)
    {
      this.helpBox.ChangeColorScheme(colorScheme);
      base.ChangeColorScheme(colorScheme);
    }
    private void LoadList()
    {
      foreach (var item in Program.Engine.WebServiceManager.GetOpenUrlList())
      {
        if (!this._cultureInfos.Contains(item.Culture.ToString()))
        {
          this._cultureInfos.Add(item.Culture.ToString());
        }

        this._openUrlProxies.Add(item);
      }
    }
    #endregion
    #region Public Methods 
    public override void Localize()
    {
      LocalizationSupport.LocalizeControls(this, this.titleLabel, this.okButton, this.cancelledButton);

      this.Text = this.ProductName;
      this.helpBox.Localize();
      base.Localize();
    }
    #endregion
    #region Private Helper Methods 


    private void RefereshInternal()
    {
      try
      {
        this.LoadList();
        foreach (string item in this._cultureInfos)
        {
          this._parentNodeList.Add(new UltraTreeNode(item, item));
        }
        foreach (OpenUrl item in this._openUrlProxies)
        {
          foreach (UltraTreeNode parentNode in this._parentNodeList)
          {
            parentNode.Override.Sort = SortType.Ascending;
            parentNode.Nodes.Override.Sort = SortType.Ascending;
            if (parentNode.Key == item.Culture.ToString())
            {
              parentNode.Nodes.Add(Guid.NewGuid().ToString(), item.DisplayName);
            }
          }
        }
        UltraTreeNode[] parentNodeArray = new UltraTreeNode[this._parentNodeList.Count];
        this._parentNodeList.Sort();
        this._parentNodeList.CopyTo(parentNodeArray);
        this.mainTree.Nodes.AddRange(parentNodeArray);

      }
      catch (Exception ex)
      {
        Log.Warning(ex, String.Empty, ex.Message, null);
      }
    }
    #endregion

    #region Eventhandlers
    private void mainTree_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      try
      {
        var element = this.mainTree.UIElement.ElementFromPoint(new Point(e.X, e.Y));
        if (element is NodeTextUIElement)
        {
          if (this.mainTree.ActiveNode == null)
          {
            return;
          }
          if (this._parentNodeList.Contains(this.mainTree.ActiveNode))
          {
            this.okButton.Enabled = false;
            if (this.mainTree.ActiveNode.Expanded)
            {
              this.mainTree.ActiveNode.Expanded = false;
            }
            else
            {
              this.mainTree.ActiveNode.Expanded = true;
            }
          }
          else
          {
            foreach (var item in this._openUrlProxies)
            {
              if (item.DisplayName == this.mainTree.ActiveNode.Text)
              {
                this._url = item.Url;
                this.DialogResult = DialogResult.OK;
                break;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Log.Warning(ex, String.Empty, ex.Message, null);
      }
    }

    private void mainTree_MouseClick(object sender, MouseEventArgs e)
    {
      try
      {
        var element = this.mainTree.UIElement.ElementFromPoint(new Point(e.X, e.Y));
        if (element is NodeTextUIElement)
        {
          if (this.mainTree.ActiveNode == null)
          {
            return;
          }
          if (this._parentNodeList.Contains(this.mainTree.ActiveNode))
          {
            this.okButton.Enabled = false;
            if (this.mainTree.ActiveNode.Expanded)
            {
              this.mainTree.ActiveNode.Expanded = false;
            }
            else
            {
              this.mainTree.ActiveNode.Expanded = true;
            }
          }
          else
          {
            foreach (var item in this._openUrlProxies)
            {
              if (item.DisplayName == this.mainTree.ActiveNode.Text)
              {
                this._url = item.Url;
                this.okButton.Enabled = true;
                break;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Log.Warning(ex, String.Empty, ex.Message, null);
      }
    }


    #endregion

    #region CodeDOM
    [System.CodeDom.Compiler.GeneratedCode("Windows Forms Designer", "2010")]
    private void InitializeComponent()
    {
      Infragistics.Win.UltraWinTree.Override appearance1 = new Infragistics.Win.UltraWinTree.Override();
      this.paddingPanel = new System.Windows.Forms.Panel();
      this.titleLabel = new ZenlaNia.Controls.Label();
      this.mainTree = new ZenlaNia.Controls.Tree();
      this.cancelledButton = new ZenlaNia.Controls.Button();
      this.okButton = new ZenlaNia.Controls.Button();
      this.helpBox = new ZenlaNia.Garvetro.Shell.Controls.Help.GarvetroHelpBox();
      this.paddingPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mainTree)).BeginInit();
      this.SuspendLayout();
      // 
      // paddingPanel
      // 
      this.paddingPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
      this.paddingPanel.Controls.Add(this.titleLabel);
      this.paddingPanel.Controls.Add(this.mainTree);
      this.paddingPanel.Controls.Add(this.cancelledButton);
      this.paddingPanel.Controls.Add(this.okButton);
      this.paddingPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.paddingPanel.Location = new System.Drawing.Point(0, 0);
      this.paddingPanel.Name = "paddingPanel";
      this.paddingPanel.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
      this.paddingPanel.Size = new System.Drawing.Size(444, 408);
      this.paddingPanel.TabIndex = 0;
      // 
      // titleLabel
      // 
      this.titleLabel.Location = new System.Drawing.Point(20, 20);
      this.titleLabel.Name = "titleLabel";
      this.titleLabel.Size = new System.Drawing.Size(150, 21);
      this.titleLabel.Style = ZenlaNia.Controls.LabelStyle.TitleLabel1;
      this.titleLabel.TabIndex = 15;
      this.titleLabel.Text = "OpenURL - Auswahl";
      // 
      // mainTree
      // 
      this.mainTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.mainTree.HideSelection = false;
      this.mainTree.Location = new System.Drawing.Point(20, 51);
      this.mainTree.Margin = new System.Windows.Forms.Padding(0);
      this.mainTree.Name = "mainTree";
      appearance1.NodeSpacingBefore = 0;
      this.mainTree.Override = appearance1;
      this.mainTree.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToFill;
      this.mainTree.ShowLines = false;
      this.mainTree.Size = new System.Drawing.Size(404, 314);
      this.mainTree.TabIndex = 14;
      this.mainTree.MouseClick += new System.Windows.Forms.MouseEventHandler(this.mainTree_MouseClick);
      this.mainTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.mainTree_MouseDoubleClick);
      // 
      // cancelledButton
      // 
      this.cancelledButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelledButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelledButton.Location = new System.Drawing.Point(339, 375);
      this.cancelledButton.Name = "cancelledButton";
      this.cancelledButton.Size = new System.Drawing.Size(85, 23);
      this.cancelledButton.TabIndex = 13;
      this.cancelledButton.Tag = "";
      this.cancelledButton.Text = "Abbrechen";
      // 
      // okButton
      // 
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Enabled = false;
      this.okButton.Location = new System.Drawing.Point(248, 375);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(85, 23);
      this.okButton.TabIndex = 12;
      this.okButton.Tag = "";
      this.okButton.Text = "OK";
      // 
      // helpBox
      // 
      this.helpBox.Dock = System.Windows.Forms.DockStyle.Right;
      this.helpBox.Location = new System.Drawing.Point(444, 0);
      this.helpBox.Name = "helpBox";
      this.helpBox.Size = new System.Drawing.Size(200, 408);
      this.helpBox.TabIndex = 16;
      // 
      // OpenUrlSelectionDialog
      // 
      this.CancelButton = this.cancelledButton;
      this.ClientSize = new System.Drawing.Size(644, 408);
      this.Controls.Add(this.paddingPanel);
      this.Controls.Add(this.helpBox);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(650, 440);
      this.Name = "OpenUrlSelectionDialog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.paddingPanel.ResumeLayout(false);
      this.paddingPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mainTree)).EndInit();
      this.ResumeLayout(false);

    }


    #endregion
  }
}
