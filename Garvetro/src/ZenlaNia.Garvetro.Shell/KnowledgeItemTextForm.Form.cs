using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Collections;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The knowledge item text form's other half: a working copy of the knowledge item takes the entries, and the knowledge
	/// item takes the working copy's values when the entries are saved (<see cref="SaveChanges"/>, also on closing).
	/// The designer half is KnowledgeItemTextForm.Designer.cs.
	/// </summary>
	partial class KnowledgeItemTextForm
	{
		readonly KnowledgeItem _originalKnowledgeItem;
		KnowledgeItem _workingKnowledgeItem;
		bool _dirty;
		bool _eventsSuspended;
		bool _wordProcessorEntered;
		bool _gotUpdateToolbarsEventFromWordProcessor;
		DateTime _lastTextEditorModified;

		public KnowledgeItemTextForm(ProjectShell projectShell, KnowledgeItem knowledgeItem) : base(projectShell)
		{
			InitializeComponent();
			_originalKnowledgeItem = knowledgeItem;
			ClonePool.Reset();
			_workingKnowledgeItem = (KnowledgeItem)ClonePool.Instance.Clone(knowledgeItem, knowledgeItem.Project, GarvetroEntityCloneOptions.RetainOriginalId, false);
			ClonePool.Reset();

			wordProcessor.Enter += wordProcessor_Enter;
			wordProcessor.Modified += wordProcessor_Modified;
			wordProcessor.MouseUp += wordProcessor_MouseUp;
			wordProcessor.UpdateToolbar += wordProcessor_UpdateToolbar;
			wordProcessor.Validating += (sender, e) => TakeText();
			coreStatementEditor.Validating += (sender, e) =>
			{
				if (coreStatementEditor.Text.Equals(_workingKnowledgeItem.CoreStatement, StringComparison.Ordinal)) return;
				_workingKnowledgeItem.CoreStatementUpdateType = UpdateType.Manual;
				_workingKnowledgeItem.CoreStatement = coreStatementEditor.Text;
			};
			pageRangeEditor.Validating += (sender, e) =>
			{
				if (_workingKnowledgeItem.Reference != null) _workingKnowledgeItem.PageRange = _workingKnowledgeItem.PageRange.Update(pageRangeEditor.Text);
			};
			// A page range and a quotation type belong to a reference's knowledge item (the form shows them, and takes the page
			// range, only with a reference): without one the page box and the quotation type button take no input.
			pageRangeEditor.Enabled = quotationTypeButton.Enabled = _workingKnowledgeItem.Reference != null;
			referenceLabel.LinkClicked += (sender, e) => ProjectShell.ShowInReferenceEditor(_originalKnowledgeItem.Reference);
			// The quotation type button offers the quotation types; the chosen one goes into the working copy.
			var quotationTypeMenu = new ContextMenuStrip(components);
			foreach (var quotationType in Enum.GetValues(typeof(QuotationType)).Cast<QuotationType>().Distinct())
				quotationTypeMenu.Items.Add(ZenlaNia.Resources.ResourceHelper.GetEnumName(quotationType), null, (sender, e) => _workingKnowledgeItem.QuotationType = quotationType);
			quotationTypeButton.Click += (sender, e) => quotationTypeMenu.Show(quotationTypeButton, 0, quotationTypeButton.Height);
			groupsEditor.Validating += (sender, e) => TakeList(groupsEditor, _workingKnowledgeItem.Groups, text => GroupTextParser.Parse(text, _workingKnowledgeItem.Project));
			keywordsEditor.Validating += (sender, e) => TakeList(keywordsEditor, _workingKnowledgeItem.Keywords, text => KeywordTextParser.Parse(text, _workingKnowledgeItem.Project));
			_workingKnowledgeItem.PropertyChanged += workingKnowledgeItem_PropertyChanged;

			// Fill every editor from the working copy; the form starts unchanged.
			workingKnowledgeItem_PropertyChanged(_workingKnowledgeItem, new PropertyChangedEventArgs<KnowledgeItem>());
			_dirty = false;
		}

		/// <summary>The knowledge item the form edits.</summary>
		public KnowledgeItem KnowledgeItem => _originalKnowledgeItem;

		/// <summary>
		/// Takes the entries into the knowledge item: the word processor's text and the fields into the working copy, then the
		/// working copy's changed values into the knowledge item. Returns whether anything was changed.
		/// </summary>
		public bool SaveChanges()
		{
			if (!ValidateChildren()) return false;
			TakeText();
			_originalKnowledgeItem.ReplaceContentByEditItem(_workingKnowledgeItem, out var change);
			// The groups and keywords, whose descriptors set no value, are taken as lists.
			change |= TakeList(_originalKnowledgeItem.Groups, _workingKnowledgeItem.Groups) | TakeList(_originalKnowledgeItem.Keywords, _workingKnowledgeItem.Keywords);
			// The text's descriptor carries the plain text only; the RTF goes with it.
			if (string.CompareOrdinal(_originalKnowledgeItem.TextRtf, _workingKnowledgeItem.TextRtf) != 0)
			{
				_originalKnowledgeItem.TextRtf = _workingKnowledgeItem.TextRtf;
				change = true;
			}
			_dirty = false;
			return change;
		}

		/// <summary>The groups or keywords typed into the editor ("A; B") into the working copy's list; the editor shows the list as it is then.</summary>
		static void TakeList<T>(TextEditor editor, NotificationCollection<T> list, Func<string, List<T>> parse)
		{
			var text = editor.Text.TrimEnd(' ', ';');
			if (!text.Equals(list.ToString(), StringComparison.Ordinal)) list.ReplaceBy(parse(text));
			editor.Text = list.ToString();
		}

		/// <summary>Gives the list the working copy's entries, if they differ; returns whether they did.</summary>
		internal static bool TakeList<T>(NotificationCollection<T> list, NotificationCollection<T> working)
		{
			if (list.SequenceEqual(working)) return false;
			list.ReplaceBy(working.ToList());
			return true;
		}

		/// <summary>The special characters of the SpecialChars toolbar and menu, by their tools' keys.</summary>
		static readonly Dictionary<string, string> SpecialChars = new Dictionary<string, string>
		{
			["SpecialCharsNonBreakingSpace"] = "\u00A0",
			["SpecialCharsEnDash"] = "\u2013",
			["SpecialCharsEmDash"] = "\u2014",
			["SpecialCharsEllipsis"] = "\u2026",
			["SpecialCharsSection"] = "\u00A7",
		};

		/// <summary>
		/// The commands of the toolbars, menus and the word processor's context menus: saving, editing, the character formats
		/// and special characters (those that change the text only where it may be edited); others go to the base (Close).
		/// </summary>
		protected override void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
		{
			var editor = wordProcessor.Editor;
			switch (key)
			{
				case "Save":
					SaveChanges();
					return;
				case "Copy":
					editor.Copy();
					return;
				case "SelectAll":
					editor.SelectAll();
					return;
			}
			if (!editor.ReadOnly)
			{
				switch (key)
				{
					case "Undo":
						editor.Undo();
						break;
					case "Cut":
						editor.Cut();
						break;
					case "Paste":
						editor.Paste();
						break;
					case "Bold":
					case "Italic":
					case "Underline":
						var font = editor.SelectionFont ?? editor.Font;
						editor.SelectionFont = new Font(font, font.Style ^ (FontStyle)Enum.Parse(typeof(FontStyle), key));
						break;
					default:
						if (!SpecialChars.TryGetValue(key, out var specialChar))
						{
							base.PerformCommand(key, tool, listToolItem, tag);
							return;
						}
						editor.SelectedText = specialChar;
						break;
				}
				wordProcessor_Modified(wordProcessor);
				return;
			}
			base.PerformCommand(key, tool, listToolItem, tag);
		}

		/// <summary>The word processor's text, when it was edited, into the working copy (an empty text as no text).</summary>
		void TakeText()
		{
			if (_lastTextEditorModified == default) return;
			_eventsSuspended = true;
			try
			{
				_workingKnowledgeItem.TextRtf = string.IsNullOrWhiteSpace(wordProcessor.Editor.Text) ? string.Empty : wordProcessor.Editor.Rtf;
			}
			finally
			{
				_eventsSuspended = false;
			}
		}

		void LocalizeFormText()
		{
			Text = string.IsNullOrEmpty(_workingKnowledgeItem.CoreStatement) ? ZenlaNia.Resources.ResourceHelper.GetEnumName(_workingKnowledgeItem.QuotationType) : _workingKnowledgeItem.CoreStatement;
		}

		void RefreshPageRangeLabel()
		{
			pageRangeLabel.Text = _workingKnowledgeItem.PageRange.NumberingType.ToString();
		}

		/// <summary>A click outside the word processor, once it has had the focus, takes its text into the working copy.</summary>
		void EvaluateMessageFilterMouseDown()
		{
			if (!_wordProcessorEntered || !_dirty) return;
			if (wordProcessor.ClientRectangle.Contains(wordProcessor.PointToClient(Cursor.Position))) return;
			TakeText();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Application.AddMessageFilter(this);
			_originalKnowledgeItem.Project.AllKnowledgeItems.CollectionChanged += AllKnowledgeItems_CollectionChanged;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (_dirty && !e.Cancel) SaveChanges();
			base.OnFormClosing(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Application.RemoveMessageFilter(this);
			_originalKnowledgeItem.Project.AllKnowledgeItems.CollectionChanged -= AllKnowledgeItems_CollectionChanged;
			_workingKnowledgeItem.PropertyChanged -= workingKnowledgeItem_PropertyChanged;
			base.OnFormClosed(e);
		}

		/// <summary>A form whose knowledge item was removed closes without saving.</summary>
		void AllKnowledgeItems_CollectionChanged(object sender, CollectionChangedEventArgs<KnowledgeItem> e)
		{
			if (e.ChangeType != CollectionChangeType.Remove || !e.HasRecords) return;
			foreach (var record in e.Records)
			{
				if (record.Item != _originalKnowledgeItem) continue;
				_dirty = false;
				Close();
				return;
			}
		}
	}
}
