using ZenlaNia.Garvetro;
using System;
using System.Collections.Generic;
using System.Text;


namespace ZenlaNia.Garvetro.Citations.OpenDocument
{
	/// <summary>
	/// Text indexes used by these methods are offsets into the concatenation of all node texts,
	/// taken in list order.
	/// </summary>
	class TextNodeCollection : List<TextNode>
	{
		public TextNodeCollection() { }

		/// <summary>
		/// Gets the concatenated text of all nodes in the collection.
		/// </summary>
		internal string Text
		{
			get
			{
				StringBuilder text = new StringBuilder();
				foreach (TextNode textNode in this)
				{
					text.Append(textNode.Text);
				}
				return text.ToString();
			}
		}

		/// <summary>
		/// Gets the <see cref="TextNode"/> associated with the specified XML node.
		/// </summary>
		/// <param name="xmlNode">The <see cref="XmlNode"/> to find in the collection.</param>
		/// <returns>The <see cref="TextNode"/> from the collection whose XML node is the specified node; or null if not found.</returns>
		internal TextNode Find(System.Xml.XmlNode xmlNode)
		{
			// Matches by reference and returns the first node wrapping exactly this XmlNode.
			return this.Find(findTextNode => (findTextNode.XmlNode == xmlNode));
		}

		/// <summary>
		/// Gets the node at the specified overall text index.
		/// </summary>
		/// <param name="index">The overall text index of the node to be returned.</param>
		/// <param name="includeLastChar">Whether a node whose text ends exactly at the index is returned.</param>
		/// <returns>The TextNode containing the index.</returns>
		/// <remarks>
		/// If the index lies beyond the end of the text, the last node in the collection is returned.
		/// </remarks>
		public TextNode GetTextNodeAtTextIndex(int index, bool includeLastChar)
		{
			int offset = 0;
			foreach (TextNode textNode in this)
			{
				offset += textNode.Text.Length;
				// A node ending exactly at the index is returned only when includeLastChar is set;
				// otherwise the search continues to the node that starts there.
				if (includeLastChar && offset == index)
				{
					return textNode;
				}
				else if (offset > index)
				{
					return textNode;
				}
			}

			// On an empty collection this throws ArgumentOutOfRangeException.
			return this[Count - 1];
		}

		/// <summary>
		/// Gets the text index of the specified <see cref="TextNode"/>.
		/// </summary>
		/// <param name="textNode">The <see cref="TextNode"/> to retrieve the text index for.</param>
		/// <returns>The text index of the node, or -1 if the node is not in the collection.</returns>
		public int GetTextIndex(TextNode textNode)
		{
			int textIndex = 0;

			foreach (TextNode tn in this)
			{
				if (tn == textNode)
					return textIndex;

				textIndex += tn.Text.Length;
			}

			return -1;
		}
	}
	/// <summary>
	/// The node collection for the document body; footnote text is kept separately in
	/// FootnoteNodeCollection.
	/// </summary>
	class BodyTextNodeCollection : TextNodeCollection, IOpenDocumentStoryRange
	{
		OpenDocumentDoc _document;
		/// <summary>
		/// Starts true, so a freshly read collection counts as needing a refresh.
		/// </summary>
		bool _needsRefresh = true;

		public BodyTextNodeCollection(OpenDocumentDoc document)
		{
			_document = document;
		}

		/// <summary>
		/// Gets the owner <see cref="OpenDocumentDoc"/> for this collection.
		/// </summary>
		public OpenDocumentDoc Document
		{
			get { return _document; }
		}

		/// <summary>
		/// Gets or sets whether the collection should be refreshed when the parent document is saved.
		/// </summary>
		internal bool NeedsRefresh
		{
			get { return _needsRefresh; }
			set { _needsRefresh = value; }
		}

		/// <summary>
		/// A note-body lives in a footnote, so its position is mapped into the body: the index of
		/// the node wrapping the note's parent, plus where the note-body text first occurs in that
		/// parent's InnerText.
		/// </summary>
		internal int GetNearestBodyTextIndex(TextNode textNode)
		{
			if (textNode.XmlNode.NodeType == System.Xml.XmlNodeType.Element && String.CompareOrdinal(textNode.XmlNode.LocalName, "note-body") == 0)
			{
				System.Xml.XmlNode footnote = textNode.XmlNode.SelectSingleNode("ancestor::text:note", OpenDocumentDoc.NamespaceManager);
				TextNode textNodeInBody = this.Find(footnote.ParentNode);
				// IndexOf is ordinal and case-insensitive and takes the first match, so identical
				// text earlier in the same parent yields that earlier position.
				int textNodeIndex = this.GetTextIndex(textNodeInBody) + footnote.ParentNode.InnerText.IndexOf(textNode.XmlNode.InnerText, System.StringComparison.OrdinalIgnoreCase);
				return textNodeIndex;
			}
			else
			{
				return this.GetTextIndex(textNode);
			}
		}

		#region IOpenDocumentStoryRange Members

		TextNode IOpenDocumentStoryRange.Find(System.Xml.XmlNode xmlNode)
		{
			return this.Find(xmlNode);
		}

		bool IOpenDocumentStoryRange.NeedsRefresh
		{
			get
			{
				return this.NeedsRefresh;
			}
			set
			{
				this.NeedsRefresh = value;
			}
		}

		TextNodeCollection IOpenDocumentStoryRange.Nodes
		{
			get { return this; }
		}

		IStoryRange IOpenDocumentStoryRange.StoryRangeInternal
		{
			get { return _document; }
		}

		#endregion
	}
	/// <summary>
	/// One footnote as a story range over its own node collection; the note mark is held in
	/// NoteCitation and is not part of Text.
	/// </summary>
	sealed class Footnote : IStoryRange
	{
		FootnoteNodeCollection _nodes;
		OpenDocumentDoc _document;
		string _noteCitation;

		internal Footnote(OpenDocumentDoc document)
		{
			_document = document;
			_nodes = new FootnoteNodeCollection(this);
		}

		/// <summary>
		/// Gets the owner <see cref="OpenDocumentDoc"/> for this footnote.
		/// </summary>
		public OpenDocumentDoc Document
		{
			get { return _document; }
		}

		/// <summary>
		/// Gets the node collection associated with this footnote.
		/// </summary>
		internal FootnoteNodeCollection Nodes
		{
			get { return _nodes; }
		}

		/// <summary>
		/// Gets the note citation associated with this footnote.
		/// </summary>
		public string NoteCitation
		{
			get { return _noteCitation; }
			internal set {_noteCitation = value;}
		}

		/// <summary>
		/// Gets the text associated with this footnote.
		/// </summary>
		public string Text
		{
			get { return _nodes.Text; }
		}

		/// <summary>
		/// Gets the <see cref="StaticRange" /> associated with this footnote.
		/// </summary>
		public StaticRange GetRange()
		{
			// The range covers the whole footnote text, with its length taken at the time of the
			// call.
			return new StaticRange(_nodes, 0, this.Text.Length);
		}

		public StaticRange GetRange(int start, int end)
		{
			return new StaticRange(_nodes, start, end);
		}
		#region IStoryRange Members

		IFormattableDocument IStoryRange.Document
		{
			get { return Document; }
		}

		IStaticRange IStoryRange.Range
		{
			get { return GetRange(); }
		}

		StoryRangeType IStoryRange.StoryRangeType
		{
			get { return StoryRangeType.Footnote; }
		}

		string IStoryRange.Text
		{
			get { return Text; }
		}

		IStaticRange IStoryRange.GetRange(int start, int end)
		{
			return this.GetRange(start, end);
		}

		#endregion
	}
	/// <summary>
	/// Read-only view of the footnotes; only the reader fills it, through InnerItems. The
	/// IStoryRange members cast to Footnote, so any other range type throws InvalidCastException,
	/// and the mutating members go through ReadOnlyCollection, which throws NotSupportedException.
	/// </summary>
	sealed class FootnoteCollection : System.Collections.ObjectModel.ReadOnlyCollection<Footnote>, IList<IStoryRange>
	{
		OpenDocumentDoc _document;
		List<Footnote> _innerItems;

		internal FootnoteCollection(OpenDocumentDoc document) : this(document, new List<Footnote>())
		{
		}

		FootnoteCollection(OpenDocumentDoc document, List<Footnote> innerItems)
			: base(innerItems)
		{
			_document = document;
			_innerItems = innerItems;
		}

		/// <summary>
		/// Gets the parent <see cref="OpenDocumentDoc"/> for this collection.
		/// </summary>
		public OpenDocumentDoc Document
		{
			get { return _document; }
		}

		/// <summary>
		/// Gets the inner list of items.
		/// </summary>
		internal List<Footnote> InnerItems
		{
			get { return _innerItems; }
		}

		#region IList<IStoryRange> Members

		int IList<IStoryRange>.IndexOf(IStoryRange item)
		{
			return IndexOf((Footnote)item);
		}

		void IList<IStoryRange>.Insert(int index, IStoryRange item)
		{
			((IList<Footnote>)this).Insert(index, (Footnote)item);
		}

		void IList<IStoryRange>.RemoveAt(int index)
		{
			((IList<Footnote>)this).RemoveAt(index);
		}

		IStoryRange IList<IStoryRange>.this[int index]
		{
			get { return this[index]; }
			set { ((IList<Footnote>)this)[index] = (Footnote)value; }
		}

		#endregion

		#region ICollection<IStoryRange> Members

		void ICollection<IStoryRange>.Add(IStoryRange item)
		{
			((ICollection<Footnote>)this).Add((Footnote)item);
		}

		void ICollection<IStoryRange>.Clear()
		{
			((ICollection<Footnote>)this).Clear();
		}

		bool ICollection<IStoryRange>.Contains(IStoryRange item)
		{
			return Contains((Footnote)item);
		}

		void ICollection<IStoryRange>.CopyTo(IStoryRange[] array, int arrayIndex)
		{
			// The base CopyTo needs a Footnote[], so the items are staged in an array of the same
			// length at arrayIndex, then copied over from position 0.
			Footnote[] items = new Footnote[array.Length];
			this.CopyTo(items, arrayIndex);
			items.CopyTo(array, 0);
		}

		bool ICollection<IStoryRange>.IsReadOnly
		{
			get { return ((ICollection<Footnote>)this).IsReadOnly; }
		}

		bool ICollection<IStoryRange>.Remove(IStoryRange item)
		{
			return ((ICollection<Footnote>)this).Remove((Footnote)item);
		}

		#endregion

		#region IEnumerable<IStoryRange> Members

		IEnumerator<IStoryRange> IEnumerable<IStoryRange>.GetEnumerator()
		{
			return new IStoryRangeEnumerator(GetEnumerator());
		}

		/// <summary>
		/// Adapts a Footnote enumerator to IStoryRange without copying the list.
		/// </summary>
		internal sealed class IStoryRangeEnumerator : IEnumerator<IStoryRange>
		{
			IEnumerator<Footnote> _innerEnumerator;
			internal IStoryRangeEnumerator(IEnumerator<Footnote> innerEnumerator)
			{
				_innerEnumerator = innerEnumerator;
			}

			public IStoryRange Current
			{
				get { return _innerEnumerator.Current; }
			}

			public void Dispose()
			{
				Dispose(true);
			}

			private void Dispose(bool disposing)
			{
				if (disposing)
					_innerEnumerator.Dispose();
			}

			object System.Collections.IEnumerator.Current
			{
				get { return this.Current; }
			}

			public bool MoveNext()
			{
				return _innerEnumerator.MoveNext();
			}

			public void Reset()
			{
				_innerEnumerator.Reset();
			}
		}
		#endregion
	}
	/// <summary>
	/// The node collection owned by a single footnote; its story range is that footnote rather than
	/// the document.
	/// </summary>
	class FootnoteNodeCollection : TextNodeCollection, IOpenDocumentStoryRange
	{
		Footnote _footnote;
		bool _needsRefresh = true;

		public FootnoteNodeCollection(Footnote footnote)
		{
			_footnote = footnote;
		}

		/// <summary>
		/// Gets or sets whether the collection should be refreshed when the parent document is saved.
		/// </summary>
		internal bool NeedsRefresh
		{
			get { return _needsRefresh; }
			set { _needsRefresh = value; }
		}

		#region IOpenDocumentStoryRange Members

		TextNode IOpenDocumentStoryRange.Find(System.Xml.XmlNode xmlNode)
		{
			return this.Find(xmlNode);
		}

		bool IOpenDocumentStoryRange.NeedsRefresh
		{
			get
			{
				return this.NeedsRefresh;
			}
			set
			{
				this.NeedsRefresh = value;
			}
		}

		TextNodeCollection IOpenDocumentStoryRange.Nodes
		{
			get { return this; }
		}

		IStoryRange IOpenDocumentStoryRange.StoryRangeInternal
		{
			get { return _footnote; }
		}

		#endregion
	}
}
