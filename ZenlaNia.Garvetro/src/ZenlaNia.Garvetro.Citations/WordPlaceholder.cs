using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json;
using ZenlaNia.Garvetro.WordAddIn.Interop;

namespace ZenlaNia.Garvetro.Citations
{
	/// <summary>
	/// A placeholder of the Word add-in: an ADDIN field inside a content control, both tagged
	/// "GarvetroPlaceholder#&lt;guid&gt;", whose code holds the placeholder as Base64 JSON. Its entries are stored in
	/// document order; formatting sorts a copy of them by the citation style.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class WordPlaceholder : Placeholder, IDisposable, INotifyPropertyChanged
	{
		const string TagPrefix = "GarvetroPlaceholder#";

		List<WordPlaceholderEntry> _entriesSorted;
		string _associateWithPlaceholderTag;
		bool _isDirty;
		bool _eventsSuspended;
		readonly List<string> _pendingPropertyChanges = new List<string>();

		/// <summary>A placeholder read from its field code (JSON).</summary>
		[JsonConstructor]
		public WordPlaceholder()
		{
			Entries = new WordPlaceholderEntryCollection(this);
		}

		public WordPlaceholder(WordPublication publication, WordField field) : this()
		{
			WordPublication = publication;
			WordField = field;
			Tag = field?.Tag;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public WordPublication WordPublication { get; set; }

		public WordField WordField { get; set; }

		public string Tag { get; set; }

		/// <summary>The tag of the placeholder this one belongs with (e.g. a citation and its partner in a footnote).</summary>
		[JsonProperty]
		public string AssociateWithPlaceholderTag
		{
			get { return _associateWithPlaceholderTag; }
			set
			{
				if (_associateWithPlaceholderTag == value) return;
				_associateWithPlaceholderTag = value;
				OnPropertyChanged(nameof(AssociateWithPlaceholderTag));
			}
		}

		[JsonProperty]
		public WordPlaceholderEntryCollection Entries { get; private set; }

		/// <summary>The version of the add-in that last wrote the placeholder.</summary>
		[JsonProperty]
		public string WAIVersion { get; set; }

		/// <summary>The placeholder changed since its field code was last written.</summary>
		public bool IsDirty
		{
			get { return _isDirty; }
			set
			{
				if (_isDirty == value) return;
				_isDirty = value;
				OnPropertyChanged(nameof(IsDirty));
			}
		}

		/// <summary>The citations last made for the placeholder; null: made anew by the next <see cref="PrepareEmit"/>.</summary>
		public TextUnitCollection FormattedText { get; set; }

		/// <summary>
		/// The position of the placeholder in the document's reading order: its place in the main text, for a
		/// placeholder in a footnote the place of the footnote's mark.
		/// </summary>
		public int IndexForSorting
		{
			get
			{
				var result = WordField?.Result;
				if (result == null) return int.MaxValue;
				if (result.StoryType == WdStoryType.wdFootnotesStory) return result.Footnotes[1].Reference.Start;
				return result.Start;
			}
		}

		public override int FootnoteIndex { get; set; }

		public override string FootnoteReference { get; set; }

		public override bool IsInsideBrackets => false;

		public override bool IsInsideParentheses => false;

		public override bool IsInsideSlashes => false;

		/// <summary>True when every entry has a reference.</summary>
		public override bool IsReady => Entries.TrueForAll(entry => entry.Reference != null);

		public override Publication Publication => WordPublication;

		public override StoryRangeType StoryRangeType => WordField != null && WordField.StoryType == WdStoryType.wdFootnotesStory ? StoryRangeType.Footnote : StoryRangeType.BodyText;

		public override IEnumerable<PlaceholderEntry> GetEntries()
		{
			return (_entriesSorted ?? (IEnumerable<WordPlaceholderEntry>)Entries).Cast<PlaceholderEntry>();
		}

		internal override bool NeedsCharacterCasingForFootnoteCitation(AutoFirstLetterCapitalization autoFirstLetterCapitalization) => false;

		internal override bool NeedsCharacterCasingForInTextCitation() => false;

		/// <summary>
		/// Sorts a copy of the entries by the style's rule set for the placeholder's story: author, year and title, or
		/// the references' places in the bibliography; otherwise document order. Entries without a reference go last.
		/// </summary>
		internal override void SortEntries(CitationStyle citationStyle)
		{
			_entriesSorted = new List<WordPlaceholderEntry>(Entries);
			if (_entriesSorted.Count < 2) return;

			CitationRuleSet ruleSet = StoryRangeType == StoryRangeType.Footnote ? (CitationRuleSet)citationStyle.FootnoteRuleSet : citationStyle.InTextCitationRuleSet;
			var references = _entriesSorted.Where(entry => entry.Reference != null).Select(entry => entry.Reference).Distinct().ToList();
			switch (ruleSet.SortOption)
			{
				case CitationStyleSortOption.AuthorYearTitle:
					references.Sort(ReferenceComparer.AuthorYearTitle);
					break;
				case CitationStyleSortOption.IndexInBibliography:
					var bibliography = WordPublication.CitationManager.BibliographyCitations;
					references.Sort((x, y) => bibliography.IndexInBibliographyOf(x).CompareTo(bibliography.IndexInBibliographyOf(y)));
					break;
				default:
					return;
			}

			var documentOrder = new List<WordPlaceholderEntry>(Entries);
			_entriesSorted.Sort((x, y) =>
			{
				if (x.Reference == null || y.Reference == null)
					return x.Reference == y.Reference ? documentOrder.IndexOf(x).CompareTo(documentOrder.IndexOf(y)) : x.Reference == null ? 1 : -1;
				var result = references.IndexOf(x.Reference).CompareTo(references.IndexOf(y.Reference));
				return result != 0 ? result : documentOrder.IndexOf(x).CompareTo(documentOrder.IndexOf(y));
			});
		}

		internal override void SortEntries(Comparer<PlaceholderEntry> comparer)
		{
			if (_entriesSorted == null) _entriesSorted = new List<WordPlaceholderEntry>(Entries);
			_entriesSorted.Sort(comparer);
		}

		/// <summary>
		/// The placeholder's citations for Word (made once and kept in <see cref="FormattedText"/>);
		/// <paramref name="isComplete"/>: the placeholder has entries and each has a reference.
		/// </summary>
		internal WordPlaceholderCitation PrepareEmit(out bool isComplete)
		{
			isComplete = Entries.Count > 0 && IsReady;
			if (FormattedText == null)
			{
				var textUnits = new TextUnitCollection();
				foreach (var entry in GetEntries())
				{
					if (entry.BibOnly) continue;
					var citation = entry.GetCitation();
					if (citation != null) textUnits.AddRange(citation.GetTextUnits());
				}
				FormattedText = textUnits;
			}
			return new WordPlaceholderCitation { Tag = Tag, TextUnits = FormattedText.ToArray() };
		}

		/// <summary>
		/// Makes the entry's switches agree: /persononly with /yearonly, and /bibonly with /nobib, exclude each other,
		/// so an entry given both keeps neither.
		/// </summary>
		internal void ValidatePlaceholderParamters(WordPlaceholderEntry entry)
		{
			if (entry.PersonOnly && entry.YearOnly)
			{
				entry.PersonOnly = false;
				entry.YearOnly = false;
			}
			if (entry.BibOnly && entry.NoBib)
			{
				entry.BibOnly = false;
				entry.NoBib = false;
			}
		}

		/// <summary>Gives the placeholder, its field and its content control a new tag (a copied field carries its original's).</summary>
		internal void SetNewTag()
		{
			Tag = TagPrefix + Guid.NewGuid();
			if (WordField == null) return;
			WordField.Tag = Tag;
			var contentControl = WordField.Result?.ParentContentControl;
			if (contentControl != null) contentControl.Tag = Tag;
			IsDirty = true;
		}

		/// <summary>Locks the placeholder's content control, so it can't be edited or deleted in Word.</summary>
		internal void SetLock()
		{
			var contentControl = WordField?.Result?.ParentContentControl;
			if (contentControl == null) return;
			contentControl.LockContents = true;
			contentControl.LockContentControl = true;
		}

		public void SuspendEvents()
		{
			_eventsSuspended = true;
		}

		/// <summary>Ends <see cref="SuspendEvents"/>; the changes made meanwhile are reported once each, unless <paramref name="raisePendingEvents"/> is false.</summary>
		public void ResumeEvents(bool raisePendingEvents = true)
		{
			_eventsSuspended = false;
			var pending = _pendingPropertyChanges.Distinct().ToList();
			_pendingPropertyChanges.Clear();
			if (!raisePendingEvents) return;
			foreach (var propertyName in pending) OnPropertyChanged(propertyName);
		}

		void OnPropertyChanged(string propertyName)
		{
			if (_eventsSuspended)
			{
				_pendingPropertyChanges.Add(propertyName);
				return;
			}
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Lets go of the Word field (the placeholder left its collection).</summary>
		public void Dispose()
		{
			WordField = null;
			PropertyChanged = null;
		}
	}
}
