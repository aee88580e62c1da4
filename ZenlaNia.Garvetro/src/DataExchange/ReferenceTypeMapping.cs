/*
 * Chooses a reference type for record text from an ordered list of import fields, each holding a
 * required pattern and a reference type. Match and IsMatch walk that list in order and stop at the
 * first field that matches, so list order sets priority; Match falls back to a default type.
 * Fields are added directly, from pattern and id pairs, or read from an XML element that carries
 * the default type as an attribute. Pattern lookups keyed by ReferenceTypeId are cached in a
 * dictionary. Save writes the same element shape that the XML constructor reads.
 */
using System;
using ZenlaNia.ApplicationInsights;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
	{
	public class ReferenceTypeMapping : MarshalByRefObject
		{
		#region Variables

		private ImportReferenceType _defaultReferenceType = ImportReferenceType.Unknown;

		private List<ImportField> _referenceTypeFieldList = new List<ImportField>();
		/// <summary>
		/// Cache for GetReferenceTypePattern(ReferenceTypeId); it is filled only with non-empty
		/// patterns and is not copied by Clone.
		/// </summary>
		private Dictionary<ReferenceTypeId, string> _referenceTypePatternDic = new Dictionary<ReferenceTypeId, string>();
		/// <summary>
		/// Tag used by the two-argument Add; it is changed only by SetDefaultReferenceTypeFieldTag
		/// and is not saved.
		/// </summary>
		private string _defaultFieldTag = string.Empty;

		#endregion

		#region Properties

		public ImportReferenceType DefaultReferenceType
			{
			get
				{
				return _defaultReferenceType;
				}
			set
				{
				_defaultReferenceType = value;
				}
			}

		public List<ImportField> FieldList
			{
			get
				{
				return _referenceTypeFieldList;
				}
			}
		#endregion

		#region Constructors

		public ReferenceTypeMapping()
			{
			}

		internal ReferenceTypeMapping(XmlReader reader)
			{
			reader.MoveToAttribute("defaultReferenceType");

			// IsDefined compares against member names and is case-sensitive. Any other attribute
			// value gives None, not the field's initial value Unknown.
			if(Enum.IsDefined(typeof(ImportReferenceType), reader.Value))
				{
				_defaultReferenceType = StringUtility.ParseEnum<ImportReferenceType>(reader.Value);
				}
			else
				{
				_defaultReferenceType = ImportReferenceType.None;
				}

			reader.MoveToElement();

			try
				{
				// Child elements named Field or ReferenceTypeField become fields and others are
				// ignored. A failure while reading is logged and dropped, which keeps the fields
				// read before it.
				using(XmlReader foo = reader.ReadSubtree())
					{
					while(foo.ReadToElement())
						{
						string name = foo.Name;
						if(name == "Field" || name == "ReferenceTypeField")
							{
							_referenceTypeFieldList.Add(new ImportField(foo));
							}
						}
					}
				}
			catch(Exception ex)
				{
				ApplicationInsights.Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat);
				}
			}
		#endregion

		#region Methods

		public void Add(string pattern, ReferenceTypeId referenceTypeId)
			{
			Add(_defaultFieldTag, string.Empty, pattern, referenceTypeId);
			}

		public void Add(string tag, string tagAddition, string pattern, ReferenceTypeId referenceTypeId)
			{
			// Converts between the two enums by member name; Enum.Parse throws if
			// ImportReferenceType has no member with the same name.
			Add(tag, tagAddition, pattern, (ImportReferenceType)Enum.Parse(typeof(ImportReferenceType), referenceTypeId.ToString()));
			}

		public void Add(string tag, string tagAddition, string pattern, ImportReferenceType referenceTypeId)
			{
			ImportField accessReferenceTypeField = new ImportField(ImportFieldType.ReferenceType, tag, tagAddition);
			accessReferenceTypeField.RequiredPattern = pattern;
			accessReferenceTypeField.ReferenceTypeId = referenceTypeId;

			this.Add(accessReferenceTypeField);
			}

		public void Add(ImportField field)
			{
			_referenceTypeFieldList.Add(field);
			}

		public ReferenceTypeMapping Clone()
			{
			ReferenceTypeMapping clone = new ReferenceTypeMapping();
			clone._defaultFieldTag = this._defaultFieldTag;
			clone._defaultReferenceType = this._defaultReferenceType;

			// The fields are cloned one by one, so changing a pattern on the copy leaves this
			// mapping unchanged.
			clone._referenceTypeFieldList = new List<ImportField>();
			foreach(ImportField f in _referenceTypeFieldList)
				clone._referenceTypeFieldList.Add(f.Clone());

			return clone;
			}

		public void ClearReferenceTypeMapping()
			{
			_referenceTypeFieldList.Clear();
			}

		public string GetReferenceTypePattern(ReferenceTypeId referenceType)
			{
			if(_referenceTypePatternDic.ContainsKey(referenceType))
				{
				// Once cached, the value is returned without looking at the field list again.
				return _referenceTypePatternDic[referenceType];
				}
			// Converts by member name and then takes the first field with that type; an empty
			// result is not cached, so it is looked up again next time.
			string pattern = this.GetReferenceTypePattern(StringUtility.ParseEnum<ImportReferenceType>(referenceType.ToString()));

			if(!string.IsNullOrEmpty(pattern))
				{
				_referenceTypePatternDic.Add(referenceType, pattern);
				return pattern;
				}
			return string.Empty;
			}

		public string GetReferenceTypePattern(ImportReferenceType referenceType)
			{
			foreach(ImportField field in _referenceTypeFieldList)
				{
				if(field.ReferenceTypeId == referenceType)
					{
					return field.RequiredPattern;
					}
				}
			return string.Empty;
			}

		internal List<ImportField> GetImportFieldMatches(string input)
			{
			List<ImportField> list = new List<ImportField>();
			foreach(ImportField referenceTypeField in _referenceTypeFieldList)
				{
				// Collects every field whose tag matches, in list order; unlike IsMatch it does
				// not require the required pattern to match.
				if(referenceTypeField.IsTagMatch(input))
					{
					list.Add(referenceTypeField);
					}
				}
			return list;
			}

		internal bool IsMatch(string input)
			{
			foreach(ImportField referenceTypeField in _referenceTypeFieldList)
				{
				// A field counts only if its field test passes and its own Match returns non-empty
				// text.
				if(referenceTypeField.IsFieldMatch(input) && !string.IsNullOrEmpty(referenceTypeField.Match(input)))
					{
					return true;
					}
				}
			return false;
			}

		internal ImportReferenceType Match(string input)
			{
			foreach(ImportField referenceTypeField in _referenceTypeFieldList)
				{
				// Here only Match is tested, with no field test; the first hit wins, and with no
				// hit the default type from XML or the setters is returned.
				if(!string.IsNullOrEmpty(referenceTypeField.Match(input)))
					{
					return referenceTypeField.ReferenceTypeId;
					}
				}
			return _defaultReferenceType;
			}

		internal ImportReferenceType MatchMARCControlField(string input)
			{
			try
				{
				// Each regex takes the rest of a line that starts with the tag and whitespace, so
				// "007 sd f" gives "sd f"; a missing tag gives an empty string.
				string field006 = Regex.Match(input, @"^006\s+(?<VAL>.+)$", RegexOptions.Multiline).Groups["VAL"].Value;
				string field007 = Regex.Match(input, @"^007\s+(?<VAL>.+)$", RegexOptions.Multiline).Groups["VAL"].Value;
				string field008 = Regex.Match(input, @"^008\s+(?<VAL>.+)$", RegexOptions.Multiline).Groups["VAL"].Value;

				if(!string.IsNullOrEmpty(field007))
					{
					// Only the first character of 007 decides: 'a' gives Map, while 's' or 'v'
					// gives AudioOrVideoDocument.
					if(field007[0] == 'a') return ImportReferenceType.Map;
					if(field007[0] == 's') return ImportReferenceType.AudioOrVideoDocument;
					if(field007[0] == 'v') return ImportReferenceType.AudioOrVideoDocument;
					}
				}
			catch(Exception ex)
				{
				ApplicationInsights.Telemetry.TrackException(ex, SeverityLevel.Verbose, ExceptionFlow.Eat, new ValueTuple<string, object>("Description", "Failed parse marc control fields"));
				}
			// Anything else yields None rather than the mapping's default type.
			return ImportReferenceType.None;
			}

		internal void Save(XmlWriterSafe writer)
			{
			writer.WriteStartElement("ReferenceTypeMapping");
			writer.WriteAttributeString("defaultReferenceType", _defaultReferenceType.ToString());

			foreach(ImportField field in _referenceTypeFieldList)
				{
				field.Save(writer);
				}

			writer.WriteEndElement();
			}

		public void SetDefaultReferenceTypeFieldTag(string tag)
			{
			_defaultFieldTag = tag;
			foreach(ImportField field in _referenceTypeFieldList)
				{
				// Existing fields are retagged as well, and later additions through the
				// two-argument Add use the same tag.
				field.Tag = tag;
				}
			}

		public void SetDefaultReferenceType(ReferenceTypeId referenceTypeId)
			{
			_defaultReferenceType = (ImportReferenceType)Enum.Parse(typeof(ImportReferenceType), referenceTypeId.ToString());
			}

		public void SetReferenceTypePattern(ImportReferenceType referenceType, string requieredPattern)
			{
			foreach(ImportField referenceTypeField in _referenceTypeFieldList)
				{
				// Only the first field with this type is updated; the method returns before
				// reaching any later duplicate.
				if(referenceTypeField.ReferenceTypeId == referenceType)
					{
					referenceTypeField.RequiredPattern = requieredPattern;
					return;
					}
				}
			ImportField newReferenceTypeField = new ImportField(ImportFieldType.ReferenceType);
			newReferenceTypeField.RequiredPattern = requieredPattern;
			newReferenceTypeField.ReferenceTypeId = referenceType;

			// A new field copies the tag, tag addition, start pattern and end pattern of the first
			// field, so it reads the same part of the record; in an empty list these stay unset.
			if(_referenceTypeFieldList.Count > 0)
				{
				newReferenceTypeField.Tag = _referenceTypeFieldList[0].Tag;
				newReferenceTypeField.TagAddition = _referenceTypeFieldList[0].TagAddition;
				newReferenceTypeField.StartPattern = _referenceTypeFieldList[0].StartPattern;
				newReferenceTypeField.EndPattern = _referenceTypeFieldList[0].EndPattern;
				}

			_referenceTypeFieldList.Add(newReferenceTypeField);
			}
		#endregion
		}
	}
