/*
 * Hosts a C# macro editor: a syntax-highlighting editor above a tabbed pane holding compiler
 * output and an error list. OnLoad fills one shared set of compiler parameters with framework and
 * application references and mirrors them into the editor's project resolver for code completion.
 * The references dialog edits those same parameters, and the resolver is rebuilt afterwards.
 * Compile filters the references, compiles the editor text in memory, writes the compiler output,
 * and then either runs the entry point or shows the error list. A member-list trigger walks tokens
 * backward to find a type name and fills the completion list by reflection over loaded assemblies.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.CSharp;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;
using Gibraltar.Agent;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Microsoft.CSharp;
using ZenlaNia.Resources;
using ZenlaNia.Garvetro.Shell.Scripting;

namespace ZenlaNia.Garvetro.Shell.Controls.Editors
{
	public class MacroEditor : UserControl
	{
		#region Fields

		/// <summary>
		/// Static, so the semantic parser service is started at most once per process, by the first
		/// editor instance whose OnLoad runs outside design time.
		/// </summary>
		private static bool _semanticParserServiceStarted;
		/// <summary>
		/// Mirrors the compile references for completion; ResetDotNetProjectResolver rebuilds it
		/// from _compilerParameters whenever those references change.
		/// </summary>
		private readonly DotNetProjectResolver _dotNetProjectResolver = new DotNetProjectResolver();
		/// <summary>
		/// Shared by Compile, ResetDotNetProjectResolver and the references dialog, which receives
		/// this same object rather than a copy made here.
		/// </summary>
		private CompilerParameters _compilerParameters = new CompilerParameters();

		private IContainer components;
		private SplitContainer mainSplitContainer;
		private SyntaxEditor syntaxEditor;
		private UltraTabControl infoTabControl;
		private UltraTabSharedControlsPage ultraTabSharedControlsPage1;
		private UltraTabPageControl ultraTabPageControl1;
		private TextBox outputTextBox;
		private UltraTabPageControl ultraTabPageControl2;
		private ErrorListControl errorList;

		#endregion

		#region Constructors

		public MacroEditor()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Set by every text change, and cleared after LoadFile, Save and SetInitialText have
		/// finished changing the document.
		/// </summary>
		public bool Dirty { get; internal set; }
		/// <summary>
		/// Reads and writes the editor's text instead of the control's own caption, so callers see
		/// the macro source.
		/// </summary>
		public override string Text { get { return syntaxEditor.Text; } set { syntaxEditor.Text = value; } }

		#endregion

		#region  Methods 

		/// <summary>
		/// The restricted references are filtered out again before every compile, so a reference
		/// added by any path cannot reach the compiler. With generateExecutable false the result is
		/// a library, which has no entry point, so nothing is invoked even when run is true.
		/// </summary>
		public CompilerResults Compile(bool run, bool generateExecutable = true)
		{
			RemoveRestrictedAssembliesFromCompilerParameters();

			_compilerParameters.GenerateExecutable = generateExecutable;
			_compilerParameters.GenerateInMemory = true;

			var provider = new CSharpCodeProvider();
			var results = provider.CompileAssemblyFromSource(_compilerParameters, syntaxEditor.Text);

			outputTextBox.Clear();
			// After each line the caret moves to the end and scrolls, so the last compiler message
			// stays visible.
			foreach (string s in results.Output)
			{
				outputTextBox.AppendText(s + "\r\n");
				outputTextBox.Select(outputTextBox.Text.Length, 0);
				outputTextBox.ScrollToCaret();
			}

			if (results.Errors.Count == 0)
			{
				// An empty collection clears any errors still listed from an earlier failed
				// compile.
				errorList.CompilerErrors = new CompilerErrorCollection();

				if (run)
				{
					try
					{
						var entry = results.CompiledAssembly.EntryPoint;
						// A parameterless Main gets null arguments, and a Main taking a string array
						// gets an empty one. An exception thrown by the macro arrives wrapped in a
						// TargetInvocationException, so the full ToString text goes to the output
						// pane.
						if (entry != null)
							entry.Invoke(null, entry.GetParameters().Length == 0 ? null : new object[] { new string[0] });
					}
					catch (Exception ex)
					{
						outputTextBox.Text = ex.ToString();
						infoTabControl.SelectedTab = infoTabControl.Tabs["Output"];

						// The inner exception's message is preferred, so the box shows the macro's
						// own error rather than the reflection wrapper's.
						MessageBox.Show(this, (ex.InnerException ?? ex).Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			else
			{
				errorList.CompilerErrors = results.Errors;
				infoTabControl.SelectedTab = infoTabControl.Tabs["ErrorList"];
			}

			return results;
		}

		public void Copy()
		{
			syntaxEditor.SelectedView.CopyToClipboard();
		}

		public void Cut()
		{
			syntaxEditor.SelectedView.CutToClipboard();
		}

		public void LoadFile(string filePath)
		{
			syntaxEditor.Document.LoadFile(filePath);
			// Cleared after loading, because loading raises TextChanged, which sets Dirty.
			Dirty = false;
		}

		public void Localize()
		{
			// The keys "Output" and "ErrorList" must match the tab keys set in
			// InitializeComponent; Compile selects tabs by the same keys.
			infoTabControl.Tabs["Output"].Text = ControlTexts.MacroEditor_infoTabControl_Output;
			infoTabControl.Tabs["ErrorList"].Text = ControlTexts.MacroEditor_infoTabControl_ErrorList;
		}

		public void Paste()
		{
			syntaxEditor.SelectedView.PasteFromClipboard();
		}

		public void Redo()
		{
			syntaxEditor.Document.UndoRedo.Redo();
		}

		public void Undo()
		{
			syntaxEditor.Document.UndoRedo.Undo();
		}

		protected override void OnLoad(EventArgs e)
		{
			Cursor = Cursors.WaitCursor;

			// The block below is skipped in the designer, so no parser service, references or
			// language are set up there.
			if (!ZenlaNia.Environment.DesignTime)
			{
				if (!_semanticParserServiceStarted)
				{
					_semanticParserServiceStarted = true;
					SemanticParserService.Start();
				}

				_compilerParameters.ReferencedAssemblies.Add("System.dll");
				_compilerParameters.ReferencedAssemblies.Add("System.Core.dll");
				_compilerParameters.ReferencedAssemblies.Add("System.Xml.dll");
				_compilerParameters.ReferencedAssemblies.Add("System.Windows.Forms.dll");
				_compilerParameters.ReferencedAssemblies.Add("System.Data.dll");

				var startupPath = Application.StartupPath;
				_compilerParameters.ReferencedAssemblies.Add(Path.Combine(startupPath, "ZenlaNia.dll"));
				_compilerParameters.ReferencedAssemblies.Add(Path.Combine(startupPath, "ZenlaNia.Garvetro.dll"));
				_compilerParameters.ReferencedAssemblies.Add(Path.Combine(startupPath, "ZenlaNia.Controls.dll"));
				_compilerParameters.ReferencedAssemblies.Add(Path.Combine(startupPath, "ZenlaNia.Resources.dll"));
				_compilerParameters.ReferencedAssemblies.Add(Path.Combine(startupPath, "ZenlaNia.Wordprocessing.dll"));
				_compilerParameters.ReferencedAssemblies.Add(Path.Combine(startupPath, "Garvetro.exe"));
				// This build has no ZenlaNia.Controls, ZenlaNia.Resources or ZenlaNia.Wordprocessing assembly (their
				// namespaces are in ZenlaNia.dll); a reference to a missing file would fail every compile.
				foreach (var reference in _compilerParameters.ReferencedAssemblies.Cast<string>().Where(path => Path.IsPathRooted(path) && !File.Exists(path)).ToList())
					_compilerParameters.ReferencedAssemblies.Remove(reference);

				// The resolver's cache lives under the user's temp folder.
				_dotNetProjectResolver.CachePath = Path.Combine(Path.GetTempPath(), @"ZenlaNia Software\Garvetro\MacroEditor Cache");
				// This must follow the reference list above, since the resolver is rebuilt from
				// _compilerParameters.
				ResetDotNetProjectResolver();

				// Setup language...
				syntaxEditor.Document.Language = new CSharpSyntaxLanguage(); // Required...
				syntaxEditor.Document.LanguageData = _dotNetProjectResolver;

				// Setup document...
				syntaxEditor.Document.Outlining.Mode = OutliningMode.Automatic;
				syntaxEditor.Document.SemanticParsingEnabled = true;
				syntaxEditor.Document.LexicalParsingEnabled = true;
			}

			Cursor = Cursors.Default;
			base.OnLoad(e);
		}
		/// <summary>
		/// Clears the resolver and re-adds mscorlib plus one entry per compile reference, so
		/// completion sees the same assemblies the compiler will.
		/// </summary>
		private void ResetDotNetProjectResolver()
		{
			// The current references are copied first, because removing entries while enumerating
			// the resolver's own collection would disturb that enumeration.
			var externalReferences = new List<string>();
			foreach (string externalReference in _dotNetProjectResolver.ExternalReferences)
				externalReferences.Add(externalReference);

			foreach (var externalReference in externalReferences)
				_dotNetProjectResolver.RemoveExternalReference(externalReference);

			_dotNetProjectResolver.AddExternalReferenceForMSCorLib();

			foreach (string reference in _compilerParameters.ReferencedAssemblies)
			{
				// Entries beginning with "System", such as "System.Xml.dll", are passed as
				// framework assembly names. All others, such as the full path to ZenlaNia.dll, are
				// passed as file references.
				if (reference.StartsWith("System"))
					_dotNetProjectResolver.AddExternalReferenceForSystemAssembly(reference);
				else
					_dotNetProjectResolver.AddExternalReference(reference);
			}
		}

		/// <summary>
		/// Drops every reference whose text contains any of four listed names, compared without
		/// regard to case.
		/// </summary>
		private void RemoveRestrictedAssembliesFromCompilerParameters()
		{
			// Copied to a list first so the collection can be modified inside the second loop.
			var references = new List<string>();
			foreach (string reference in _compilerParameters.ReferencedAssemblies)
				references.Add(reference);

			foreach (var reference in references)
			{
				if (reference.Contains(@"ActiproSoftware", StringComparison.OrdinalIgnoreCase) ||
					reference.Contains("GdPicture", StringComparison.OrdinalIgnoreCase) ||
					reference.Contains("PDFNet", StringComparison.OrdinalIgnoreCase) ||
					reference.Contains("Aspose", StringComparison.OrdinalIgnoreCase))
				{
					_compilerParameters.ReferencedAssemblies.Remove(reference);
				}
			}
		}

		public void Save(string filePath)
		{
			// Cleared only after the save succeeds; an exception from SaveFile leaves Dirty set.
			syntaxEditor.Document.SaveFile(filePath, LineTerminator.Newline);
			Dirty = false;
		}

		public void SetInitialText(string text)
		{
			// Setting the text raises TextChanged, so Dirty is reset afterwards.
			syntaxEditor.Text = text;
			Dirty = false;
		}

		public void ShowExternalReferencesDialog()
		{
			// The dialog edits _compilerParameters directly, so on OK the restricted names are
			// filtered again and the resolver is resynchronised.
			using (var dialog = new MacroEditorExternalReferencesDialog(FindForm(), _compilerParameters))
			{
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					RemoveRestrictedAssembliesFromCompilerParameters();
					ResetDotNetProjectResolver();
				}
			}
		}

		#endregion

		private void errorList_ErrorDoubleClick(object sender, ErrorListEventArgs e)
		{
			try
			{
				// Compiler errors report 1-based line and column, while EditPosition is 0-based,
				// hence the subtraction. A position that no longer exists after later edits
				// throws, and the exception is only logged as a warning.
				syntaxEditor.Caret.Offset = syntaxEditor.SelectedView.PositionToOffset(new EditPosition(e.CompilerError.Line - 1, e.CompilerError.Column - 1));
				syntaxEditor.Select();
			}
			catch (Exception ex)
			{
				Log.Warning(ex, string.Empty, ex.Message, null);
			}
		}

		private void mainEditor_TextChanged(object sender, EventArgs e)
		{
			Dirty = true;
		}

		private void syntaxEditor_TriggerActivated(object sender, TriggerEventArgs e)
		{
			switch (e.Trigger.Key)
			{
				case "MemberListTrigger":
					// Reading backward from the token before the selection end, identifiers,
					// native type names and single-character dots are joined right to left into a
					// dotted name. Any other token sets Position to 0, which ends the loop. Each
					// dot raises nestLevel.
					TokenStream stream = syntaxEditor.Document.GetTokenStream(syntaxEditor.Document.Tokens.IndexOf(syntaxEditor.SelectedView.Selection.EndOffset - 1));
					string typeName = string.Empty;

					int nestLevel = 0;
					while (stream.Position > 0)
					{
						IToken token = stream.ReadReverse();
						switch (token.Key)
						{
							case "IdentifierToken":
							case "NativeTypeToken":
								typeName = syntaxEditor.Document.GetTokenText(token) + typeName;
								break;

							case "PunctuationToken":
								if ((token.Length == 1) && (syntaxEditor.Document.GetTokenText(token) == "."))
								{
									typeName = syntaxEditor.Document.GetTokenText(token) + typeName;
									nestLevel++;
								}
								else
									stream.Position = 0;
								break;

							default:
								stream.Position = 0;
								break;
						}
					}

					// Auto-translate native C# type names...
					if ((!string.IsNullOrEmpty(typeName) && (nestLevel == 0)))
					{
						switch (typeName)
						{
							case "bool":
								typeName = "System.Boolean";
								break;
							case "byte":
								typeName = "System.Byte";
								break;
							case "char":
								typeName = "System.Char";
								break;
							case "decimal":
								typeName = "System.Decimal";
								break;
							case "double":
								typeName = "System.Double";
								break;
							case "short":
								typeName = "System.Int16";
								break;
							case "int":
								typeName = "System.Int32";
								break;
							case "long":
								typeName = "System.Int64";
								break;
							case "object":
								typeName = "System.Object";
								break;
							case "sbyte":
								typeName = "System.SByte";
								break;
							case "float":
								typeName = "System.Single";
								break;
							case "string":
								typeName = "System.String";
								break;
							case "ushort":
								typeName = "System.UInt16";
								break;
							case "uint":
								typeName = "System.UInt32";
								break;
							case "ulong":
								typeName = "System.UInt64";
								break;
							case "void":
								typeName = "System.Void";
								break;
						}
					}

					// Show the member-list...
					if (!string.IsNullOrEmpty(typeName))
					{
						IntelliPromptMemberList memberList = syntaxEditor.IntelliPrompt.MemberList;
						memberList.ResetAllowedCharacters();
						memberList.Clear();

						Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
						foreach (Assembly loadedAssembly in loadedAssemblies)
						{
							// The lookup is case-sensitive and does not throw. The first loaded
							// assembly defining the type wins, and its members are listed
							// regardless of access and including static ones.
							Type type = loadedAssembly.GetType(typeName, false, false);
							if (type != null)
							{
								memberList.AddReflectionForTypeMembers(type, IntelliPromptTypeMemberFlags.AllMemberTypes | IntelliPromptTypeMemberFlags.AllAccessTypes | IntelliPromptTypeMemberFlags.Static);
								break;
							}
						}

						// The type was unrecognized, so add all namespaces and types...
						if (memberList.Count == 0)
						{
							// For an unrecognised name, the typed text goes in as the filter list,
							// and one flag entry per loaded assembly is built so the two arrays
							// line up by index.
							var haystack = new System.Collections.Specialized.StringCollection();
							haystack.Add(typeName);
							var assemblyFlags = new IntelliPromptNamespaceAndTypeFlags[loadedAssemblies.Length];
							for (int i = 0; i < assemblyFlags.Length; i++)
								assemblyFlags[i] = IntelliPromptNamespaceAndTypeFlags.NamespacesAndTypes | IntelliPromptNamespaceAndTypeFlags.Public;

							memberList.AddReflectionForAssemblyNamespacesAndTypes(loadedAssemblies, assemblyFlags, haystack, null, false);
							foreach (IntelliPromptMemberListItem item in memberList)
							{
								if (item.ImageIndex == 22)
									item.Description = string.Format("namespace <b>{0}</b>", item.Tag);
								else if (item.Tag is Type)
								{
									var type = (Type)item.Tag;

									// Order matters: enums are value types and are checked first.
									// Delegate types derive from Delegate and would otherwise fall
									// through to class.
									if (type.IsEnum)
										item.Description = string.Format("enum <b>{0}</b>", type.FullName);
									else if (type.IsInterface)
										item.Description = string.Format("interface <b>{0}</b>", type.FullName);
									else if (type.IsValueType)
										item.Description = string.Format("struct <b>{0}</b>", type.FullName);
									else if (type.IsSubclassOf(typeof(Delegate)))
										item.Description = string.Format("delegate <b>{0}</b>", type.FullName);
									else
										item.Description = string.Format("class <b>{0}</b>", type.FullName);
								}
							}
						}

						// The list is shown only when something was found, so an unknown name with
						// no matches shows nothing.
						if (memberList.Count > 0)
							memberList.Show();
					}

					break;
			}
		}

		#region Designer

		/// <summary>
		/// Disposes designer-owned components. The editor and tab controls are children of this
		/// control and are disposed through the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the split layout with the editor above and the tabbed output pane below. The tab
		/// texts set here are replaced by Localize, and the tab keys "Output" and "ErrorList" are
		/// the ones looked up by Compile and Localize.
		/// </summary>
		private void InitializeComponent()
		{
			var document = new Document();
			var outputTab = new UltraTab();
			var errorListTab = new UltraTab();
			this.ultraTabPageControl1 = new UltraTabPageControl();
			this.outputTextBox = new TextBox();
			this.ultraTabPageControl2 = new UltraTabPageControl();
			this.errorList = new ErrorListControl();
			this.mainSplitContainer = new SplitContainer();
			this.syntaxEditor = new SyntaxEditor();
			this.infoTabControl = new UltraTabControl();
			this.ultraTabSharedControlsPage1 = new UltraTabSharedControlsPage();
			this.ultraTabPageControl1.SuspendLayout();
			this.ultraTabPageControl2.SuspendLayout();
			this.mainSplitContainer.Panel1.SuspendLayout();
			this.mainSplitContainer.Panel2.SuspendLayout();
			this.mainSplitContainer.SuspendLayout();
			((ISupportInitialize)this.infoTabControl).BeginInit();
			this.infoTabControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// ultraTabPageControl1
			// 
			this.ultraTabPageControl1.Controls.Add(this.outputTextBox);
			this.ultraTabPageControl1.Location = new Point(1, 1);
			this.ultraTabPageControl1.Name = "ultraTabPageControl1";
			this.ultraTabPageControl1.Size = new Size(868, 165);
			// 
			// outputTextBox
			// 
			this.outputTextBox.BackColor = Color.White;
			this.outputTextBox.Dock = DockStyle.Fill;
			this.outputTextBox.Location = new Point(0, 0);
			this.outputTextBox.Multiline = true;
			this.outputTextBox.Name = "outputTextBox";
			this.outputTextBox.ReadOnly = true;
			this.outputTextBox.Size = new Size(868, 165);
			this.outputTextBox.TabIndex = 2;
			// 
			// ultraTabPageControl2
			// 
			this.ultraTabPageControl2.Controls.Add(this.errorList);
			this.ultraTabPageControl2.Location = new Point(-10000, -10000);
			this.ultraTabPageControl2.Name = "ultraTabPageControl2";
			this.ultraTabPageControl2.Size = new Size(868, 165);
			// 
			// errorList
			// 
			this.errorList.Dock = DockStyle.Fill;
			this.errorList.Location = new Point(0, 0);
			this.errorList.Name = "errorList";
			this.errorList.Size = new Size(868, 165);
			this.errorList.TabIndex = 0;
			this.errorList.ErrorDoubleClick += new ErrorListEventHandler(this.errorList_ErrorDoubleClick);
			// 
			// mainSplitContainer
			// 
			this.mainSplitContainer.Dock = DockStyle.Fill;
			this.mainSplitContainer.Location = new Point(0, 0);
			this.mainSplitContainer.Name = "mainSplitContainer";
			this.mainSplitContainer.Orientation = Orientation.Horizontal;
			this.mainSplitContainer.Panel1.Controls.Add(this.syntaxEditor);
			this.mainSplitContainer.Panel2.Controls.Add(this.infoTabControl);
			this.mainSplitContainer.Size = new Size(872, 571);
			this.mainSplitContainer.SplitterDistance = 376;
			this.mainSplitContainer.TabIndex = 7;
			// 
			// syntaxEditor
			// 
			this.syntaxEditor.AllowDrop = true;
			this.syntaxEditor.BracketHighlightingVisible = true;
			this.syntaxEditor.Dock = DockStyle.Fill;
			document.Filename = "Sample.txt";
			document.LineModificationMarkingEnabled = true;
			document.Outlining.Mode = OutliningMode.Automatic;
			this.syntaxEditor.Document = document;
			this.syntaxEditor.IntelliPrompt.DropShadowEnabled = true;
			this.syntaxEditor.IntelliPrompt.SmartTag.ClearOnDocumentModification = true;
			this.syntaxEditor.IntelliPrompt.SmartTag.MultipleSmartTagsEnabled = false;
			this.syntaxEditor.LineNumberMarginVisible = true;
			this.syntaxEditor.Location = new Point(0, 0);
			this.syntaxEditor.Name = "syntaxEditor";
			this.syntaxEditor.Size = new Size(872, 376);
			this.syntaxEditor.TabIndex = 2;
			this.syntaxEditor.TriggerActivated += new TriggerEventHandler(this.syntaxEditor_TriggerActivated);
			this.syntaxEditor.TextChanged += new EventHandler(this.mainEditor_TextChanged);
			// 
			// infoTabControl
			// 
			this.infoTabControl.Controls.Add(this.ultraTabSharedControlsPage1);
			this.infoTabControl.Controls.Add(this.ultraTabPageControl1);
			this.infoTabControl.Controls.Add(this.ultraTabPageControl2);
			this.infoTabControl.Dock = DockStyle.Fill;
			this.infoTabControl.Location = new Point(0, 0);
			this.infoTabControl.Name = "infoTabControl";
			this.infoTabControl.SharedControlsPage = this.ultraTabSharedControlsPage1;
			this.infoTabControl.Size = new Size(872, 191);
			this.infoTabControl.TabIndex = 0;
			this.infoTabControl.TabOrientation = TabOrientation.BottomLeft;
			outputTab.Key = "Output";
			outputTab.TabPage = this.ultraTabPageControl1;
			outputTab.Text = "Ausgabe";
			errorListTab.Key = "ErrorList";
			errorListTab.TabPage = this.ultraTabPageControl2;
			errorListTab.Text = "Fehlerliste";
			this.infoTabControl.Tabs.AddRange(new UltraTab[] { outputTab, errorListTab });
			// 
			// ultraTabSharedControlsPage1
			// 
			this.ultraTabSharedControlsPage1.Location = new Point(-10000, -10000);
			this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
			this.ultraTabSharedControlsPage1.Size = new Size(868, 165);
			// 
			// MacroEditor
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.mainSplitContainer);
			this.Name = "MacroEditor";
			this.Size = new Size(872, 571);
			this.ultraTabPageControl1.ResumeLayout(false);
			this.ultraTabPageControl1.PerformLayout();
			this.ultraTabPageControl2.ResumeLayout(false);
			this.mainSplitContainer.Panel1.ResumeLayout(false);
			this.mainSplitContainer.Panel2.ResumeLayout(false);
			this.mainSplitContainer.ResumeLayout(false);
			((ISupportInitialize)this.infoTabControl).EndInit();
			this.infoTabControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
