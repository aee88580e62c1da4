/*
 * Lists the projects found on the configured SQL Server as clickable controls and, on a click,
 * closes with OK and a connection string set to that project's schema. Loading is started by a
 * one-shot timer once the form has loaded. Its handler first asks for credentials when the stored
 * connection string uses impersonation or a masked password, and cancelling that login closes the
 * dialog. The completed SqlServerInfo then replaces the engine's, and the panel is filled.
 */
using ZenlaNia.Garvetro.Shell.Controls;
using ZenlaNia.Controls;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
  public partial class OpenDbServerProjectDialog : FormBase
  {
    /// <summary>
    /// Null until the first successful load; after that, refreshes reuse these controls instead of
    /// querying the server again.
    /// </summary>
    private IEnumerable<DbServerProjectProxyControl> _projectControls = null;
    private Panel contentPanel;
    private ZenlaNia.Controls.Label titleLabel;
    private FlowLayoutPanel projectsFlowLayoutPanel;

    protected override void OnLoad(EventArgs e)
    {
      // A Windows Forms timer ticks on the UI thread after its default 100 ms, so the login
      // prompts and the server query start only after loading.
      var loadTimer = new Timer();
      loadTimer.Tick += loadTimer_Tick;

      base.OnLoad(e);

      loadTimer.Start();
    }

    /// <summary>
    /// Set only by a project click: the server connection string with that project's schema.
    /// </summary>
    public string ConnectionString { get; private set; }

    internal OpenDbServerProjectDialog(Form dialogOwner) : base(dialogOwner)
    {
      InitializeComponent();
    }

    public override void Localize()
    {
      ZenlaNia.Controls.LocalizationSupport.LocalizeControls(this, new Control[] { titleLabel });

      base.Localize();
    }

    private async Task RefreshProjectsPanel()
    {
      try
      {
        // Drawing stays suspended while controls are added or resized, and the finally block
        // resumes it even when loading fails.
        ZenlaNia.NativeMethods.SuspendDrawing(projectsFlowLayoutPanel);
        // The width is read before the await, so new and cached controls both get the panel's
        // current width.
        var controlWitdth = projectsFlowLayoutPanel.Width;

        if (_projectControls == null)
        {
          projectsFlowLayoutPanel.Controls.Clear();

          Func<DbServerProjectProxy, DbServerProjectProxyControl> createControl = dbServerProjectProxy =>
          {
            var dbServerProjectProxyControl = new DbServerProjectProxyControl();
            dbServerProjectProxyControl.Initialize(dbServerProjectProxy, controlWitdth);
            dbServerProjectProxyControl.Scale(Control2.AutoScaleSize);

            projectsFlowLayoutPanel.Controls.Add(dbServerProjectProxyControl);
            dbServerProjectProxyControl.Click += KnownProjectItem_Click;

            return dbServerProjectProxyControl;
          };

          var projectProxies = await SqlServerInfo.GetProjectProxiesAsync(Program.Engine.SqlServerInfo.ConnectionString, System.Threading.CancellationToken.None);
          // ToList creates the controls once; a lazy sequence would create and add a fresh set on
          // every foreach.
          _projectControls = projectProxies.Select(p => createControl(p)).ToList();
        }

        foreach (var item in _projectControls)
        {
          item.Visible = true;
          item.Width = controlWitdth;
          item.RefreshIcon();
        }
      }
      catch (Exception ex)
      {
        // Load errors are shown here instead of escaping the async void tick handler.
        MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      finally
      {
        ZenlaNia.NativeMethods.ResumeDrawing(projectsFlowLayoutPanel);
      }
    }

    private void KnownProjectItem_Click(object sender, EventArgs e)
    {
      try
      {
        // The window is disabled while the connection string is built, which blocks further
        // clicks, and it is re-enabled in finally.
        NativeMethods.EnableWindow(Handle, false);

        var dbServerProjectProxyControl = sender as DbServerProjectProxyControl;

        var sqlCsBuilder = new SqlCSBuilder(Program.Engine.SqlServerInfo.ConnectionString)
        {
          Schema = dbServerProjectProxyControl.DbServerProjectProxy.Schema
        };

        ConnectionString = sqlCsBuilder.ToString(true, PasswordHandling.SaveSecurityInfo);

        // Setting DialogResult closes the modal dialog.
        DialogResult = DialogResult.OK;
      }
      finally
      {
        NativeMethods.EnableWindow(Handle, true);
      }
    }

    private async void loadTimer_Tick(object sender, EventArgs e)
    {
      // Stopping and disposing on the first tick makes the load run only once.
      var loadTimer = sender as Timer;
      loadTimer.Stop();
      loadTimer.Dispose();

      var sqlCsBuilder = new SqlCSBuilder(Program.Engine.SqlServerInfo.ConnectionString);

      // Impersonation takes precedence, so a masked password on its own leads to the plain login
      // dialog.
      if (sqlCsBuilder.Impersonate || sqlCsBuilder.IsPasswordMasked)
      {
        if (sqlCsBuilder.Impersonate)
        {
          using (var loginDialog = new LoginDialogWithImpersonation(DialogOwner, sqlCsBuilder.ToString()))
          {
            var loginDialogresult = loginDialog.ShowDialog(DialogOwner);

            if (loginDialogresult != DialogResult.OK)
            {
              Close();
              return;
            }

            sqlCsBuilder.UserID = loginDialog.Domain + @"\" + loginDialog.UserName;
            sqlCsBuilder.Password = loginDialog.Password;
          }
        }
        else if (sqlCsBuilder.IsPasswordMasked)
        {
          using (var loginDialog = new LoginDialog(DialogOwner))
          {
            var loginDialogresult = loginDialog.ShowDialog(DialogOwner);

            if (loginDialogresult != DialogResult.OK)
            {
              Close();
              return;
            }

            sqlCsBuilder.UserID = loginDialog.UserName;
            sqlCsBuilder.Password = loginDialog.Password;
          }
        }

        // Replacing the engine's SqlServerInfo makes the project query and the click handler use
        // the credentials just entered.
        var sqlServerInfo = new SqlServerInfo(sqlCsBuilder.ToString(false, PasswordHandling.SaveSecurityInfo));
        Program.Engine.SqlServerInfo = sqlServerInfo;
      }

      await RefreshProjectsPanel();
    }
  }
}
