using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// The field rules for one reference type.
	/// </summary>
	public class ImportFieldMapping
	{
		public ImportFieldMapping(ImportReferenceType referenceType)
		{
			ReferenceType = referenceType;
		}

		/// <summary>
		/// Reads a FieldMapping element; without a referenceType attribute it is the mapping of the
		/// default type.
		/// </summary>
		internal ImportFieldMapping(XmlReader reader, ImportReferenceType defaultReferenceType)
		{
			var type = reader.GetAttribute("referenceType");
			ReferenceType = !string.IsNullOrEmpty(type) && Enum.TryParse(type, out ImportReferenceType parsed) ? parsed : defaultReferenceType;
			using(var subtree = reader.ReadSubtree())
			{
				subtree.Read();
				while(subtree.ReadToElement())
				{
					if(subtree.Name == "Field")
						FieldList.Add(new ImportField(subtree));
				}
			}
		}

		public ImportReferenceType ReferenceType { get; set; }

		public List<ImportField> FieldList { get; private set; } = new List<ImportField>();

		/// <summary>
		/// True when a library or call number field of this mapping has a required pattern and the
		/// line is that field's line but fails the pattern.
		/// </summary>
		internal bool IsLocationFieldWithRequiredPattern(string line)
		{
			foreach(var field in FieldList)
			{
				if(field.FieldType != ImportFieldType.LocationLibrary && field.FieldType != ImportFieldType.LocationCallNumber) continue;
				if(string.IsNullOrEmpty(field.RequiredPattern) || !field.IsTagMatch(line)) continue;
				if(!Regex.IsMatch(line, field.RequiredPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline)) return true;
			}
			return false;
		}

		public ImportFieldMapping Clone()
		{
			return new ImportFieldMapping(ReferenceType) { FieldList = FieldList.Select(field => field.Clone()).ToList() };
		}

		internal void Save(XmlWriterSafe writer)
		{
			writer.WriteStartElement("FieldMapping");
			writer.WriteAttributeString("referenceType", ReferenceType.ToString());
			foreach(var field in FieldList)
				field.Save(writer);
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// The field rules per reference type. A type without rules of its own uses those of the
	/// default type.
	/// </summary>
	public class ImportFieldMappingCollection
	{
		List<ImportFieldMapping> _mappings = new List<ImportFieldMapping>();
		ImportReferenceType _defaultReferenceType = ImportReferenceType.Unknown;

		public ImportFieldMappingCollection()
		{
		}

		internal ImportFieldMappingCollection(XmlReader reader, ImportReferenceType defaultReferenceType)
		{
			_defaultReferenceType = defaultReferenceType;
			while(reader.ReadToElement())
			{
				if(reader.Name == "FieldMapping")
					_mappings.Add(new ImportFieldMapping(reader, defaultReferenceType));
			}
		}

		/// <summary>
		/// The mapping of the default type, else the first one; null when there are none.
		/// </summary>
		public ImportFieldMapping DefaultFieldMapping => _mappings.Find(mapping => mapping.ReferenceType == _defaultReferenceType) ?? _mappings.FirstOrDefault();

		public ImportFieldMapping this[ImportReferenceType referenceType] => _mappings.Find(mapping => mapping.ReferenceType == referenceType) ?? DefaultFieldMapping;

		public bool HasMappingForReferenceType(ImportReferenceType referenceType) => _mappings.Any(mapping => mapping.ReferenceType == referenceType);

		/// <summary>
		/// A mapping added for a type replaces the one it had.
		/// </summary>
		public void Add(ImportFieldMapping mapping)
		{
			_mappings.RemoveAll(item => item.ReferenceType == mapping.ReferenceType);
			_mappings.Add(mapping);
		}

		public ImportFieldMappingCollection Clone()
		{
			var clone = new ImportFieldMappingCollection { _defaultReferenceType = _defaultReferenceType };
			foreach(var mapping in _mappings)
				clone._mappings.Add(mapping.Clone());
			return clone;
		}

		/// <summary>
		/// In USMARC records the role of a person is the relator term in subfield e.
		/// </summary>
		internal void SetUSMARCPersonRoleFieldTag()
		{
			foreach(var mapping in _mappings)
				foreach(var field in mapping.FieldList)
					if(field.IsPersonField || field.IsOrganizationField)
						field.PersonRoleFieldTag = "e";
		}

		internal void Save(XmlWriterSafe writer)
		{
			writer.WriteStartElement("FieldMappingTable");
			foreach(var mapping in _mappings)
				mapping.Save(writer);
			writer.WriteEndElement();
		}
	}
}
