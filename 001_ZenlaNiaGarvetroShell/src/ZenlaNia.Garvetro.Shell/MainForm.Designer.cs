using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;

namespace ZenlaNia.Garvetro.Shell
{
	partial class MainForm
	{
		IContainer components;
		ZenlaNia.Controls.ToolbarsManager MainTBM;
		UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Top;
		UltraStatusBar statusBar;
		ZenlaNia.Controls.Label headingLabel;
		ListView referenceListView;

		protected override void Dispose(bool disposing)
		{
			if (disposing) components?.Dispose();
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			this.components = new Container();
			var mainMenuBar = new UltraToolbar("MainMenu");
			var fileMenu = new PopupMenuTool("FileMenu");
			var fileMenuCloseProject = new ButtonTool("FileCloseProject");
			var fileMenuExit = new ButtonTool("FileExit");
			var fileCloseProjectTool = new ButtonTool("FileCloseProject");
			var fileExitTool = new ButtonTool("FileExit");
			var windowMenu = new PopupMenuTool("WindowMenu");
			var windowMenuWindowList = new ListTool("WindowList");
			var windowListTool = new ListTool("WindowList");
			var numberOfReferencesAllPanel = new UltraStatusPanel();
			this.MainTBM = new ZenlaNia.Controls.ToolbarsManager(this.components);
			this._MainForm_Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
			this.statusBar = new UltraStatusBar();
			this.headingLabel = new ZenlaNia.Controls.Label();
			this.referenceListView = new ListView();
			((ISupportInitialize)this.MainTBM).BeginInit();
			this.SuspendLayout();
			//
			// MainTBM
			//
			this.MainTBM.DockWithinContainer = this;
			this.MainTBM.DockWithinContainerBaseType = typeof(ProjectShellForm);
			fileMenu.SharedPropsInternal.Caption = "&File";
			fileMenu.Tools.AddRange(new ToolBase[] { fileMenuCloseProject, fileMenuExit });
			fileMenuExit.InstanceProps.IsFirstInGroup = true;
			mainMenuBar.IsMainMenuBar = true;
			mainMenuBar.DockedRow = 0;
			windowMenu.SharedPropsInternal.Caption = "&Window";
			windowMenu.Tools.AddRange(new ToolBase[] { windowMenuWindowList });
			mainMenuBar.NonInheritedTools.AddRange(new ToolBase[] { fileMenu, windowMenu });
			mainMenuBar.Text = "MainMenu";
			this.MainTBM.Toolbars.AddRange(new UltraToolbar[] { mainMenuBar });
			fileCloseProjectTool.SharedPropsInternal.Caption = "&Close project";
			fileExitTool.SharedPropsInternal.Caption = "E&xit";
			this.MainTBM.Tools.AddRange(new ToolBase[] { fileMenu, fileCloseProjectTool, fileExitTool, windowMenu, windowListTool });
			//
			// _MainForm_Toolbars_Dock_Area_Top
			//
			this._MainForm_Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
			this._MainForm_Toolbars_Dock_Area_Top.Name = "_MainForm_Toolbars_Dock_Area_Top";
			this._MainForm_Toolbars_Dock_Area_Top.Size = new Size(900, 26);
			this._MainForm_Toolbars_Dock_Area_Top.ToolbarsManager = this.MainTBM;
			//
			// headingLabel
			//
			this.headingLabel.Dock = DockStyle.Top;
			this.headingLabel.Height = 28;
			this.headingLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.headingLabel.Text = "References";
			this.headingLabel.Name = "headingLabel";
			//
			// referenceListView
			//
			this.referenceListView.Dock = DockStyle.Fill;
			this.referenceListView.View = View.List;
			this.referenceListView.FullRowSelect = true;
			this.referenceListView.Name = "referenceListView";
			//
			// statusBar
			//
			numberOfReferencesAllPanel.Key = "NumberOfReferencesAll";
			this.statusBar.Panels.AddRange(new UltraStatusPanel[] { numberOfReferencesAllPanel });
			this.statusBar.Name = "statusBar";
			//
			// MainForm
			//
			this.ClientSize = new Size(900, 600);
			this.Controls.Add(this.referenceListView);
			this.Controls.Add(this.headingLabel);
			this.Controls.Add(this._MainForm_Toolbars_Dock_Area_Top);
			this.Controls.Add(this.statusBar);
			this.Icon = Properties.Resources.GarvetroProgramIcon;
			this.Name = "MainForm";
			this.StartPosition = FormStartPosition.WindowsDefaultBounds;
			((ISupportInitialize)this.MainTBM).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
