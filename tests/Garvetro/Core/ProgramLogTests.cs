using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class ProgramLogTests
	{
		// The program started as Main starts it (the telemetry client from the appSetting, the engine, the picker bridge), a
		// project opened and closed: the local log holds the engine's telemetry (in the scope of the engine's settings) and the
		// program's own Log entries. In an application domain of its own, which reads the appSetting from its own configuration file.
		[Fact]
		public void ProgramStartAndAnOpenedProjectWriteTheEnginesTelemetryAndThePickerPipesFailureToTheLocalLog()
		{
			var folder = Path.Combine(Path.GetTempPath(), "programlog-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			var logFile = Path.Combine(folder, "telemetry.log");
			var log4NetConfig = Path.Combine(folder, "log4net.config");
			File.WriteAllText(log4NetConfig,
				"<log4net><appender name='f' type='log4net.Appender.FileAppender'><file value='" + logFile + "'/>" +
				"<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %logger %message%newline'/></layout></appender>" +
				"<root><level value='ALL'/><appender-ref ref='f'/></root></log4net>");
			var appConfig = Path.Combine(folder, "app.config");
			// The tests' configuration (the settings that opening a project reads) with the program's appSetting.
			File.WriteAllText(appConfig, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
				.Replace("<appSettings>", "<appSettings><add key='Log4NetConfigFileName' value='" + log4NetConfig + "'/>"));

			var domain = AppDomain.CreateDomain("Program", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = appConfig });
			try
			{
				domain.SetData("root", folder);
				domain.DoCallBack(StartProgram);
			}
			finally
			{
				AppDomain.Unload(domain);
			}

			var log = File.ReadAllText(logFile);
			Assert.Contains("INFO DesktopTelemetryClient Logging Track Telemetry" + System.Environment.NewLine + "[Message]: Loading project from database", log);
			// Under Mono the pipe server's Windows calls fail: the program logs that as an error of its own (Gibraltar's Log).
			Assert.Contains("ERROR Gibraltar ", log);
			Directory.Delete(folder, true);
		}

		static void StartProgram()
		{
			ZenlaNia.ApplicationInsights.DesktopTelemetryClient.Initialize();
			var root = (string)AppDomain.CurrentDomain.GetData("root");
			var program = typeof(Program);
			ShellTest.OnUiThread(() =>
			{
				using (ShellTest.StartProgram(root))
				{
					program.GetMethod("StartPickerBridge", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
					var path = Path.Combine(root, "Thesis.ctv6");
					ShellTest.Pump(SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Thesis" }, CancellationToken.None));
					Program.OpenProject(null, path);
					ShellTest.PumpUntil(() => Program.ProjectShells.Count > 0);
					Program.Settings.Backup.FolderPath = Path.Combine(root, "Backup");
					Program.ProjectShells[0].Close();
					ShellTest.PumpUntil(() => File.ReadAllText(Path.Combine(root, "telemetry.log")).Contains("ERROR Gibraltar "));
					program.GetMethod("StopPickerBridge", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
				}
			});
			log4net.LogManager.ShutdownRepository("ITelemetry");
		}
	}
}
