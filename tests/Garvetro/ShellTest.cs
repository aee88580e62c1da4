using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	/// <summary>What the shell's tests share: a UI thread as the program's, its message pump, the program's engine.</summary>
	static class ShellTest
	{
		/// <summary>Posts to the message loop of the thread that made the control; once that is gone, to the thread pool.</summary>
		sealed class LoopContext : SynchronizationContext
		{
			readonly Control _control;
			public LoopContext(Control control) { _control = control; }
			public override void Post(SendOrPostCallback d, object state)
			{
				try { _control.BeginInvoke(d, state); }
				catch (Exception e) when (e is InvalidOperationException || e is ObjectDisposedException) { base.Post(d, state); }
			}
			public override void Send(SendOrPostCallback d, object state) => _control.Invoke(d, state);
		}

		/// <summary>
		/// Runs the test on an STA thread of its own, as the program's UI thread: what its forms' workers report and what their
		/// awaits continue comes back through this thread's messages, which the test pumps (ShowDialog, DoEvents, PumpUntil).
		/// Under Mono each control that is made installs a WindowsFormsSynchronizationContext, which posts to the thread that made
		/// the process's first control (an earlier test's thread, which may be gone): that installing is switched off (one switch
		/// for the whole process, left off) and the thread gets a context that posts to itself.
		/// </summary>
		public static void OnUiThread(Action test, int seconds = 120)
		{
			ExceptionDispatchInfo failure = null;
			var thread = new Thread(() =>
			{
				WindowsFormsSynchronizationContext.AutoInstall = false;
				using (var loop = new Control())
				{
					loop.CreateControl();
					SynchronizationContext.SetSynchronizationContext(new LoopContext(loop));
					try { test(); }
					catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
				}
			}) { IsBackground = true };
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(seconds * 1000), "The test's UI thread did not end within " + seconds + " s.");
			failure?.Throw();
		}

		/// <summary>The controls in <paramref name="parent"/>, at any depth.</summary>
		public static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent) => parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(AllControls(child)));

		/// <summary>Until the returned timer is disposed, each message box that opens hands its text to <paramref name="said"/> and is closed.</summary>
		public static System.Windows.Forms.Timer AnswerMessageBoxes(Action<string> said)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (sender, e) =>
			{
				var messageBox = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().FullName.Contains("MessageBox"));
				if (messageBox == null) return;
				said((string)messageBox.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(messageBox));
				messageBox.Close();
			};
			timer.Start();
			return timer;
		}

		/// <summary>Pumps this thread's messages until <paramref name="done"/> (60 s at the most), and asserts it.</summary>
		public static void PumpUntil(Func<bool> done)
		{
			var timeout = DateTime.Now.AddSeconds(60);
			while (!done() && DateTime.Now < timeout)
			{
				Application.DoEvents();
				Thread.Sleep(5);
			}
			Assert.True(done());
		}

		/// <summary>Pumps this thread's messages until the task has ended, and gives its result.</summary>
		public static void Pump(Task task)
		{
			PumpUntil(() => task.IsCompleted);
			task.GetAwaiter().GetResult();
		}

		public static T Pump<T>(Task<T> task)
		{
			Pump((Task)task);
			return task.Result;
		}

		sealed class Undo : IDisposable
		{
			readonly Action _undo;
			public Undo(Action undo) { _undo = undo; }
			public void Dispose() => _undo();
		}

		/// <summary>Makes <paramref name="engine"/> the program's engine until the result is disposed.</summary>
		public static IDisposable UseEngine(GarvetroEngine engine)
		{
			var property = typeof(Program).GetProperty(nameof(Program.Engine));
			var saved = Program.Engine;
			property.SetValue(null, engine);
			return new Undo(() => property.SetValue(null, saved));
		}

		/// <summary>
		/// The program started as Main starts it (Program.StartEngine, the Shell settings), its user's folders and data under
		/// <paramref name="root"/>; disposing the result closes its project windows and the start form and stops the engine.
		/// </summary>
		public static IDisposable StartProgram(string root)
		{
			var variables = new[] { "XDG_CONFIG_HOME", "XDG_DATA_HOME" };
			var saved = variables.Select(System.Environment.GetEnvironmentVariable).ToArray();
			foreach (var variable in variables) System.Environment.SetEnvironmentVariable(variable, Path.Combine(root, variable));
			var stop = new Undo(() =>
			{
				// A window closed while a message box was going away can stay (Mono): it is closed again until it goes.
				foreach (var shell in Program.ProjectShells.ToArray()) PumpUntil(() => { shell.Close(); return !Program.ProjectShells.Contains(shell); });
				Program.ShowStartFormAfterLastProjectShellQuit = false;
				Program.StartForm?.Close();
				Program.StopEngine();
				System.Data.SQLite.SQLiteConnection.ClearAllPools();
				for (var i = 0; i < variables.Length; i++) System.Environment.SetEnvironmentVariable(variables[i], saved[i]);
			});
			// The user's data folder as an earlier start left it (the start-up settings name it).
			new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop, Path.Combine(root, "Garvetro 6"), null).Save();
			Assert.Null(Program.StartEngine());
			Program.Settings = ShellSettings.Load(Path.Combine(root, "Shell.xml"));
			return stop;
		}
	}
}
