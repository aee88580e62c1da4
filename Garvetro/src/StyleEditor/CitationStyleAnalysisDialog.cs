using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Shell.Controls;
using ZenlaNia.Garvetro.Shell.Properties;
using ZenlaNia.Collections;
using ZenlaNia.Controls;
//using ZenlaNia.X509Certificates;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Resources=ZenlaNia.Resources;
//using ZenlaNia.AddIn;

using Infragistics.Win.UltraWinMaskedEdit;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.UltraWinProgressBar;


namespace ZenlaNia.Garvetro.Shell.StyleEditor
{
	internal class CitationStyleAnalysisDialog : FormBase
	{
		#region Variables
		private CitationStyle _citationStyle;
		private bool _busy = false;
		#endregion
		#region Constructors
		public CitationStyleAnalysisDialog(Form dialogOwner, CitationStyle citationStyle)
			: base(dialogOwner)
		{
			_citationStyle = citationStyle;
			InitializeComponent();
		}
		#endregion

		#region Properties
		public CitationStyle CitationStyle
        {
			get { return _citationStyle; }
        }
		#endregion

		#region Methods
		protected override void OnLoad(EventArgs e)
		{
			Icon = Properties.Resources.GarvetroProgramIcon;
			if (CommandLineArgs.SasInternal == false)
				Close();
			try
			{
				RefreshSingleStyleAnalysis();
			}
			finally
			{
				base.OnLoad(e);
			}
		}
		#region private CultureInfo UICulture
		private CultureInfo UICulture
		{
			get
			{
				if (Environment.DesignTime == false)
				{
					if (Program.Engine == null)
						return CultureInfo.GetCultureInfo("en");
					//--> As source of UI culture we always use the current engine settings.

					else if (string.Equals(Program.Engine.Settings.General.UICulture.TwoLetterISOLanguageName, "de", StringComparison.OrdinalIgnoreCase))
					{
						return CultureInfo.GetCultureInfo("de");
					}
					else
					{
						return CultureInfo.GetCultureInfo("en");
					}
				}
				else
					return CultureInfo.GetCultureInfo("en");
			}
		}
		#endregion
		#region public void Localize()
		public override void Localize()
		{
			var uiCulture = UICulture;
			Text = Resources.StyleEditor.CitationStyleAnalysisDialog_titleLabel;
			base.Localize();

			Text = Resources.StyleEditor.CitationStyleAnalysisDialog_titleLabel;

		}
		#endregion
		protected override async void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
		{
			try
			{
				switch (key)
				{
					case "AnalyzeFolder":
						MessageBox.Show(this, "Not yet implemented!", "Garvetro", MessageBoxButtons.OK, MessageBoxIcon.Information);
						break;
					case "Refresh":
						RefreshSingleStyleAnalysis();
						break;
					default:
						MessageBox.Show(this, "Not yet implemented!", "Garvetro", MessageBoxButtons.OK, MessageBoxIcon.Information);
						break;
				}
				base.PerformCommand(key, tool, listToolItem, tag);
			}
			catch (Exception ex)
			{
				HandlePerformCommandException(ex, key, tool, listToolItem);
			}
		}

		private async Task AnalyzeFolder()
		{
			if (_busy)
				return;
			string folderPath = @"C:\Users\jane.doe\Example Corp\Support - Dokumente\Zitationsstile\_CloudSync C6";
			if (Directory.Exists(folderPath) == false)
				return;
			var directory = new DirectoryInfo(folderPath);
			var files = directory.GetFiles("*.ccs");
			if (files == null || files.Count() == 0)
				return;

			try
			{
				_busy = true;
				analysisGrid.DataSource = null;
				analysisGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.None;
				CitationStyleAnalysis analysis = new CitationStyleAnalysis(CitationStyle);
				DataSet analysisDataSet = new DataSet("CitationStyleFolderAnalysis");
				DataTable analysisDataTable = CitationStyleAnalysis.GetEmptyDataTable("CitationStyleFolderAnalysis");
				analysisDataSet.Tables.Add(analysisDataTable);

				analysisGrid.SetDataBinding(analysisDataSet, "CitationStyleFolderAnalysis");

				Dictionary<string, List<CitationStyleAnalyzedModel>> idDictionary = new Dictionary<string, List<CitationStyleAnalyzedModel>>();
				Dictionary<string, List<CitationStyleAnalyzedModel>> idMasterDictionary = new Dictionary<string, List<CitationStyleAnalyzedModel>>();

				var properties = CitationStyleAnalysisPropertyDescriptor.GetPropertyDescriptors(includeLibrary: false);

				var infoStatus = statusBar.Panels.Add("Info", PanelStyle.Label);
				infoStatus.SizingMode = PanelSizingMode.Spring;
				infoStatus.Visible = true;

				var progressStatusPanel = statusBar.Panels.Add("Progress", PanelStyle.Progress);
				var progressStatus = progressStatusPanel.ProgressBarInfo;
				progressStatus.Minimum = 0;
				progressStatus.Maximum = files.Count();
				progressStatus.ShowLabel = true;
				progressStatus.Style = Infragistics.Win.UltraWinProgressBar.ProgressBarStyle.Continuous;

				int counter = 0;
				foreach (var file in files)
				{
					counter++;
					infoStatus.Text = Path.GetFileName(file.FullName);
					progressStatus.Value = counter;
					Application.DoEvents();
					var style = CitationStyle.Load(file.FullName);
					if (style is null)
						continue;
					Application.DoEvents();

					var styleAnalysis = new CitationStyleAnalysis(style);

					try
					{
						string id = styleAnalysis.GeneralId;
						if (string.IsNullOrEmpty(id))
						{
							continue;
						}

						var analyzed = new CitationStyleAnalyzedModel()
						{
							Id = styleAnalysis.GeneralId,
							MasterId = styleAnalysis.GeneralMasterId,
							FileName = styleAnalysis.GeneralFileName,
							InternalName = styleAnalysis.GeneralInternalName,
							LastModifiedBy = styleAnalysis.GeneralModifiedBy,
							LastModifiedOn = styleAnalysis.GeneralModifiedOn,
							ContentVersion = styleAnalysis.GeneralContentVersion
						};
						if (idDictionary.ContainsKey(id))
						{
						}
						else
						{
							idDictionary[id] = new List<CitationStyleAnalyzedModel>();
						}
						idDictionary[id].Add(analyzed);
						string masterId = styleAnalysis.GeneralMasterId;
						if (string.IsNullOrEmpty(masterId) == false)
						{
							if (!idMasterDictionary.ContainsKey(masterId))
							{
								idMasterDictionary[masterId] = new List<CitationStyleAnalyzedModel>();
							}
						}
						analysisDataTable.Rows.Add(styleAnalysis.GetRowData());
						Application.DoEvents();
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				_busy = false;
			}
		}
		
		private void RefreshSingleStyleAnalysis()
        {
			if (CitationStyle == null)
				return;
			if (_busy)
				return;
			analysisGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
			try
			{
				_busy = true;
				analysisGrid.BeginUpdate();
				analysisGrid.DataSource = null;
				var analysis = new CitationStyleAnalysis(CitationStyle);
				var analysisDataSet = new DataSet(nameof(CitationStyleAnalysis));
				analysisDataSet.Tables.Add(analysis.GetDataTable());
				analysisGrid.SetDataBinding(analysisDataSet, nameof(CitationStyleAnalysis));
            }
			finally
            {
				analysisGrid.EndUpdate();
				_busy = false;
            }

        }

		private void closeButton_Click(object sender, EventArgs e)
        {
			if (_busy)
				return;
			Close();
        }
		#endregion

		#region Overrides
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Designer

		private System.Windows.Forms.Panel redrawPanel;
		private System.Windows.Forms.Panel contentPanel;
		private ZenlaNia.Controls.UltraGrid analysisGrid;
		private UltraStatusBar statusBar;
		private ZenlaNia.Controls.ToolbarsManager toolbarsManager;
		private UltraToolbarsDockArea _CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left;
		private UltraToolbarsDockArea _CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right;
		private UltraToolbarsDockArea _CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom;
		private UltraToolbarsDockArea _CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Designer Code")]
		[System.CodeDom.Compiler.GeneratedCode("Windows Forms Designer", "2010")]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook2 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar2 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Standard");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("AnalyzeFolder");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewColumns");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewGroups");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Refresh");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Refresh");
			var appearanceRefreshLarge = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("AnalyzeFolder");
			var appearanceExportSmall = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewColumns");
			var appearanceColumnsSmall = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ViewGroups");
			var appearanceGroupSmall = new Infragistics.Win.Appearance();
			this.redrawPanel = new System.Windows.Forms.Panel();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.analysisGrid = new ZenlaNia.Controls.UltraGrid();
			this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.toolbarsManager = new ZenlaNia.Controls.ToolbarsManager(this.components);
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.redrawPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.analysisGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
			this.SuspendLayout();
			// 
			// redrawPanel
			// 
			this.redrawPanel.BackColor = System.Drawing.Color.White;
			this.redrawPanel.Controls.Add(this.contentPanel);
			this.redrawPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.redrawPanel.Location = new System.Drawing.Point(0, 25);
			this.redrawPanel.Name = "redrawPanel";
			this.redrawPanel.Size = new System.Drawing.Size(788, 580);
			this.redrawPanel.TabIndex = 0;
			// 
			// contentPanel
			// 
			this.contentPanel.Controls.Add(this.analysisGrid);
			this.contentPanel.Controls.Add(this.statusBar);
			this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contentPanel.Location = new System.Drawing.Point(0, 0);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new System.Drawing.Size(788, 580);
			this.contentPanel.TabIndex = 0;
			// 
			// analysisGrid
			//
			appearance1.BackColor = System.Drawing.Color.White;
			appearance1.BorderColor = System.Drawing.Color.White;
			this.analysisGrid.DisplayLayout.Appearance = appearance1;
			this.analysisGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			this.analysisGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
			appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
			appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			appearance2.BorderColor = System.Drawing.SystemColors.Window;
			this.analysisGrid.DisplayLayout.GroupByBox.Appearance = appearance2;
			appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
			this.analysisGrid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
			this.analysisGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded4;
			appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
			appearance4.BackColor2 = System.Drawing.SystemColors.Control;
			appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
			appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
			this.analysisGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
			this.analysisGrid.DisplayLayout.MaxColScrollRegions = 1;
			this.analysisGrid.DisplayLayout.MaxRowScrollRegions = 1;
			appearance5.BackColor = System.Drawing.SystemColors.Window;
			appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.analysisGrid.DisplayLayout.Override.ActiveCellAppearance = appearance5;
			appearance6.BackColor = System.Drawing.SystemColors.Highlight;
			appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.analysisGrid.DisplayLayout.Override.ActiveRowAppearance = appearance6;
			this.analysisGrid.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
			this.analysisGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
			this.analysisGrid.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
			appearance7.BackColor = System.Drawing.SystemColors.Window;
			this.analysisGrid.DisplayLayout.Override.CardAreaAppearance = appearance7;
			appearance8.BorderColor = System.Drawing.Color.Silver;
			this.analysisGrid.DisplayLayout.Override.CellAppearance = appearance8;
			this.analysisGrid.DisplayLayout.Override.CellPadding = 0;
			appearance9.BackColor = System.Drawing.SystemColors.Control;
			appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
			appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
			appearance9.BorderColor = System.Drawing.SystemColors.Window;
			this.analysisGrid.DisplayLayout.Override.GroupByRowAppearance = appearance9;
			appearance10.TextHAlignAsString = "Left";
			appearance10.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
			this.analysisGrid.DisplayLayout.Override.HeaderAppearance = appearance10;
			this.analysisGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
			appearance11.BackColor = System.Drawing.Color.FromArgb(242, 242, 242);
			this.analysisGrid.DisplayLayout.Override.RowAlternateAppearance = appearance11;
			appearance12.BackColor = System.Drawing.SystemColors.Window;
			appearance12.BorderColor = System.Drawing.Color.Silver;
			this.analysisGrid.DisplayLayout.Override.RowAppearance = appearance12;
			this.analysisGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			this.analysisGrid.DisplayLayout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.AutoFixed;
			this.analysisGrid.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
			appearance13.BackColor = System.Drawing.SystemColors.ControlLight;
			this.analysisGrid.DisplayLayout.Override.TemplateAddRowAppearance = appearance13;
			scrollBarLook2.ShowMinMaxButtons = Infragistics.Win.DefaultableBoolean.True;
			this.analysisGrid.DisplayLayout.ScrollBarLook = scrollBarLook2;
			this.analysisGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
			this.analysisGrid.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
			this.analysisGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
			this.analysisGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.analysisGrid.Location = new System.Drawing.Point(0, 0);
			this.analysisGrid.Name = "analysisGrid";
			this.analysisGrid.Size = new System.Drawing.Size(788, 557);
			this.analysisGrid.TabIndex = 8;
			// 
			// statusBar
			//
			this.statusBar.Location = new System.Drawing.Point(0, 557);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(788, 23);
			this.statusBar.TabIndex = 9;
			this.statusBar.Text = "ultraStatusBar1";
			// 
			// _CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left
			// 
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.White;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 25);
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left.Name = "_CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left";
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 580);
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
			// 
			// toolbarsManager
			// 
			this.toolbarsManager.DesignerFlags = 1;
			this.toolbarsManager.DockWithinContainer = this;
			this.toolbarsManager.DockWithinContainerBaseType = typeof(ZenlaNia.Controls.FormBase);
			this.toolbarsManager.ShowFullMenusDelay = 500;
			ultraToolbar2.DockedColumn = 0;
			ultraToolbar2.DockedRow = 0;
			buttonTool2.InstanceProps.IsFirstInGroup = true;
            buttonTool4.InstanceProps.IsFirstInGroup = true;
            ultraToolbar2.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3,
            buttonTool4
            });
			ultraToolbar2.Text = "Standard";
			this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
				ultraToolbar2
				});
			appearanceRefreshLarge.Image = Properties.Resources.Refresh;
			buttonTool7.SharedPropsInternal.AppearancesSmall.Appearance = appearanceRefreshLarge;
			buttonTool7.SharedPropsInternal.Caption = "Refresh";
			buttonTool7.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
			buttonTool7.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.F5;
			appearanceExportSmall.Image = Properties.Resources.Folder;
			buttonTool8.SharedPropsInternal.AppearancesSmall.Appearance = appearanceExportSmall;
			buttonTool8.SharedPropsInternal.Caption = "AnalyzeFolder";
			buttonTool8.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
			appearanceColumnsSmall.Image = Properties.Resources.ColumnsAddRemove;
			buttonTool9.SharedPropsInternal.AppearancesSmall.Appearance = appearanceColumnsSmall;
			buttonTool9.SharedPropsInternal.Caption = "ViewColumns";
			buttonTool9.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
			appearanceGroupSmall.Image = Properties.Resources.GroupBox;
			buttonTool10.SharedPropsInternal.AppearancesSmall.Appearance = appearanceGroupSmall;
			buttonTool10.SharedPropsInternal.Caption = "ViewGroups";
			buttonTool10.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
			this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
			buttonTool7,
			buttonTool8,
			buttonTool9,
			buttonTool10
			});
			// 
			// _CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right
			// 
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.White;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(788, 25);
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right.Name = "_CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right";
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 580);
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
			// 
			// _CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top
			// 
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.White;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top.Name = "_CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top";
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(788, 25);
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
			// 
			// _CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom
			// 
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.White;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 605);
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom.Name = "_CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom";
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(788, 0);
			this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
			// 
			// CitationStyleAnalysisDialog
			//
			this.ClientSize = new System.Drawing.Size(788, 605);
			this.Controls.Add(this.redrawPanel);
			this.Controls.Add(this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Left);
			this.Controls.Add(this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Right);
			this.Controls.Add(this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Bottom);
			this.Controls.Add(this._CitationStyleAnalysisDialog_Toolbars_Dock_Area_Top);
			this.MinimumSize = new System.Drawing.Size(300, 300);
			this.Name = "CitationStyleAnalysisDialog";
			this.Text = "Citation Style Analysis";
			this.redrawPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.analysisGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
