using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>A recently used document (format publication, TeX publication).</summary>
	public class MruSingleFile : IMruFile
	{
		public MruSingleFile(string fileName)
		{
			FileName = fileName;
		}

		public string FileName { get; }

		public bool Exists => File.Exists(FileName);

		/// <summary>
		/// Paths compare as written, ignoring case: "C:\A.pdf" and "c:\a.PDF" are one entry, but a
		/// relative path and a full path to the same file are two.
		/// </summary>
		internal bool IsSameFile(string fileName) => string.Equals(FileName, fileName, StringComparison.OrdinalIgnoreCase);

		public override string ToString() => FileName;
	}

	/// <summary>A set of documents used together (the documents of one publication), in their order.</summary>
	public class MruMultiFile : IMruFile, IEnumerable<MruSingleFile>
	{
		readonly List<MruSingleFile> _files;

		public MruMultiFile(IEnumerable<string> fileNames)
		{
			_files = fileNames.Select(fileName => new MruSingleFile(fileName)).ToList();
		}

		public int Count => _files.Count;

		/// <summary>
		/// The same files must come in the same order; the same files in another order count as a
		/// different set.
		/// </summary>
		internal bool IsSameFiles(IList<string> fileNames) => fileNames.Count == _files.Count && _files.Select((file, i) => file.IsSameFile(fileNames[i])).All(same => same);

		public IEnumerator<MruSingleFile> GetEnumerator() => _files.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public override string ToString() => string.Join("; ", _files.Select(file => Path.GetFileName(file.FileName)));
	}

	/// <summary>
	/// The recently used documents of a form, the latest first; a document (or set) used again moves to the top, and
	/// the oldest drop off beyond <see cref="MaxCount"/>. Stored in the Shell settings as &lt;File&gt; and &lt;Files&gt; elements.
	/// </summary>
	public class MruFileCollection : IEnumerable<IMruFile>, IXmlSerializable
	{
		public const int MaxCount = 10;

		readonly List<IMruFile> _items = new List<IMruFile>();

		public int Count => _items.Count;

		public void AddFile(string fileName)
		{
			// A file used again is taken out first, so Insert lists it once, on top. Only single
			// entries match; a set that contains the file stays as it is.
			_items.RemoveAll(item => item is MruSingleFile single && single.IsSameFile(fileName));
			Insert(new MruSingleFile(fileName));
		}

		public void AddMultiFile(string[] fileNames)
		{
			// A set of one file is kept as a single file, so it replaces that file's single entry.
			if (fileNames.Length == 1)
			{
				AddFile(fileNames[0]);
				return;
			}

			// Only a set with the same files in the same order is replaced.
			_items.RemoveAll(item => item is MruMultiFile multi && multi.IsSameFiles(fileNames));
			Insert(new MruMultiFile(fileNames));
		}

		public bool Remove(IMruFile mruFile) => _items.Remove(mruFile);

		void Insert(IMruFile mruFile)
		{
			_items.Insert(0, mruFile);
			// With 10 entries the insert makes 11, and RemoveRange(10, 1) drops the oldest.
			if (_items.Count > MaxCount) _items.RemoveRange(MaxCount, _items.Count - MaxCount);
		}

		public IEnumerator<IMruFile> GetEnumerator() => _items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		#region IXmlSerializable

		XmlSchema IXmlSerializable.GetSchema() => null;

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			_items.Clear();
			// An empty element has no end tag, so it is only stepped over and the list stays
			// empty.
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}

			reader.ReadStartElement();
			// Entries read here are not cut to MaxCount; the next Insert does that.
			while (reader.MoveToContent() == XmlNodeType.Element)
			{
				// An empty <Files/> goes to the else branch and is skipped.
				if (reader.LocalName == "Files" && !reader.IsEmptyElement)
				{
					var fileNames = new List<string>();
					reader.ReadStartElement();
					while (reader.MoveToContent() == XmlNodeType.Element)
					{
						fileNames.Add(reader.GetAttribute("Path"));
						reader.Skip();
					}
					reader.ReadEndElement();
					// A <Files> element with no child elements adds nothing.
					if (fileNames.Count > 0) _items.Add(new MruMultiFile(fileNames));
				}
				else
				{
					// Unknown elements, and <File> elements without a Path, are skipped.
					if (reader.LocalName == "File" && !string.IsNullOrEmpty(reader.GetAttribute("Path")))
						_items.Add(new MruSingleFile(reader.GetAttribute("Path")));
					reader.Skip();
				}
			}
			reader.ReadEndElement();
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			foreach (var item in _items)
			{
				if (item is MruMultiFile multi)
				{
					writer.WriteStartElement("Files");
					foreach (var file in multi)
					{
						writer.WriteStartElement("File");
						writer.WriteAttributeString("Path", file.FileName);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				else if (item is MruSingleFile single)
				{
					writer.WriteStartElement("File");
					writer.WriteAttributeString("Path", single.FileName);
					writer.WriteEndElement();
				}
			}
		}

		#endregion
	}
}
