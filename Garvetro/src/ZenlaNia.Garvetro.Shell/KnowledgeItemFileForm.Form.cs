using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The knowledge item file form's other half: a knowledge item that is a file (an image, a PDF, a web page) with its
	/// preview. A working copy takes the entries; the knowledge item takes the working copy's values when they are saved
	/// (<see cref="SaveChanges"/>, also on closing). A new knowledge item (one not in its project yet) takes its address from
	/// the address editor. The designer half is KnowledgeItemFileForm.Designer.cs.
	/// </summary>
	partial class KnowledgeItemFileForm : ICanPerformCommand
	{
		readonly KnowledgeItem _originalKnowledgeItem;
		KnowledgeItem _workingKnowledgeItem;
		bool _dirty;
		readonly bool _isNew;

		public KnowledgeItemFileForm(ProjectShell projectShell, KnowledgeItem knowledgeItem) : base(projectShell)
		{
			InitializeComponent();
			_originalKnowledgeItem = knowledgeItem;
			_isNew = !knowledgeItem.IsBound;
			ClonePool.Reset();
			_workingKnowledgeItem = (KnowledgeItem)ClonePool.Instance.Clone(knowledgeItem, knowledgeItem.Project, GarvetroEntityCloneOptions.RetainOriginalId, false);
			ClonePool.Reset();
			addressEditor.ReadOnly = !_isNew;
			// A page range belongs to a reference's knowledge item (the form takes it only with a reference): without one the page box takes no input.
			pageRangeEditor.Enabled = _workingKnowledgeItem.Reference != null;
			_workingKnowledgeItem.PropertyChanged += workingKnowledgeItem_PropertyChanged;
		}

		/// <summary>The knowledge item the form edits.</summary>
		public KnowledgeItem KnowledgeItem => _originalKnowledgeItem;

		/// <summary>Takes the entries into the knowledge item (the working copy's changed values). Returns whether anything was changed.</summary>
		public bool SaveChanges()
		{
			if (!ValidateChildren()) return false;
			_originalKnowledgeItem.ReplaceContentByEditItem(_workingKnowledgeItem, out var change);
			// The groups and keywords, whose descriptors set no value, are taken as lists.
			change |= KnowledgeItemTextForm.TakeList(_originalKnowledgeItem.Groups, _workingKnowledgeItem.Groups) | KnowledgeItemTextForm.TakeList(_originalKnowledgeItem.Keywords, _workingKnowledgeItem.Keywords);
			if (_isNew && _originalKnowledgeItem.Address != _workingKnowledgeItem.Address)
			{
				_originalKnowledgeItem.Address = _workingKnowledgeItem.Address;
				change = true;
			}
			_dirty = false;
			return change;
		}

		/// <summary>Save (the File menu's and the standard toolbar's) takes the entries into the knowledge item; others go to the base (Close).</summary>
		protected override void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
		{
			if (key == "Save") SaveChanges();
			else base.PerformCommand(key, tool, listToolItem, tag);
		}

		/// <summary>"AttachFile" (the preview's link on a knowledge item without a file) puts the focus into the address editor of a new knowledge item.</summary>
		void ICanPerformCommand.PerformCommand(string key, object tag)
		{
			if (key == "AttachFile" && _isNew) addressEditor.Focus();
		}

		void LocalizeFormText()
		{
			Text = string.IsNullOrEmpty(_workingKnowledgeItem.CoreStatement) ? ZenlaNia.Resources.ResourceHelper.GetEnumName(_workingKnowledgeItem.QuotationType) : _workingKnowledgeItem.CoreStatement;
		}

		void RefreshPageRangeLabel()
		{
			pageRangeLabel.Text = _workingKnowledgeItem.PageRange.NumberingType.ToString();
		}

		void RefreshGroupsEditor()
		{
			groupsEditor.Text = _workingKnowledgeItem.Groups.ToString();
		}

		void RefreshKeywordsEditor()
		{
			keywordsEditor.Text = _workingKnowledgeItem.Keywords.ToString();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Every editor is filled from the working copy (and the preview shows the file); the form starts unchanged.
			workingKnowledgeItem_PropertyChanged(_workingKnowledgeItem, new PropertyChangedEventArgs<KnowledgeItem>());
			_dirty = false;
			_originalKnowledgeItem.Project.AllKnowledgeItems.CollectionChanged += ProjectThoughts_CollectionChanged;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (_dirty && !e.Cancel) SaveChanges();
			base.OnFormClosing(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_originalKnowledgeItem.Project.AllKnowledgeItems.CollectionChanged -= ProjectThoughts_CollectionChanged;
			_workingKnowledgeItem.PropertyChanged -= workingKnowledgeItem_PropertyChanged;
			base.OnFormClosed(e);
		}
	}
}
