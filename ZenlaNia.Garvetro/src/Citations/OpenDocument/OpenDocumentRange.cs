/*
 * Writes formatted citation output into an OpenDocument XML tree and maps character ranges of a
 * story's text onto its text nodes. The abstract Range keeps an insertion point (a current
 * paragraph element and a current span element) and a buffer of pending plain text. Its Emit
 * overloads append spans, paragraphs, line breaks, tabs, text and whole imported fragments at that
 * point, and register named text styles in the separate styles document. Each subclass supplies
 * PrepareEmit, which every writing path calls first to locate or create the insertion point.
 * StaticRange covers a clamped character interval, and its Find splits text nodes so that each
 * regex match ends up alone in a newly tagged span, returning DynamicRange objects bound to those
 * nodes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Citations.Word;
using ZenlaNia.Garvetro.Citations.OpenDocument;

namespace ZenlaNia.Garvetro.Citations.OpenDocument
{
	/// <summary>
	/// Base for ranges over one story. The XML element fields are not serialized, so they are null
	/// after deserialization; StylesNode and each subclass's PrepareEmit rebuild them only when
	/// they find them null.
	/// </summary>
	[Serializable]
	abstract class Range : IRange
	{
		#region Fields

		[NonSerialized]
		private XmlNode _stylesNode;

		[NonSerialized]
		private XmlElement _currentParagraph;

		[NonSerialized]
		private XmlElement _currentSpan;

		/// <summary>
		/// Holds characters collected by EmitChar until a structural node or the end of
		/// Emit(string) writes them as a single text node; null or empty means nothing is pending.
		/// </summary>
		private StringBuilder _plainTextStringBuilder;

		private IOpenDocumentStoryRange _openDocumentStoryRange;
		/// <summary>
		/// Style of the span currently receiving text. Emit(FontStyle) does nothing when asked for
		/// this same style, and a new paragraph copies the span's style-name attribute only when
		/// this is not Regular.
		/// </summary>
		private ZenlaNia.Drawing.FontStyle _lastFontStyle = ZenlaNia.Drawing.FontStyle.Regular;

		#endregion

		#region Constructors

		internal Range(IOpenDocumentStoryRange openDocumentStoryRange)
		{
			_openDocumentStoryRange = openDocumentStoryRange;
		}

		#endregion

		#region Properties

		public abstract int End { get; set; }

		public abstract int Start { get; set; }

		public abstract string Text { get; set; }

		private XmlNode StylesNode
		{
			get
			{
				// PrepareEmit runs first because _currentSpan may still be null; the cached
				// element is office:styles in the styles document attached to the span's owner
				// document.
				if (_stylesNode == null)
				{
				    PrepareEmit();
				    _stylesNode = ((XmlDocumentWithStyles)_currentSpan.OwnerDocument).StylesDocument.SelectSingleNode("office:document-styles/office:styles", OpenDocumentDoc.NamespaceManager);
				}
				
				return _stylesNode;
			}
		}
		/// <summary>
		/// For a footnote story, gives the body-text position nearest to the first node of the
		/// footnote collection; for body text and any other type, gives the range's own Start.
		/// </summary>
		public int BodyTextIndex
		{
			get
			{
				switch (this.StoryRange.StoryRangeType)
				{
					case StoryRangeType.Footnote:
						var openDocumentDoc = ((OpenDocumentDoc)this.StoryRange.Document);
						return openDocumentDoc.BodyTextNodes.GetNearestBodyTextIndex(((FootnoteNodeCollection)OpenDocumentStoryRange)[0]);
					case StoryRangeType.BodyText:
					default:
						return this.Start;
				}
			}
		}
		internal XmlElement CurrentParagraph
		{
			get { return _currentParagraph; }
			set { _currentParagraph = value; }
		}

		internal XmlElement CurrentSpan
		{
			get { return _currentSpan; }
			set { _currentSpan = value; }
		}

		internal int EndInternal { get; set; }

		/// <summary>
		/// Scans left from Start-1 for '[' and gives false on reaching ']' or a line break first,
		/// then scans right from Start+1 for ']' with the mirrored stops. The character at Start
		/// itself is never examined: in "[]" with Start 1 the left scan finds '[' at 0, but the
		/// right scan begins at 2, past the end, so the result is false.
		/// </summary>
		public bool IsInsideBrackets
		{
			get
			{
				bool openingBracketFound = false;
				var text = this.StoryRange.Text;

				//Search for the first opening bracket before text 
				for (int i = this.Start - 1; i >= 0; i--)
				{
					if (text[i] == ']' || text[i] == '\r' || text[i] == '\n') return false;
					if (text[i] == '[')
					{
						openingBracketFound = true;
						break;
					}
				}

				if (openingBracketFound)
				{
					//Search for the first closing bracket after text 
					for (int i = this.Start + 1; i < this.StoryRange.Text.Length; i++)
					{
						if (text[i] == '[' || text[i] == '\r' || text[i] == '\n') return false;
						if (text[i] == ']')
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Same two-sided scan as IsInsideBrackets, using '(' and ')': an opposite parenthesis or a
		/// line break met before the expected one gives false.
		/// </summary>
		public bool IsInsideParentheses
		{
			get
			{
				bool openingParenthesisFound = false;
				var text = this.StoryRange.Text;

				//Search for the first opening parenthesis before text 
				for (int i = this.Start - 1; i >= 0; i--)
				{
					if (text[i] == ')' || text[i] == '\r' || text[i] == '\n') return false;
					if (text[i] == '(')
					{
						openingParenthesisFound = true;
						break;
					}
				}

				if (openingParenthesisFound)
				{
					//Search for the first closing parenthesis after text 
					for (int i = this.Start + 1; i < this.StoryRange.Text.Length; i++)
					{
						if (text[i] == '(' || text[i] == '\r' || text[i] == '\n') return false;
						if (text[i] == ')')
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Opening and closing slashes are the same char, so only a line break stops the search: a
		/// "/" is needed on each side of Start within the same line.
		/// </summary>
		public bool IsInsideSlashes
		{
			get
			{
				bool openingSlashFound = false;
				var text = this.StoryRange.Text;

				//Search for the first opening slash before text 
				for (int i = this.Start - 1; i >= 0; i--)
				{
					if (text[i] == '\r' || text[i] == '\n') return false;
					if (text[i] == '/')
					{
						openingSlashFound = true;
						break;
					}
				}

				// A '/' located exactly at Start counts for neither side, because the left scan
				// begins at Start-1 and the right scan at Start+1.
				if (openingSlashFound)
				{
					//Search for the first closing slash after text 
					for (int i = this.Start + 1; i < this.StoryRange.Text.Length; i++)
					{
						if (text[i] == '\r' || text[i] == '\n') return false;
						if (text[i] == '/')
						{
							return true;
						}
					}
				}

				return false;
			}
		}
		internal int StartInternal { get; set; }

		public IStoryRange StoryRange
		{
			get { return this.OpenDocumentStoryRange.StoryRangeInternal; }
		}

		internal IOpenDocumentStoryRange OpenDocumentStoryRange
		{
			get { return _openDocumentStoryRange; }
		}

		/// <summary>
		/// Uses the raw bounds without the clamping StaticRange.Validate applies, so
		/// String.Substring throws when StartInternal is negative or EndInternal runs past the
		/// story text.
		/// </summary>
		internal string TextInternal
		{
			get { return this.StoryRange.Text.Substring(StartInternal, EndInternal - StartInternal); }
		}

		#endregion

		#region Methods

		public void Emit(ZenlaNia.Drawing.FontStyle fontStyle)
		{
			PrepareEmit();

			// A style that includes either placeholder flag creates no span and leaves
			// _lastFontStyle unchanged, so the next real style change is still compared against
			// the last style actually written.
			if (fontStyle == _lastFontStyle ||
				((fontStyle & Word.GarvetroPlaceholder.XFontStyle) == Word.GarvetroPlaceholder.XFontStyle ||
				 (fontStyle & Word.GarvetroPlaceholder.PlainTextFontStyle) == Word.GarvetroPlaceholder.PlainTextFontStyle)) return;

			XmlElement currentSpan;

			// Regular gets an unstyled span inserted right after the current span, and it becomes
			// the new current span, so later text no longer inherits the previous formatting.
			if (fontStyle == ZenlaNia.Drawing.FontStyle.Regular)
			{
				currentSpan = _currentSpan.OwnerDocument.CreateElement("text", "span", Properties.Resources.XmlNsText);
				_currentSpan = (XmlElement)_currentSpan.ParentNode.InsertAfter(currentSpan, _currentSpan);
			}
			else
			{
				// The style name joins the names of every non-Regular flag present in fontStyle,
				// in the order Enum.GetValues returns them, so each distinct flag combination maps
				// to exactly one named style.
				var styleName = new StringBuilder();

				foreach (ZenlaNia.Drawing.FontStyle item in System.Enum.GetValues(typeof(ZenlaNia.Drawing.FontStyle)))
				{
					if (item != ZenlaNia.Drawing.FontStyle.Regular && (fontStyle & item) == item) styleName.Append(System.Enum.GetName(typeof(ZenlaNia.Drawing.FontStyle), item)); // GetName: Mono's ToString() of a flag adds the names of FontStyle's zero members
				}

				var name = "Garvetro-OOo-10-" + styleName;
				var xpath = "office:document-styles/office:styles/style:style[@style:name=\"" + name + "\"]";
				var doc = ((XmlDocumentWithStyles)_currentSpan.OwnerDocument).StylesDocument;
				var node = doc.SelectSingleNode(xpath, OpenDocumentDoc.NamespaceManager);

				// The combined style is created only once per name. Its text-properties merge the
				// attributes of each single-flag template style; when two templates carry the same
				// attribute, XmlAttributeCollection.Append replaces the earlier one, so the flag
				// that comes later wins.
				if (node == null)
				{
					//Create a new node and append it as childnode of office:styles
					node = doc.CreateElement("style", "style", Properties.Resources.XmlNsStyle);

					var attribute = doc.CreateAttribute("style", "name", Properties.Resources.XmlNsStyle);
					attribute.Value = name;

					node.Attributes.Append(attribute);

					attribute = doc.CreateAttribute("style", "family", Properties.Resources.XmlNsStyle);
					attribute.Value = "text";

					node.Attributes.Append(attribute);

					var child = doc.CreateElement("style", "text-properties", Properties.Resources.XmlNsStyle);
					node.AppendChild(child);

					//Clone style:text-properties of the valid and existing predefined styles 

					foreach (ZenlaNia.Drawing.FontStyle item in System.Enum.GetValues(typeof(ZenlaNia.Drawing.FontStyle)))
					{
						if (item != ZenlaNia.Drawing.FontStyle.Regular && (fontStyle & item) == item)
						{
							var name2 = "Garvetro-OOo-10-" + System.Enum.GetName(typeof(ZenlaNia.Drawing.FontStyle), item);
							xpath = "office:document-styles/office:styles/style:style[@style:name=\"" + name2 + "\"]/style:text-properties";
							var styleTemplateNode = OpenDocumentDoc.FontStyles.SelectSingleNode(xpath, OpenDocumentDoc.NamespaceManager);

							// A missing template only logs a warning, and the combined style is
							// still created without that flag's properties.
							if (styleTemplateNode == null)
							{
								Gibraltar.Agent.Log.Warning(String.Empty, "OpenDocumentRange.Emit", "styleTemplateNode für \"{0}\" is null.", fontStyle);
								continue;
							}

							foreach (XmlAttribute attr in styleTemplateNode.Attributes)
							{
								var attrClone = (XmlAttribute)doc.ImportNode(attr, false);
								child.Attributes.Append(attrClone);
							}
						}
					}

					StylesNode.AppendChild(node);
				}

				// The new span references the style by text:style-name, is inserted after the
				// current span, and becomes the current span.
				currentSpan = _currentSpan.OwnerDocument.CreateElement("text", "span", Properties.Resources.XmlNsText);
				var styleNameAttribute = _currentSpan.OwnerDocument.CreateAttribute("text", "style-name", Properties.Resources.XmlNsText);
				styleNameAttribute.Value = name;
				currentSpan.Attributes.Append(styleNameAttribute);
				_currentSpan = (XmlElement)_currentSpan.ParentNode.InsertAfter(currentSpan, _currentSpan);
			}

			_lastFontStyle = fontStyle;
		}

		/// <summary>
		/// Walks the characters in order: a form feed is dropped, '\n' becomes a line break, '\r'
		/// starts a new paragraph, '\t' becomes a tab, and every other character is buffered. For
		/// "a\r\nb\tc", 'a' is flushed into the current span, a paragraph is started, 'b' is
		/// flushed, a tab follows, and 'c' is flushed at the end.
		/// </summary>
		public void Emit(string text)
		{
			if (string.IsNullOrEmpty(text)) return;

			//Insert text plain text by scanning char by char for special chars
			for (int i = 0; i < text.Length; i++)
			{
				var c = text[i];

				switch (c)
				{
					case '\f':
						break;

					case '\n':
						EmitNode("text:line-break");
						break;

					case '\r':
						EmitNode("text:p");

						// Consumes the '\n' of a "\r\n" pair so it yields one paragraph rather
						// than a paragraph followed by a line break.
						if (i < text.Length - 1 && text[i + 1] == '\n') i++;
						break;

					case '\t':
						EmitNode("text:tab");
						break;

					default:
						EmitChar(c);
						break;
				}
			}

			// Writes whatever is still buffered, since EmitNode flushes only when a special
			// character occurs.
			FlushPlainText();
		}

		public void Emit(RawOpenDocumentBuilder openDocumentBuilder)
		{
			PrepareEmit();

			//styles
			var doc = ((XmlDocumentWithStyles)_currentSpan.OwnerDocument).StylesDocument;
			// Copies style:style and text:list-style definitions from the builder's styles
			// document. A definition is imported only when the target has no element of the same
			// kind with the same style:name, so definitions already present are kept.
			var nodesStyles = openDocumentBuilder.XmlDocumentWithStyles.StylesDocument.SelectNodes("office:document-styles/office:styles/style:style | office:document-styles/office:styles/text:list-style", OpenDocumentDoc.NamespaceManager);

			foreach (XmlNode nodeStyle in nodesStyles)
			{
				string xpath;
				XmlNode node;

				switch (nodeStyle.Name)
				{
					case "style:style":
						xpath = "style:style[@style:name=\"" + nodeStyle.Attributes["style:name"].Value + "\"]";
						node = StylesNode.SelectSingleNode(xpath, OpenDocumentDoc.NamespaceManager);

						if (node == null)
						{
							node = doc.ImportNode(nodeStyle, true);
							StylesNode.AppendChild(node);
						}

						break;

					case "text:list-style":
						xpath = "text:list-style[@style:name=\"" + nodeStyle.Attributes["style:name"].Value + "\"]";
						node = StylesNode.SelectSingleNode(xpath, OpenDocumentDoc.NamespaceManager);

						if (node == null)
						{
							node = doc.ImportNode(nodeStyle, true);
							StylesNode.AppendChild(node);
						}

						break;
				}
			}

			//content
			var nodes = openDocumentBuilder.XmlDocumentWithStyles.SelectNodes("office:document-content/office:body/office:text/text:p | office:document-content/office:body/office:text/text:list", OpenDocumentDoc.NamespaceManager);

			// Takes only the top-level text:p and text:list elements of the builder's body, in
			// document order.
			for (int i = 0; i < nodes.Count; i++)
			{
				switch (nodes[i].Name)
				{
					// Pending text is flushed, and the whole list is imported as the sibling
					// directly after the current paragraph; the current paragraph and span stay
					// where they are.
					case "text:list":
						FlushPlainText();

						var listNode = _currentParagraph.OwnerDocument.ImportNode(nodes[i], true);
						_currentParagraph.ParentNode.InsertAfter(listNode, _currentParagraph);
						continue;

					case "text:p":
						// The first paragraph merges into the current paragraph, and each later
						// one opens a new paragraph through EmitNode first.
						if (i != 0) EmitNode("text:p");

						// Paragraph attributes are copied onto the current paragraph, and a
						// same-named attribute is overwritten with the imported value.
						foreach (XmlAttribute attr in nodes[i].Attributes)
						{
							var attr2 = _currentParagraph.Attributes.GetNamedItem(attr.Name);

							if (attr2 == null)
							{
								_currentParagraph.Attributes.Append((XmlAttribute)_currentParagraph.OwnerDocument.ImportNode(attr, true));
							}
							else
							{
								attr2.Value = attr.Value;
							}
						}

						// Only direct text:span children are imported, so any other content of the
						// paragraph is not copied. Each span is inserted after the current span
						// and becomes current, which keeps the spans in their original order.
						var spanNodes = nodes[i].SelectNodes("text:span", OpenDocumentDoc.NamespaceManager);

						foreach (XmlNode spanNode in spanNodes)
						{
							var node = (XmlElement)_currentParagraph.OwnerDocument.ImportNode(spanNode, true);
							_currentSpan = (XmlElement)_currentSpan.ParentNode.InsertAfter(node, _currentSpan);
						}

						break;
				}
			}
		}

		private void EmitChar(char c)
		{
			if (_plainTextStringBuilder == null)
			{
				_plainTextStringBuilder = new StringBuilder(c.ToString());
			}
			else
			{
				_plainTextStringBuilder.Append(c);
			}
		}

		/// <summary>
		/// Every case flushes buffered text before adding its node, so the characters land in front
		/// of the break, tab or paragraph in document order.
		/// </summary>
		private void EmitNode(string name)
		{
			PrepareEmit();

			switch (name)
			{
				case "text:line-break":
					FlushPlainText();

					// Line breaks and tabs go inside the current span after its existing children,
					// without changing the current span.
					var lineBreakNode = _currentParagraph.OwnerDocument.CreateElement("text", "line-break", Properties.Resources.XmlNsText);
					_currentSpan.AppendChild(lineBreakNode);
					break;

				case "text:p":
					FlushPlainText();

					// The new paragraph's span keeps the font style in force.
					var styleName = _lastFontStyle == ZenlaNia.Drawing.FontStyle.Regular ? null : _currentSpan.GetAttributeNode("style-name", Properties.Resources.XmlNsText);
					var paragraph = _currentParagraph.OwnerDocument.CreateElement("text", "p", Properties.Resources.XmlNsText);
					// The new paragraph is inserted after the current one and receives a single
					// fresh span; both become the insertion point.
					_currentParagraph = (XmlElement)_currentParagraph.ParentNode.InsertAfter(paragraph, _currentParagraph);

					var spanNode = _currentParagraph.OwnerDocument.CreateElement("text", "span", Properties.Resources.XmlNsText);
					_currentSpan = (XmlElement)_currentParagraph.AppendChild(spanNode);
					if (styleName != null) _currentSpan.Attributes.Append((XmlAttribute)styleName.CloneNode(true));
					break;

				case "text:tab":
					FlushPlainText();

					var tabNode = _currentParagraph.OwnerDocument.CreateElement("text", "tab", Properties.Resources.XmlNsText);
					_currentSpan.AppendChild(tabNode);
					break;
			}
		}

		/// <summary>
		/// Appends the buffer as one text node at the end of the current span and resets the buffer
		/// to null, so the next EmitChar starts a new one.
		/// </summary>
		private void FlushPlainText()
		{
			if (_plainTextStringBuilder == null || _plainTextStringBuilder.Length == 0) return;

			PrepareEmit();

			var textNode = _currentSpan.OwnerDocument.CreateTextNode(_plainTextStringBuilder.ToString());
			_currentSpan.AppendChild(textNode);
			_plainTextStringBuilder = null;
		}

		/// <summary>
		/// Only a RawOpenDocumentBuilder is accepted; a builder of any other type throws
		/// InvalidCastException at the cast.
		/// </summary>
		void IRange.Emit(IRawFileFormatBuilder fileFormatBuilder)
		{
			this.Emit((RawOpenDocumentBuilder)fileFormatBuilder);
		}

		internal abstract void DeleteText();

		internal abstract void PrepareEmit();

		#endregion
	}

	/// <summary>
	/// Bound to one text node, usually the text inside a span created by StaticRange.Find. Its
	/// position is read from that node's place in the story's node list.
	/// </summary>
	internal sealed class DynamicRange : Range, IDynamicRange
	{
		#region Fields

		private TextNode _textNode;

		#endregion

		#region Constructors

		internal DynamicRange(IOpenDocumentStoryRange openDocumentStoryRange, TextNode textNode)
			: base(openDocumentStoryRange)
		{
			_textNode = textNode;
		}

		#endregion

		#region Properties

		public override int End
		{
			get
			{
				// Zero serves as the marker for "not yet computed". A range that truly ends, or
				// starts, at index 0 is therefore recomputed on every read; any other value is
				// cached after the first read.
				if (this.EndInternal == 0) this.EndInternal = this.OpenDocumentStoryRange.Nodes.GetTextIndex(_textNode) +
															   _textNode.Text.Length;
				return this.EndInternal;
			}
			set
			{
				throw new InvalidOperationException("Cannot set the end of a DynamicRange.");
			}
		}

		public bool IsValid
		{
			get
			{
				return true;
			}
		}

		public override int Start
		{
			get
			{
				if (this.StartInternal == 0) this.StartInternal = this.OpenDocumentStoryRange.Nodes.GetTextIndex(_textNode);
				return this.StartInternal;
			}
			set
			{
				throw new InvalidOperationException("Cannot set the start of a DynamicRange.");
			}
		}

		public override string Text
		{
			get
			{
				if (_textNode == null) return string.Empty;
				return _textNode.Text;
			}
			// The bound node's value is cleared, and the new value is written through
			// Emit(string). That appends at the end of the node's parent span, because PrepareEmit
			// makes the parent the current span.
			set
			{
				DeleteText();
				this.Emit(value);
			}
		}

		#endregion

		#region Methods

		internal override void DeleteText()
		{
			PrepareEmit();
			_textNode.XmlNode.Value = string.Empty;
		}

		/// <summary>
		/// Looks for the nearest ancestor text:p, then text:list-item, then text:h, in that order,
		/// so an enclosing paragraph wins over a list item. If none exists, CurrentParagraph stays
		/// null.
		/// </summary>
		internal override void PrepareEmit()
		{
			if (this.CurrentParagraph == null)
			{
				//Get parent paragraph node
				var node = _textNode.XmlNode;

				while (node.NodeType != XmlNodeType.Element || string.CompareOrdinal(node.LocalName, "p") != 0)
				{
					node = node.ParentNode;
					if (node == null) break;
				}

				if (node == null)
				{
					//Get parent list item node
					node = _textNode.XmlNode;

					while (node.NodeType != XmlNodeType.Element || string.CompareOrdinal(node.LocalName, "list-item") != 0)
					{
						node = node.ParentNode;
						if (node == null) break;
					}
				}

				if (node == null)
				{
					//Get parent headline node for footnotes
					node = _textNode.XmlNode;

					while (node.NodeType != XmlNodeType.Element || string.CompareOrdinal(node.LocalName, "h") != 0)
					{
						node = node.ParentNode;
						if (node == null) break;
					}
				}

				this.CurrentParagraph = (XmlElement)node;
			}

			if (this.CurrentSpan == null)
			{
				// The span is the text node's direct parent, which for ranges made by Find is the
				// span tagged with the range id.
				this.CurrentSpan = (XmlElement)_textNode.XmlNode.ParentNode;
			}
		}

		void IDynamicRange.Refresh()
		{
			//Dont need to be implemented.
		}

		#endregion
	}

	/// <summary>
	/// Exposes the List of DynamicRange through IList of IDynamicRange. Each interface member casts
	/// its argument, so an IDynamicRange of another concrete type throws InvalidCastException.
	/// </summary>
	internal sealed class DynamicRangeCollection : List<DynamicRange>, IList<IDynamicRange>
	{
		#region List<IDynamicRange> Members

		int IList<IDynamicRange>.IndexOf(IDynamicRange item)
		{
			return this.IndexOf((DynamicRange)item);
		}

		void IList<IDynamicRange>.Insert(int index, IDynamicRange item)
		{
			this.Insert(index, (DynamicRange)item);
		}

		IDynamicRange IList<IDynamicRange>.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				this[index] = (DynamicRange)value;
			}
		}

		#endregion

		#region Collection<IDynamicRange> Members

		void ICollection<IDynamicRange>.Add(IDynamicRange item)
		{
			this.Add((DynamicRange)item);
		}

		bool ICollection<IDynamicRange>.Contains(IDynamicRange item)
		{
			return this.Contains((DynamicRange)item);
		}

		void ICollection<IDynamicRange>.CopyTo(IDynamicRange[] array, int arrayIndex)
		{
			var tempArray = new DynamicRange[(array.Length)];
			this.CopyTo(tempArray, arrayIndex);
			tempArray.CopyTo(array, 0);
		}

		bool ICollection<IDynamicRange>.IsReadOnly
		{
			get
			{
				return ((ICollection<DynamicRange>)this).IsReadOnly;
			}
		}

		bool ICollection<IDynamicRange>.Remove(IDynamicRange item)
		{
			return this.Remove((DynamicRange)item);
		}

		#endregion

		#region IEnumerable<IDynamicRange> Members

		IEnumerator<IDynamicRange> IEnumerable<IDynamicRange>.GetEnumerator()
		{
			return new IDynamicRangeEnumerator(this.GetEnumerator());
		}

		/// <summary>
		/// Adapts the List's struct enumerator. It is stored in a field, so MoveNext advances the
		/// stored copy and Current reads from that same copy.
		/// </summary>
		internal sealed class IDynamicRangeEnumerator : IEnumerator<IDynamicRange>
		{
			#region Fields

			private List<DynamicRange>.Enumerator _innerEnumerator;

			#endregion

			#region Constructors

			internal IDynamicRangeEnumerator(List<DynamicRange>.Enumerator innerEnumerator)
			{
				_innerEnumerator = innerEnumerator;
			}

			#endregion

			#region IEnumerator<IDynamicRange> Members

			public IDynamicRange Current
			{
				get { return _innerEnumerator.Current; }
			}

			#endregion

			#region IDisposable Members

			public void Dispose()
			{
				Dispose(true);
			}

			private void Dispose(bool disposing)
			{
				if (disposing)
					_innerEnumerator.Dispose();
			}

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current
			{
				get { return this.Current; }
			}

			public bool MoveNext()
			{
				return _innerEnumerator.MoveNext();
			}

			public void Reset()
			{
				((IEnumerator)_innerEnumerator).Reset();
			}

			#endregion
		}

		#endregion
	}

	/// <summary>
	/// Covers a character interval of the story text. Start, End and Text clamp the stored bounds
	/// through Validate before returning them, while the setters store values unchecked.
	/// </summary>
	internal class StaticRange : Range, IStaticRange
	{
		#region Fields

		/// <summary>
		/// Matches a '{' not preceded by a backslash, then at least one character taken lazily up
		/// to an unescaped '}' or to just before the next '{'. Further such groups separated only
		/// by spaces join the same match, so "{A} {B} text" yields the single match "{A} {B}",
		/// while an escaped "\{" does not start a match.
		/// </summary>
		private static Regex _placeholderRegex = new Regex(
			@"(?<!\\)\{.+?(?<!\\)((?=\{)|\})( *(?<!\\)\{.+?(?<!\\)((?=\{)|\}))*",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);

		#endregion

		#region Constructors

		internal StaticRange(IOpenDocumentStoryRange openDocumentStoryRange, int start, int end)
			: base(openDocumentStoryRange)
		{
			this.StartInternal = start;
			this.EndInternal = end;
		}

		#endregion

		#region Properties

		public override int End
		{
			get
			{
				this.Validate();
				return EndInternal;
			}
			set
			{
				EndInternal = value;
			}
		}

		public override int Start
		{
			get
			{
				this.Validate();
				return StartInternal;
			}
			set
			{
				StartInternal = value;
			}
		}

		public override string Text
		{
			get
			{
				this.Validate();
				return TextInternal;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		#endregion

		#region Methods

		internal override void DeleteText()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Compiles a new Regex on every call, from the caller's pattern and options.
		/// </summary>
		public DynamicRangeCollection Find(string pattern, RegexOptions options)
		{
			return this.Find(new Regex(pattern, options));
		}

		/// <summary>
		/// Matches are taken once from the clamped Text. They are handled from last to first and
		/// the list is reversed at the end, so the returned ranges are in text order.
		/// </summary>
		private DynamicRangeCollection Find(Regex regex)
		{
			var dynamicRanges = new DynamicRangeCollection();
			var mc = regex.Matches(this.Text);

			for (int i = mc.Count - 1; i >= 0; i--)
			{
				var m = mc[i];
				var id = Guid.NewGuid();
				var beginNode = this.OpenDocumentStoryRange.GetTextNodeAtTextIndex(this.StartInternal + m.Index, false);
				var endNode = this.OpenDocumentStoryRange.GetTextNodeAtTextIndex(this.StartInternal + m.Index + m.Length, true);
				int beginNodeNodesIndex = this.OpenDocumentStoryRange.Nodes.IndexOf(beginNode);
				int beginNodeTextIndex = this.OpenDocumentStoryRange.GetTextIndex(beginNode);
				int endNodeTextIndex = ReferenceEquals(beginNode, endNode) ?
									   beginNodeTextIndex : this.OpenDocumentStoryRange.GetTextIndex(endNode);

				// When the match crosses node boundaries, the text of the intermediate text nodes
				// and the matched leading part of the end node are moved into the begin node. The
				// begin node thus holds the whole match before it is split.
				if (!ReferenceEquals(beginNode, endNode))
				{
					//Combine all involved textnodes into the first one and delete the others.
					var newBeginNodeValue = new StringBuilder(beginNode.XmlNode.Value);
					var endNodeNodesIndex = this.OpenDocumentStoryRange.Nodes.IndexOf(endNode);
					var deleteNodes = new List<TextNode>();

					//Collect all deletable nodes between $begin and $end
					for (int j = beginNodeNodesIndex + 1; j < endNodeNodesIndex; j++)
					{
						// An intermediate entry that is an ancestor of the end node's parent is
						// kept, so the element containing the end node is not removed.
						var n = this.OpenDocumentStoryRange.Nodes[j].XmlNode;
						var n2 = endNode.XmlNode.ParentNode;
						bool keepNode = false;

						while (n2 != null)
						{
							if (ReferenceEquals(n2, n))
							{
								keepNode = true;
								break;
							}
							n2 = n2.ParentNode;
						}

						if (!keepNode) deleteNodes.Add(this.OpenDocumentStoryRange.Nodes[j]);
					}

					foreach (var textNode in deleteNodes)
					{
						var xmlNode = textNode;

						switch (xmlNode.XmlNode.NodeType)
						{
							case XmlNodeType.Text:
								// Only entries that are XML text nodes add characters; element
								// entries among the deleted ones contribute none.
								if (!string.IsNullOrEmpty(xmlNode.XmlNode.Value)) newBeginNodeValue.Append(xmlNode.XmlNode.Value);
								break;
						}
					}

					//Copy parts from endNode into the beginNode
					var keepValue = endNode.XmlNode.Value.Substring(0, this.StartInternal + m.Index + m.Length - endNodeTextIndex);
					newBeginNodeValue.Append(keepValue);

					//Remove unneeded nodes.
					foreach (var textNode in deleteNodes)
					{
						var deleteNode = textNode;
						this.RemoveTextNode(deleteNode);
					}

					//Remove $end node if all chars need to be deleted.
					if (string.CompareOrdinal(keepValue, endNode.XmlNode.Value) == 0)
					{
						this.RemoveTextNode(endNode);
					}
					else
					{
						endNode.XmlNode.Value = endNode.XmlNode.Value.Substring(keepValue.Length);
					}

					beginNode.XmlNode.Value = newBeginNodeValue.ToString();
				}

				string temp = beginNode.XmlNode.Value;
				// Each match gets a new span tagged with a fresh GUID in text:garvetro-range-id,
				// containing the matched text as its only child.
				var spanNode = beginNode.XmlNode.OwnerDocument.CreateElement("text", "span", Properties.Resources.XmlNsText);
				var attr = beginNode.XmlNode.OwnerDocument.CreateAttribute("text", "garvetro-range-id", Properties.Resources.XmlNsText);
				attr.Value = id.ToString();
				spanNode.Attributes.Append(attr);
				XmlText xmlText = beginNode.XmlNode.OwnerDocument.CreateTextNode(m.Value);
				spanNode.AppendChild(xmlText);

				var parentNode = (XmlElement)beginNode.XmlNode.ParentNode;

				// A prefix becomes its own text node in front of the span. With a begin node "see
				// {A} now" at story index 10 and a match at absolute index 14, the prefix is
				// Substring(0, 4) = "see ".
				if (this.StartInternal + m.Index > beginNodeTextIndex)
				{
					var xmlText2 = beginNode.XmlNode.OwnerDocument.CreateTextNode(temp.Substring(0, this.StartInternal + m.Index - beginNodeTextIndex));
					parentNode.InsertBefore(xmlText2, beginNode.XmlNode);
					var textNode = new TextNode(xmlText2);
					// Nodes is kept in document order by inserting prefix, span, span text and
					// suffix one after another at the begin node's former index, before the begin
					// node itself is removed.
					this.OpenDocumentStoryRange.Nodes.Insert(beginNodeNodesIndex, textNode);
					beginNodeNodesIndex++;
				}

				parentNode.InsertBefore(spanNode, beginNode.XmlNode);

				var textNode2 = new TextNode(spanNode);
				this.OpenDocumentStoryRange.Nodes.Insert(beginNodeNodesIndex, textNode2);
				beginNodeNodesIndex++;

				var textNode3 = new TextNode(xmlText);
				this.OpenDocumentStoryRange.Nodes.Insert(beginNodeNodesIndex, textNode3);
				beginNodeNodesIndex++;

				// A suffix is split off only when the match stayed within one node. In the example
				// above the match ends at 17, which is below 10 + 11, so the suffix is
				// Substring(7) = " now"; in the multi-node case the remainder already stays in the
				// trimmed end node.
				if (ReferenceEquals(beginNode, endNode) && this.StartInternal + m.Index + m.Length < endNodeTextIndex + temp.Length)
				{
					var xmlText4 = beginNode.XmlNode.OwnerDocument.CreateTextNode(temp.Substring(this.StartInternal + m.Index + m.Length - endNodeTextIndex));
					parentNode.InsertBefore(xmlText4, beginNode.XmlNode);
					var textNode4 = new TextNode(xmlText4);
					this.OpenDocumentStoryRange.Nodes.Insert(beginNodeNodesIndex, textNode4);
					beginNodeNodesIndex++;
				}

				//Remove beginNode
				this.RemoveTextNode(beginNode);

				var dynamicRange = new DynamicRange(this.OpenDocumentStoryRange, textNode3);
				dynamicRanges.Add(dynamicRange);
			}

			dynamicRanges.Reverse();
			return dynamicRanges;
		}

		public DynamicRangeCollection FindPlaceholders()
		{
			return this.Find(_placeholderRegex);
		}

		/// <summary>
		/// Rebuilds both elements when either is missing. It climbs from the text node at End to
		/// the enclosing text:p or text:h and inserts a new empty paragraph with one span right
		/// after it, so output from a StaticRange starts in a fresh paragraph; that node must lie
		/// inside such an element.
		/// </summary>
		internal override void PrepareEmit()
		{
			if (this.CurrentParagraph == null || this.CurrentSpan == null)
			{
				XmlNode node = OpenDocumentStoryRange.GetTextNodeAtTextIndex(this.End, true).XmlNode;

				while (node.NodeType != XmlNodeType.Element ||
					   (string.CompareOrdinal(node.LocalName, "p") != 0 && string.CompareOrdinal(node.LocalName, "h") != 0))
				{
					node = node.ParentNode;
				}

				CurrentParagraph = node.OwnerDocument.CreateElement("text", "p", Properties.Resources.XmlNsText);
				node.ParentNode.InsertAfter(CurrentParagraph, node);
				this.CurrentSpan = CurrentParagraph.OwnerDocument.CreateElement("text", "span", Properties.Resources.XmlNsText);
				CurrentParagraph.AppendChild(this.CurrentSpan);
			}
		}

		/// <summary>
		/// Removes the entry from Nodes and from the XML tree. When this leaves a span element with
		/// no children, the span's own entry is removed the same way, so emptied spans collapse up
		/// through nested spans.
		/// </summary>
		private void RemoveTextNode(TextNode textNode)
		{
			this.OpenDocumentStoryRange.Nodes.Remove(textNode);
			XmlNode parentNode = textNode.XmlNode.ParentNode;
			if (parentNode != null) parentNode.RemoveChild(textNode.XmlNode);

			if (parentNode != null && parentNode.NodeType == XmlNodeType.Element &&
				parentNode.LocalName == "span" && !parentNode.HasChildNodes)
			{
				var parentTextNode = this.OpenDocumentStoryRange.Find(parentNode);
				if (parentTextNode != null) this.RemoveTextNode(parentTextNode);
			}
		}

		/// <summary>
		/// Clamps and writes back Start into the range 0 to text length, and End into the range
		/// Start to text length. With a text of length 10, Start -3 and End 15 become 0 and 10,
		/// while Start 12 and End 5 become 10 and 10.
		/// </summary>
		private void Validate()
		{
			if (this.StartInternal < 0)
			{
				this.StartInternal = 0;
			}
			else if (this.StartInternal > this.StoryRange.Text.Length)
			{
				this.StartInternal = this.StoryRange.Text.Length;
			}

			if (this.EndInternal < this.StartInternal)
			{
				EndInternal = this.StartInternal;
			}
			else if (this.EndInternal > this.StoryRange.Text.Length)
			{
				EndInternal = this.StoryRange.Text.Length;
			}
		}

		/// <summary>
		/// Returns the same collection, typed through the IDynamicRange interface it implements.
		/// </summary>
		IList<IDynamicRange> IStaticRange.FindPlaceholders()
		{
			return this.FindPlaceholders();
		}
		#endregion
	}
}
