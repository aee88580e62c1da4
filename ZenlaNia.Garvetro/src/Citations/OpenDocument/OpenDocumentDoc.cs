using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Gibraltar.Agent;
using ICSharpCode.SharpZipLib.Zip;

namespace ZenlaNia.Garvetro.Citations.OpenDocument
{
	using ZenlaNia.Garvetro.Properties; // inside the namespace, so Resources is this class, not the ZenlaNia.Resources namespace
	/// <summary>
	/// Works on an extracted copy of the file in a temp directory; Dispose, or failing that the
	/// finalizer, deletes that directory.
	/// </summary>
	sealed class OpenDocumentDoc : IFormattableDocument, IStoryRange, IDisposable
	{
		BodyTextNodeCollection _bodyTextNodes = null;
		bool _disposed;
		FootnoteCollection _footnotes;
		XmlNode _root = null;
		string _workingDirectoryPath = null;
		XmlDocumentWithStyles _xmlDocumentWithStyles = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenDocumentDoc" /> class.
		/// </summary>
		public OpenDocumentDoc()
		{
			_footnotes = new FootnoteCollection(this);
		}

		/// <summary>
		/// Empty until ReadFile has filled the body nodes.
		/// </summary>
		public string BodyText
		{
			get
			{
				if (_bodyTextNodes == null)
				{
					return string.Empty;
				}

				return _bodyTextNodes.Text;
			}
		}

		/// <summary>
		/// Gets the body text nodes.
		/// </summary>
		public BodyTextNodeCollection BodyTextNodes
		{
			get { return _bodyTextNodes; }
		}

		/// <summary>
		/// Shared by all instances and parsed once on first use; Lazy's default mode makes that
		/// initialisation thread-safe.
		/// </summary>
		static Lazy<XmlDocument> _fontStyles = new Lazy<XmlDocument>(() =>
		{
			var xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(Resources.OpenDocumentFontStyles);
			return xmlDocument;
		});

		/// <summary>
		/// Gets the default font styles as an <see cref="XmlDocument"/>.
		/// </summary>
		internal static XmlDocument FontStyles
		{
			get { return _fontStyles.Value; }
		}

		/// <summary>
		/// Gets the footnotes for this document.
		/// </summary>
		public FootnoteCollection Footnotes
		{
			get { return _footnotes; }
		}

		/// <summary>
		/// Every XPath query here depends on these prefixes, for example "text:" in Cleanup and
		/// "office:" in ReadFile.
		/// </summary>
		static Lazy<XmlNamespaceManager> _namespaceManager = new Lazy<XmlNamespaceManager>(() =>
		{
			var namespaceManager = new XmlNamespaceManager(new XmlDocument().NameTable);
			namespaceManager.AddNamespace("office", Resources.XmlNsOffice);
			namespaceManager.AddNamespace("meta", Resources.XmlNsMeta);
			namespaceManager.AddNamespace("config", Resources.XmlNsConfig);
			namespaceManager.AddNamespace("text", Resources.XmlNsText);
			namespaceManager.AddNamespace("table", Resources.XmlNsTable);
			namespaceManager.AddNamespace("drawing", Resources.XmlNsDrawing);
			namespaceManager.AddNamespace("presentation", Resources.XmlNsPresentation);
			namespaceManager.AddNamespace("dr3d", Resources.XmlNsDr3d);
			namespaceManager.AddNamespace("anim", Resources.XmlNsAnimation);
			namespaceManager.AddNamespace("chart", Resources.XmlNsChart);
			namespaceManager.AddNamespace("form", Resources.XmlNsForm);
			namespaceManager.AddNamespace("script", Resources.XmlNsScript);
			namespaceManager.AddNamespace("style", Resources.XmlNsStyle);
			namespaceManager.AddNamespace("number", Resources.XmlNsDataStyle);
			namespaceManager.AddNamespace("manifest", Resources.XmlNsManifest);
			namespaceManager.AddNamespace("fo", Resources.XmlNsFoCompatible);
			namespaceManager.AddNamespace("svg", Resources.XmlNsSvgCompatible);
			namespaceManager.AddNamespace("smil", Resources.XmlNsSmilCompatible);
			namespaceManager.AddNamespace("dc", Resources.XmlNsPurl);
			namespaceManager.AddNamespace("xlink", Resources.XmlNsXLink);
			namespaceManager.AddNamespace("math", Resources.XmlNsMathML);
			namespaceManager.AddNamespace("xforms", Resources.XmlNsXForms);
			return namespaceManager;
		});

		/// <summary>
		/// Gets the <see cref="XmlNamespaceManager"/> for this document.
		/// </summary>
		public static XmlNamespaceManager NamespaceManager
		{
			get { return _namespaceManager.Value; }
		}

		// Removes "garvetro-range-id" attributes from text:span elements, removes empty text:span elements
		// and replaces text:span elements without attributes with their content.
		private void Cleanup()
		{
			// Remove the attributes
			IEnumerable<XmlNode> nodes = _xmlDocumentWithStyles.SelectNodes("//text:span[@text:garvetro-range-id]", OpenDocumentDoc.NamespaceManager).Cast<XmlNode>();
			foreach (var node in nodes)
			{
				var docNode = node;
				docNode.Attributes.RemoveNamedItem("text:garvetro-range-id");
			}

			// Remove empty spans
			nodes = _xmlDocumentWithStyles.SelectNodes("//text:span[not(node())]", OpenDocumentDoc.NamespaceManager).Cast<XmlNode>();
			// Repeats because removing an empty span can leave its parent span empty; <span
			// a><span/></span> needs two passes.
			while (nodes.Any())
			{
				foreach (var node in nodes)
				{
					var docNode = node;
					docNode.ParentNode.RemoveChild(docNode);
				}
				nodes = _xmlDocumentWithStyles.SelectNodes("//text:span[not(node())]", OpenDocumentDoc.NamespaceManager).Cast<XmlNode>();
			}

			// Move contents of spans without attributes outside of the span element and remove span
			nodes = _xmlDocumentWithStyles.SelectNodes("//text:span[not(@*)]", OpenDocumentDoc.NamespaceManager).Cast<XmlNode>();
			while (nodes.Any())
			{
				foreach (var node in nodes)
				{
					var docNode = node;
					foreach (XmlNode child in docNode.ChildNodes)
					{
						// Clones are inserted because moving the original children would change
						// the live ChildNodes list during the loop.
						docNode.ParentNode.InsertBefore(child.CloneNode(true), docNode);
					}
					docNode.ParentNode.RemoveChild(docNode);
				}
				// Re-querying catches attribute-less spans that were nested inside, since they now
				// exist as new cloned nodes.
				nodes = _xmlDocumentWithStyles.SelectNodes("//text:span[not(@*)]", OpenDocumentDoc.NamespaceManager).Cast<XmlNode>();
			}
		}

		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes this instance.
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> [disposing].</param>
		private void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls, or the finalizer after Dispose, do nothing;
			// only IOException from the delete is caught and logged.
			if (!_disposed)
			{
				_disposed = true;

				if (_workingDirectoryPath != null && Directory.Exists(_workingDirectoryPath))
				{
					try
					{
						Directory.Delete(_workingDirectoryPath, true);
					}
					catch (IOException ex)
					{
						Log.Error(ex, String.Empty, ex.Message, null);
					}
				}

				// Managed references are only cleared on an explicit Dispose, never from the
				// finalizer.
				if (disposing)
				{
					_bodyTextNodes = null;
					_footnotes = null;
					_xmlDocumentWithStyles = null;
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="StaticRange" /> associated with the body of this document.
		/// </summary>
		public StaticRange GetRange()
		{
			// Unlike GetRange(start, end), this does not throw before ReadFile; it builds a range
			// of length 0 over a null collection.
			string bodyText = this.BodyText;
			var range = new StaticRange(_bodyTextNodes, 0, bodyText.Length);
			return range;
		}

		public StaticRange GetRange(int start, int end)
		{
			if (_bodyTextNodes == null)
			{
				throw new InvalidOperationException("Must read a file or rtf string before calling GetRange.");
			}
			return new StaticRange(_bodyTextNodes, start, end);
		}

		/// <summary>
		/// Reads the specified file into this instance.
		/// </summary>
		/// <param name="fileName">The path of the file to read.</param>
		public void ReadFile(string fileName)
		{
			this.ReadFile(fileName, null);
		}

		/// <summary>
		/// Reads the specified file into this instance.
		/// </summary>
		/// <param name="fileName">The path of the file to read.</param>
		/// <param name="backgroundWorker">A <see cref="BackgroundWorker" /> to report progress on, or null to ignore progress.</param>
		public void ReadFile(string fileName, BackgroundWorker backgroundWorker)
		{
			try
			{
				if (string.IsNullOrEmpty(fileName))
					throw new ArgumentNullException("fileName");

				this.Unzip(fileName);

				string contentPath = Path.Combine(_workingDirectoryPath, "content.xml");

				// Count the line breaks in the content file. If it has fewer than two,
				// PreserveWhitespace needs to be set to true.
				bool preserveWhitespace = false;
				try
				{
					using (StreamReader sr = new StreamReader(contentPath, Encoding.UTF8))
					{
						string content = sr.ReadToEnd();

						int startSpot = 0;
						for (int i = 0; i < 2; i++)
						{
							startSpot = content.IndexOf('\n', startSpot);
							if (startSpot == -1)
							{
								preserveWhitespace = true;
								break;
							}
							// Moves past the newline just found, otherwise the next search would
							// find the same one again.
							startSpot++;
						}
					}
				}
				catch (IOException ex)
				{
					// If the content can't be read for counting, whitespace is preserved by
					// default.
					preserveWhitespace = true;
					Log.Warning(ex, String.Empty, ex.Message, null);
				}

				_xmlDocumentWithStyles = new XmlDocumentWithStyles();
				_xmlDocumentWithStyles.PreserveWhitespace = preserveWhitespace;
				_xmlDocumentWithStyles.Load(contentPath);
				_xmlDocumentWithStyles.StylesDocument = new XmlDocument();
				_xmlDocumentWithStyles.StylesDocument.PreserveWhitespace = preserveWhitespace;
				_xmlDocumentWithStyles.StylesDocument.Load(Path.Combine(_workingDirectoryPath, "styles.xml"));
				
				_bodyTextNodes = new BodyTextNodeCollection(this);
				_root = _xmlDocumentWithStyles.SelectSingleNode("office:document-content/office:body/office:text", NamespaceManager);
				OpenDocumentReader reader = new OpenDocumentReader(this);
				reader.ReadDocument(_root, backgroundWorker);
			}
			catch (Exception ex)
			{
				Log.Warning(ex, String.Empty, ex.Message, null);
				_root = null;
				throw;
			}
		}

		/// <summary>
		/// Saves this instance to the specified file.
		/// </summary>
		/// <param name="fileName">The path of the file to save to.</param>
		public void Save(string fileName)
		{
			string contentPath = Path.Combine(_workingDirectoryPath, "content.xml");
			string stylesPath = Path.Combine(_workingDirectoryPath, "styles.xml");

			Cleanup();

			// Indentation stays off so that no whitespace is added between nodes, where it would
			// become part of the text.
			XmlWriterSettings settings = new XmlWriterSettings { Indent = false };
			using (XmlWriter writer = XmlWriter.Create(contentPath, settings))
			{
				_xmlDocumentWithStyles.Save(writer);
			}

			using (XmlWriter writer = XmlWriter.Create(stylesPath, settings))
			{
				_xmlDocumentWithStyles.StylesDocument.Save(writer);
			}

			// Zips the whole working directory recursively, so every extracted file is written
			// back along with the rewritten XML.
			this.Zip(fileName);
		}

		/// <summary>
		/// Unzips the specified file into a working temporary directory.
		/// </summary>
		/// <param name="path">The path of the file to unzip.</param>
		private void Unzip(string path)
		{
			// The directory is named after the file without its extension; if "Report" already
			// exists as a file or directory, "Report1", "Report2" and so on are tried.
			string dir = System.IO.Path.GetTempPath();
			int i = 0;
			string appData = Path.GetFileNameWithoutExtension(path);
			_workingDirectoryPath = dir + "\\" + appData;
			while (System.IO.File.Exists(_workingDirectoryPath) || Directory.Exists(_workingDirectoryPath))
			{
				i++;
				_workingDirectoryPath = dir + "\\" + appData + i;
			}
			
			Directory.CreateDirectory(_workingDirectoryPath);

			try
			{
				FastZip fastZip = new FastZip();
				fastZip.ExtractZip(path, _workingDirectoryPath, null);
			}
			catch (Exception ex)
			{
				Log.Warning(ex, String.Empty, ex.Message, null);
				// Only a failed extraction removes the directory here; after a later failure it
				// stays until Dispose.
				Directory.Delete(_workingDirectoryPath, true);
				throw;
			}
		}

		/// <summary>
		/// Zips the unzipped contents of this instance to the specified file.
		/// </summary>
		/// <param name="path">The path of the file to save to.</param>
		private void Zip(string path)
		{
			FastZip fastZip = new FastZip();
			fastZip.CreateZip(path, _workingDirectoryPath, true, null);
		}

		~OpenDocumentDoc()
		{
			this.Dispose(false);
		}

		#region IFormattableDocument Members

		System.Collections.Generic.IList<IStoryRange> IFormattableDocument.Footnotes
		{
			get { return this.Footnotes; }
		}

		/// <summary>
		/// Only file-based reading is supported; the string-based members always throw.
		/// </summary>
		string IFormattableDocument.FormattedString
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		void IFormattableDocument.ReadString(string formattedText, BackgroundWorker backgroundWorker)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IStoryRange Members

		IFormattableDocument IStoryRange.Document
		{
			get { return this; }
		}

		IStaticRange IStoryRange.Range
		{
			get { return GetRange(); }
		}

		StoryRangeType IStoryRange.StoryRangeType
		{
			get { return StoryRangeType.BodyText; }
		}

		string IStoryRange.Text
		{
			get { return this.BodyText; }
		}

		IStaticRange IStoryRange.GetRange(int start, int end)
		{
			return this.GetRange(start, end);
		}

		#endregion
	}

	/// <summary>
	/// Walks the tree depth-first and adds every node, elements and text alike, in document order
	/// to the current story range; a note element sends its content to a new footnote.
	/// </summary>
	class OpenDocumentReader
	{
		OpenDocumentDoc _document;
		IOpenDocumentStoryRange _currentOpenDocumentStoryRange;

		internal OpenDocumentReader(OpenDocumentDoc document)
		{
			_document = document;
			_currentOpenDocumentStoryRange = _document.BodyTextNodes;
		}

		/// <summary>
		/// Reads the child nodes of the specified document root node into the document's text nodes and footnotes.
		/// </summary>
		/// <param name="root">The document root node.</param>
		/// <param name="backgroundWorker">A <see cref="BackgroundWorker" /> to report progress on, or null to ignore progress.</param>
		public void ReadDocument(XmlNode root, BackgroundWorker backgroundWorker)
		{
			int nodeCount = root.ChildNodes.Count;
			for (int i = 0; i < root.ChildNodes.Count; i++)
			{
				ReadNode(root.ChildNodes[i]);
				if (backgroundWorker != null)
				{
					// Progress counts top-level children only: with 4 children it reports 0, 25,
					// 50 and 75, never 100. With no children the loop doesn't run, so nothing is
					// divided by zero.
					float progress = (float)i / (float)nodeCount * 100.0F;
					backgroundWorker.ReportProgressSafe((int)progress);
				}
			}
		}

		/// <summary>
		/// Reads a footnote node and its children into a new footnote.
		/// </summary>
		/// <param name="node">The node to read.</param>
		private void ReadFootnote(XmlNode node)
		{
			Footnote footnote = new Footnote(_document);
			_document.Footnotes.InnerItems.Add(footnote);
			_currentOpenDocumentStoryRange = footnote.Nodes;

			foreach (XmlNode child in node.ChildNodes)
			{
				this.ReadFootnoteNode(footnote, child);
			}

			// This always returns to the body, not to whichever range was current before, so a
			// note nested inside a note sends the rest of the outer note to the body.
			_currentOpenDocumentStoryRange = _document.BodyTextNodes;
		}

		private void ReadFootnoteNode(Footnote footnote, XmlNode node)
		{
			bool readChildNodes = true;
			switch (node.NodeType)
			{
				case System.Xml.XmlNodeType.Element:
					// The citation mark is stored as NoteCitation from its first child's value and
					// is not added as a text node; an empty note-citation is added like any other
					// element.
					if (String.CompareOrdinal(node.LocalName, "note-citation") == 0 && node.HasChildNodes)
					{
						readChildNodes = false;
						footnote.NoteCitation = node.ChildNodes[0].Value;
					}
					else
					{
						_currentOpenDocumentStoryRange.Nodes.Add(new TextNode(node));
					}
					break;
				default:
					_currentOpenDocumentStoryRange.Nodes.Add(new TextNode(node));
					break;
			}

			if (node.HasChildNodes && readChildNodes)
			{
				foreach (XmlNode child in node.ChildNodes)
				{
					// Descendants go through ReadNode, so a note element found here starts another
					// footnote.
					this.ReadNode(child);
				}
			}
		}

		private void ReadNode(XmlNode node)
		{
			bool readChildNodes = true;
			switch (node.NodeType)
			{
				case System.Xml.XmlNodeType.Element:
					switch (node.LocalName)
					{
						case "note":
							// The note element itself is not added to the body; its children go to
							// the new footnote instead.
							readChildNodes = false;
							ReadFootnote(node);
							break;
						default:
							_currentOpenDocumentStoryRange.Nodes.Add(new TextNode(node));
							break;
					}
					break;
				default:
					_currentOpenDocumentStoryRange.Nodes.Add(new TextNode(node));
					break;
			}

			if (node.HasChildNodes && readChildNodes)
			{
				foreach (XmlNode child in node.ChildNodes)
				{
					this.ReadNode(child);
				}
			}
		}
	}
}
