using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro.Shell.Controls.Editors;

namespace Garvetro.Tests.Dialogs
{
    public class MacroEditorTests
    {
        /// <summary>
        /// The editor sits in a shown form so its controls exist. The form is closed even when the
        /// action throws.
        /// </summary>
        static T WithEditor<T>(Func<MacroEditor, T> action)
        {
            using (var form = new Form())
            {
                var editor = new MacroEditor { Dock = DockStyle.Fill };
                form.Controls.Add(editor);
                form.Show();
                Application.DoEvents();
                try { return action(editor); }
                finally { form.Close(); }
            }
        }

        [Fact]
        public void CompilesAndRunsAMacroInProcess()
        {
            // Cleared first, so a value from an earlier run cannot make the test pass.
            AppDomain.CurrentDomain.SetData("MacroEditorTests.Ran", null);
            var results = WithEditor(editor =>
            {
                // The macro writes into AppDomain data, which shows it ran in this process: 6 * 7
                // gives "ran 42".
                editor.SetInitialText("using System; public static class Macro { public static void Main() { AppDomain.CurrentDomain.SetData(\"MacroEditorTests.Ran\", \"ran \" + (6 * 7)); } }");
                // Unlike setting Text, SetInitialText leaves the editor not dirty.
                Assert.False(editor.Dirty);
                return editor.Compile(true);
            });

            // Warnings are allowed; only errors fail the test.
            Assert.DoesNotContain(results.Errors.Cast<System.CodeDom.Compiler.CompilerError>(), e => !e.IsWarning);
            Assert.Equal("ran 42", AppDomain.CurrentDomain.GetData("MacroEditorTests.Ran"));
        }

        [Fact]
        public void RunsAMacroWhoseMainTakesTheUsualArguments()
        {
            AppDomain.CurrentDomain.SetData("MacroEditorTests.Ran", null);
            string said = null;
            WithEditor(editor =>
            {
                editor.SetInitialText("using System; public static class Macro { public static void Main(string[] args) { AppDomain.CurrentDomain.SetData(\"MacroEditorTests.Ran\", \"ran with \" + args.Length); } }");
                // Any message box text ends up in said; staying null shows that none came up.
                using (Garvetro.Tests.Shell.ShellTest.AnswerMessageBoxes(text => said = text))
                    return editor.Compile(true);
            });

            Assert.Null(said);
            // A Main that takes string[] is run with no arguments, so args.Length is 0.
            Assert.Equal("ran with 0", AppDomain.CurrentDomain.GetData("MacroEditorTests.Ran"));
        }

        [Fact]
        public void ReportsCompilerErrorsWithoutRunning()
        {
            var results = WithEditor(editor =>
            {
                editor.Text = "public static class Macro { public static void Main() { undefinedName(); } }";
                Assert.True(editor.Dirty);
                return editor.Compile(true);
            });

            var error = Assert.Single(results.Errors.Cast<System.CodeDom.Compiler.CompilerError>(), e => !e.IsWarning);
            Assert.Equal(1, error.Line);
        }
    }
}
