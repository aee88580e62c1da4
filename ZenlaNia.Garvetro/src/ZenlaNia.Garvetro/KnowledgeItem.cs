using System;
using System.Linq;
using System.Runtime.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A knowledge item (quotation, idea, comment...), usually of a reference.</summary>
	[DataContract]
	public sealed partial class KnowledgeItem : GarvetroEntity<KnowledgeItem, KnowledgeItemPropertyDescriptor, KnowledgeItemPropertyId>, IHasLinkedResource, IHasPageRange
	{
		internal KnowledgeItemData _valueData = new KnowledgeItemData();

		#region Constructors

		public KnowledgeItem(Project project) : this(project, Guid.Empty, true) { }

		internal KnowledgeItem(Project project, Guid id, bool createNewId) : base(project, id, createNewId)
		{
			BeginInitialize();
		}

		internal KnowledgeItem(Project project, KnowledgeItem template, GarvetroEntityCloneOptions options) : this(project, template.Id, options.CreateNewId)
		{
			_valueData = template._valueData.Clone();
			_valueData.Address = template.Address?.CloneFor(options.LinkedResourceCloneOption, project);
			if (ReferenceEquals(project, template.Project)) _categories.AddRange(template._categories);
			// A copy in the same project (a form's working copy) belongs to the same reference; a reference's copied quotations get theirs when added to it.
			if (ReferenceEquals(project, template.Project)) _reference = template._reference;
			_keywords.AddRange(template._keywords.Select(keyword => project.Keywords.FindKey(keyword.Key) ?? project.Keywords.Add(new Keyword(project, keyword, options))).ToList());
			_groups.AddRange(template._groups.Select(group => project.Groups.FindKey(group.Key) ?? project.Groups.Add(new Group(project, group, options))).ToList());
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}
		#endregion

		#region Properties

		public string CoreStatement
		{
			get => _valueData.CoreStatement;
			set => Set(ref _valueData.CoreStatement, value, KnowledgeItemPropertyDescriptor.CoreStatement);
		}

		/// <summary>The automatic core statement: the text's first eight words (see <see cref="ShortTitleHelper.Shorten"/>).</summary>
		public string BuildAutoCoreStatement() => ShortTitleHelper.Shorten(Text, 8);

		public string Text
		{
			get => _valueData.Text;
			set => Set(ref _valueData.Text, value, KnowledgeItemPropertyDescriptor.Text);
		}

		public string ImageDescription
		{
			get => _valueData.ImageDescription;
			set => Set(ref _valueData.ImageDescription, value, KnowledgeItemPropertyDescriptor.ImageDescription);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, KnowledgeItemPropertyDescriptor.Notes);
		}

		public override string FullName => string.IsNullOrEmpty(CoreStatement) ? Text : CoreStatement;

		public override bool IsBound => Project != null && Project.AllKnowledgeItems.Contains(this);
		#endregion

		internal Reference _reference;
		internal ParentedKeyedGarvetroEntityCollection<Keyword, KnowledgeItem> _keywords;
		internal ParentedKeyedGarvetroEntityCollection<Group, KnowledgeItem> _groups;
		internal ParentedGarvetroEntityCollection<Category, KnowledgeItem> _categories;

		/// <summary>A knowledge item of <paramref name="reference"/> (added to it when added to its <see cref="Reference.Quotations"/>).</summary>
		public KnowledgeItem(Reference reference) : this(reference.Project)
		{
			_reference = reference;
		}

		public KnowledgeItem(Reference reference, QuotationType quotationType) : this(reference)
		{
			_valueData.QuotationType = quotationType;
		}

		void BeginInitialize()
		{
			_keywords = new ParentedKeyedGarvetroEntityCollection<Keyword, KnowledgeItem>(this, e => { OnPropertyChanged(KnowledgeItemPropertyDescriptor.Keywords, null, e); TrackLinkOwners(e, KeywordPropertyDescriptor.KnowledgeItems); });
			_groups = new ParentedKeyedGarvetroEntityCollection<Group, KnowledgeItem>(this, e => OnPropertyChanged(KnowledgeItemPropertyDescriptor.Groups, null, e));
			_categories = new ParentedGarvetroEntityCollection<Category, KnowledgeItem>(this, e => { OnPropertyChanged(KnowledgeItemPropertyDescriptor.Categories, null, e); TrackLinkOwners(e, CategoryPropertyDescriptor.KnowledgeItems); });
		}

		/// <summary>
		/// The links between knowledge items and their categories and keywords are stored from the
		/// category's and keyword's side (their ordered knowledge-item lists): a change of this
		/// item's list changes theirs.
		/// </summary>
		void TrackLinkOwners<T>(CollectionChangedEventArgs<T> e, IPropertyDescriptor ownerProperty) where T : GarvetroEntity
		{
			if (!IsBound) return;
			foreach (var record in e.Records)
				if (record.Item.IsBound) Project.PersistenceManager.TrackModified(record.Item, ownerProperty);
		}

		/// <summary>The reference the knowledge item belongs to; null for one of the project only.</summary>
		public Reference Reference => _reference;

		public ParentedKeyedGarvetroEntityCollection<Keyword, KnowledgeItem> Keywords => _keywords;

		public ParentedKeyedGarvetroEntityCollection<Group, KnowledgeItem> Groups => _groups;

		public NotificationCollection<Category> Categories => _categories;

		/// <summary>The format the text was last given in: RTF where there is RTF, else plain text.</summary>
		public TextFormat TextSourceTextFormat => string.IsNullOrEmpty(_valueData.TextRtf) ? TextFormat.Text : TextFormat.Rtf;

		/// <summary>Whether the text's RTF holds more than formatted text (pictures, tables, objects).</summary>
		public TextComplexity TextComplexity => _valueData.TextRtf.ContainsRtfPict() || _valueData.TextRtf.Contains("\\trowd") || _valueData.TextRtf.Contains("\\object") ? TextComplexity.Complex : TextComplexity.Simple;

		/// <summary>The text as RTF (a text given as plain text only, as RTF made from it); setting it also sets <see cref="Text"/> to the RTF's plain text.</summary>
		public string TextRtf
		{
			get => string.IsNullOrEmpty(_valueData.TextRtf) && !string.IsNullOrEmpty(_valueData.Text) ? RtfUtility.PlainTextToRtf(_valueData.Text) : _valueData.TextRtf;
			set
			{
				value = value ?? string.Empty;
				if (string.CompareOrdinal(value, TextRtf) == 0) return;
				var oldValue = _valueData.Text;
				_valueData.TextRtf = value;
				_valueData.Text = KnowledgeItemPropertyDescriptor.Text.Clean(value.RtfToPlainText());
				OnPropertyChanged(KnowledgeItemPropertyDescriptor.Text, oldValue);
			}
		}

		/// <summary>The pages of the reference the knowledge item is about.</summary>
		public PageRange PageRange
		{
			get => _valueData.PageRange;
			set => Set(ref _valueData.PageRange, value ?? PageRange.Empty, KnowledgeItemPropertyDescriptor.PageRange);
		}

		/// <summary>Pages of a knowledge item follow the numbering of its reference.</summary>
		public bool UseNumberingTypeOfParentDocument => _reference != null;

		/// <summary>The file or web address of a file knowledge item.</summary>
		public LinkedResource Address
		{
			get => LinkedResource.WithParent(_valueData.Address, this);
			set => Set(ref _valueData.Address, value, KnowledgeItemPropertyDescriptor.Address);
		}

		public KnowledgeItemType KnowledgeItemType
		{
			get => _valueData.KnowledgeItemType;
			set => Set(ref _valueData.KnowledgeItemType, value, KnowledgeItemPropertyDescriptor.KnowledgeItemType);
		}

		public QuotationType QuotationType
		{
			get => _valueData.QuotationType;
			set => Set(ref _valueData.QuotationType, value, KnowledgeItemPropertyDescriptor.QuotationType);
		}

		public UpdateType CoreStatementUpdateType
		{
			get => _valueData.CoreStatementUpdateType;
			set => Set(ref _valueData.CoreStatementUpdateType, value, KnowledgeItemPropertyDescriptor.CoreStatementUpdateType);
		}
	}

	/// <summary>The stored values of a <see cref="KnowledgeItem"/>.</summary>
	[Serializable]
	internal sealed class KnowledgeItemData
	{
		public string CoreStatement = string.Empty;
		public string Text = string.Empty;
		public string ImageDescription = string.Empty;
		public string Notes = string.Empty;
		public string TextRtf = string.Empty;
		public PageRange PageRange = PageRange.Empty;
		public KnowledgeItemType KnowledgeItemType;
		public QuotationType QuotationType;
		public UpdateType CoreStatementUpdateType;
		public LinkedResource Address;
		public ReferencePropertyId? MirrorsReferencePropertyId;
		public short Relevance;

		public KnowledgeItemData Clone() => (KnowledgeItemData)MemberwiseClone();
	}
}
