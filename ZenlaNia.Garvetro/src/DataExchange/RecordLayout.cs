/*
 * Describes how records are recognised in imported text: the record format, the text encoding
 * (held as a code page string), a regex that marks record tags, a record delimiter, and the
 * delimiters for tags and subfields. A layout is read from child elements of an XML reader, or set
 * through properties. It is written back with Save and matched against input with IsMatch. A flag
 * marking a newline-only delimiter is never saved; it is rebuilt from the delimiter text whenever
 * a layout is read.
 */
using System;
using ZenlaNia.ApplicationInsights;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
	{
	public class RecordLayout
		{
		#region Variables

		/// <summary>
		/// Cache for EncodingResolved; the Encoding setter resets it to null so the next read
		/// resolves again.
		/// </summary>
		private Encoding _encodingResolved = null;

		private ImportRecordFormat _format;


		/// <summary>
		/// Code page number as text; 65001 is the Windows code page number for UTF-8.
		/// </summary>
		private string _encoding				= "65001";
		private string _recordTagLayout;
		private string _recordDelimiter;
		private string _resultsCountLayout;
		private string _tagDelimiter;
		private string _subfieldDelimiter;

		/// <summary>
		/// Set only while reading XML, when the delimiter holds nothing but escaped line breaks,
		/// pipes or whitespace.
		/// </summary>
		private bool _recordDelimiterIsNewLine	= false;
		#endregion

		#region Properties

		public string Encoding
			{
			get
				{
				return _encoding;
				}
			set
				{
				_encodingResolved = null;
				_encoding = value;
				}
			}

		public Encoding EncodingResolved
			{
			get
				{
				// "?" and "0" to "3" give UTF-8 without being cached, so they are checked again on
				// every read.
				if(_encodingResolved == null)
					{
					if(_encoding == "?" || _encoding == "0" || _encoding == "1" || _encoding == "2" || _encoding == "3")
						{
						return System.Text.Encoding.UTF8;
						}

					try
						{
						// Text such as "1252" becomes GetEncoding(1252); non-numeric text or an
						// unknown code page throws and falls back to UTF-8 below, and that
						// fallback is cached.
						_encodingResolved = System.Text.Encoding.GetEncoding(Convert.ToInt32(_encoding));
						}
					catch(Exception ex)
						{
						_encodingResolved = System.Text.Encoding.UTF8;
						ApplicationInsights.Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Eat);
						}
					}

				return _encodingResolved;
				}
			}

		public ImportRecordFormat Format
			{
			get
				{
				return _format;
				}
			set
				{
				_format = value;
				}
			}

		public string RecordTagLayout
			{
			get
				{
				return _recordTagLayout;
				}
			set
				{
				_recordTagLayout = value;
				}
			}

		public string RecordDelimiter
			{
			get
				{
				return _recordDelimiter;
				}
			set
				{
				_recordDelimiter = value;
				}
			}

		private bool RecordDelimiterIsNewLine
			{
			get
				{
				return _recordDelimiterIsNewLine;
				}
			}

		internal string ResultsCountLayout
			{
			get
				{
				return _resultsCountLayout;
				}
			}

		public string SubfieldDelimiter
			{
			get
				{
				return _subfieldDelimiter;
				}
			set
				{
				_subfieldDelimiter = value;
				}
			}

		public string TagDelimiter
			{
			get
				{
				return _tagDelimiter;
				}
			set
				{
				_tagDelimiter = value;
				}
			}

		internal Transformer Transformer { get; private set; }

		#endregion

		#region Constructors

		public RecordLayout()
			{
			}

		public RecordLayout(Transformer transformer)
			{
			Transformer = transformer;
			}

		internal RecordLayout(XmlReader reader, Transformer transformer)
			: this(transformer)
			{
			// Reads to the end of the reader, so the whole remaining input is taken as this
			// layout; unknown element names are skipped.
			while(reader.Read())
				{
				if(reader.NodeType == XmlNodeType.Element)
					{
					switch(reader.Name)
						{
						case "Format":
							string format = reader.ReadString();
							// An unknown name makes Enum.Parse throw.
							_format = (ImportRecordFormat)Enum.Parse(typeof(ImportRecordFormat), format);
							break;
						case "Encoding":
							_encoding = reader.ReadString();
							break;
						case "RecordTagLayout":
							_recordTagLayout = reader.ReadString();
							break;
						case "RecordDelimiter":
							_recordDelimiter = reader.ReadString().Trim();
							// Strips the two-character sequences \r and \n and every pipe. A
							// delimiter such as \r\n, or one that is empty after trimming, leaves
							// nothing behind and is treated as a newline delimiter.
							if(Regex.Replace(_recordDelimiter, @"\\r|\\n|\|", string.Empty).Trim().Length == 0)
								_recordDelimiterIsNewLine = true;
							break;
						case "TagDelimiter":
							string tagDelimiter = reader.ReadString();
							// A lone tab is kept as is, because Trim would remove it and leave an
							// empty delimiter.
							if(tagDelimiter == "\t")
								_tagDelimiter = tagDelimiter;
							else
								_tagDelimiter = tagDelimiter.Trim();
							break;
						case "SubfieldDelimiter":
							_subfieldDelimiter = reader.ReadString().Trim();
							break;
						case "ResultsCountLayout":
							_resultsCountLayout = reader.ReadString();
							break;
						}
					}
				}
			}

		#endregion

		#region Methods

		/// <summary>
		/// _recordDelimiterIsNewLine is copied along with the other fields.
		/// </summary>
		internal RecordLayout Clone()
			{
			return new RecordLayout(Transformer)
				{
				_encoding = this._encoding,
				_format = this._format,
				_recordDelimiter = this._recordDelimiter,
				_recordTagLayout = this._recordTagLayout,
				_resultsCountLayout = this._resultsCountLayout,
				_subfieldDelimiter = this._subfieldDelimiter,
				_tagDelimiter = this._tagDelimiter,
				_recordDelimiterIsNewLine = this._recordDelimiterIsNewLine
				};
			}

		// Checks if an input string matches the record layout
		public bool IsMatch(string input)
			{
			// Both tests use Multiline, so ^ and $ match at every line start and end, not only at
			// the ends of the input.
			bool b1 = Regex.IsMatch(input, _recordTagLayout, RegexOptions.IgnoreCase | RegexOptions.Multiline);
			bool b2 = false;
			if(_recordDelimiter.StartsWith(@"^"))
				{
				b2 = Regex.IsMatch(input, _recordDelimiter, RegexOptions.IgnoreCase | RegexOptions.Multiline);
				}
			else
				{
				// The delimiter is anchored to a line start: "ER  -" is tried as "^ER  -".
				b2 = Regex.IsMatch(input, @"^" + _recordDelimiter, RegexOptions.IgnoreCase | RegexOptions.Multiline);
				}

			// && binds before ||, so the delimiter test is waived when the delimiter is blank or
			// when the newline flag is set; the tag test must still pass.
			if(b2 == false && _recordDelimiter.Trim().Length == 0 || RecordDelimiterIsNewLine)
				{
				b2 = true;
				}

			bool hasMatch = b1 & b2;

			return hasMatch;
			}

		internal void Save(XmlWriterSafe writer)
			{
			writer.WriteStartElement("RecordLayout");
			writer.WriteElementString("Format", _format.ToString());
			writer.WriteElementString("Encoding", _encoding);
			writer.WriteElementString("RecordTagLayout", _recordTagLayout);
			writer.WriteElementString("RecordDelimiter", _recordDelimiter);
			// ResultsCountLayout is written only when set. Transformer and the newline flag are
			// never written.
			if(!String.IsNullOrEmpty(this._resultsCountLayout))
				writer.WriteElementString("ResultsCountLayout", _resultsCountLayout);
			writer.WriteElementString("TagDelimiter", _tagDelimiter);
			writer.WriteElementString("SubfieldDelimiter", _subfieldDelimiter);
			writer.WriteEndElement();
			}

		#endregion
		}
	}
