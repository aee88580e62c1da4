using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// One mapping rule: a record line that starts with Tag (and, in a record with subfields, a
	/// subfield that starts with TagAddition) gives the value of FieldType. The value is the text
	/// after the tag, cut to what lies between StartPattern and EndPattern, changed by the
	/// substitutions, and kept only where RequiredPattern matches. In the reference type table the
	/// field's ReferenceTypeId is the type that a matching line selects.
	/// </summary>
	public class ImportField
	{
		#region Fields

		const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Multiline;

		List<Substitution> _substitutions = new List<Substitution>();

		#endregion

		#region Constructors

		public ImportField(ImportFieldType fieldType)
			: this(fieldType, string.Empty, string.Empty)
		{
		}

		public ImportField(ImportFieldType fieldType, string tag, string tagAddition)
		{
			FieldType = fieldType;
			Tag = tag ?? string.Empty;
			TagAddition = tagAddition ?? string.Empty;
		}

		/// <summary>
		/// Reads a Field element: its attributes, then its Substitution children.
		/// </summary>
		internal ImportField(XmlReader reader)
		{
			FieldType = ReadEnum(reader, "type", ImportFieldType.ReferenceType);
			ReferenceTypeId = ReadEnum(reader, "referenceType", ImportReferenceType.None);
			Tag = ReadAttribute(reader, "tag");
			TagAddition = ReadAttribute(reader, "tagAddition");
			StartPattern = ReadAttribute(reader, "startPattern");
			EndPattern = ReadAttribute(reader, "endPattern");
			RequiredPattern = ReadAttribute(reader, "requiredPattern");
			reader.MoveToElement();

			if(!reader.IsEmptyElement)
			{
				using(var subtree = reader.ReadSubtree())
				{
					subtree.Read();
					while(subtree.ReadToElement())
					{
						if(subtree.Name == "Substitution")
							_substitutions.Add(new Substitution(subtree));
					}
				}
			}
		}

		static string ReadAttribute(XmlReader reader, string name)
		{
			var value = reader.GetAttribute(name);
			return value ?? string.Empty;
		}

		static T ReadEnum<T>(XmlReader reader, string name, T defaultValue) where T : struct
		{
			var value = reader.GetAttribute(name);
			return !string.IsNullOrEmpty(value) && Enum.TryParse(value, out T result) ? result : defaultValue;
		}

		#endregion

		#region Properties

		public ImportFieldType FieldType { get; set; }

		public ImportReferenceType ReferenceTypeId { get; set; }

		public string Tag { get; set; } = string.Empty;

		public string TagAddition { get; set; } = string.Empty;

		public string StartPattern { get; set; } = string.Empty;

		public string EndPattern { get; set; } = string.Empty;

		public string RequiredPattern { get; set; } = string.Empty;

		/// <summary>
		/// For person fields of a record with subfields: the code of the subfield that holds the
		/// person's role (the relator term of MARC).
		/// </summary>
		public string PersonRoleFieldTag { get; set; }

		public List<Substitution> Substitutions => _substitutions;

		public bool IsPersonField
		{
			get
			{
				switch(FieldType)
				{
					case ImportFieldType.Author:
					case ImportFieldType.Editor:
					case ImportFieldType.Collaborator:
					case ImportFieldType.Translator:
					case ImportFieldType.OthersInvolved:
					case ImportFieldType.ParentReferenceAuthor:
					case ImportFieldType.ParentReferenceEditor:
					case ImportFieldType.ParentReferenceCollaborator:
					case ImportFieldType.ParentReferenceTranslator:
					case ImportFieldType.ParentReferenceOthersInvolved:
						return true;
				}
				return false;
			}
		}

		public bool IsOrganizationField => FieldType == ImportFieldType.Organization || FieldType == ImportFieldType.ParentReferenceOrganization;

		public bool IsLocationElectronicField => FieldType == ImportFieldType.LocationElectronic;

		public bool IsIssnField => FieldType == ImportFieldType.PeriodicalIssn || FieldType == ImportFieldType.SerialIssn;

		#endregion

		#region Matching

		/// <summary>
		/// True when the line starts with the tag; a field without a tag takes every line.
		/// </summary>
		public bool IsTagMatch(string line)
		{
			if(string.IsNullOrEmpty(Tag)) return true;
			return line.StartsWith(Tag, StringComparison.Ordinal);
		}

		/// <summary>
		/// True when the text is this field's part of the line (the subfield with the tag addition,
		/// where one is set) and the required pattern, where one is set, matches it.
		/// </summary>
		public bool IsFieldMatch(string text)
		{
			if(text == null) return false;
			var body = StripTag(text);
			if(!string.IsNullOrEmpty(TagAddition) && body == null) return false;
			if(!string.IsNullOrEmpty(RequiredPattern) && !Regex.IsMatch(body ?? text, RequiredPattern, Options)) return false;
			return true;
		}

		/// <summary>
		/// The text after the tag (or after the tag addition of a subfield), or null where the tag
		/// addition is set and the text does not carry it.
		/// </summary>
		string StripTag(string text)
		{
			var value = text;
			if(!string.IsNullOrEmpty(Tag) && value.StartsWith(Tag, StringComparison.Ordinal))
				value = value.Substring(Tag.Length);

			if(!string.IsNullOrEmpty(TagAddition))
			{
				var trimmed = value.TrimStart();
				if(!trimmed.StartsWith(TagAddition, StringComparison.Ordinal)) return null;
				value = trimmed.Substring(TagAddition.Length);
			}
			return value;
		}

		/// <summary>
		/// The field's value in the text, or an empty string.
		/// </summary>
		public string Match(string text)
		{
			if(string.IsNullOrEmpty(text)) return string.Empty;

			var value = StripTag(text);
			if(value == null) return string.Empty;

			if(!string.IsNullOrEmpty(RequiredPattern) && !Regex.IsMatch(value, RequiredPattern, Options))
				return string.Empty;

			if(!string.IsNullOrEmpty(StartPattern))
			{
				var start = Regex.Match(value, StartPattern, Options);
				if(!start.Success) return string.Empty;
				value = value.Substring(start.Index + start.Length);
			}
			if(!string.IsNullOrEmpty(EndPattern))
			{
				var end = Regex.Match(value, EndPattern, Options);
				if(end.Success) value = value.Substring(0, end.Index);
			}

			foreach(var substitution in _substitutions)
				substitution.DoReplace(ref value);

			return value.Trim();
		}

		public Match MatchFullText(string input)
		{
			return Regex.Match(input, "^" + Regex.Escape(Tag) + ".*$", RegexOptions.Multiline);
		}

		public MatchCollection MatchesFullText(string input)
		{
			return Regex.Matches(input, "^" + Regex.Escape(Tag) + ".*$", RegexOptions.Multiline);
		}

		/// <summary>
		/// The person role of a person or organization field. The role text is the role subfield of
		/// the line where PersonRoleFieldTag is set, else the whole line; the first role pattern
		/// that matches it names the role, and without a match the field's own type stays.
		/// </summary>
		internal ImportFieldType ValidatePerson(string subfield, string line, string subfieldDelimiter, List<(ImportFieldType, string)> personRoleMapping)
		{
			if(personRoleMapping == null || personRoleMapping.Count == 0) return FieldType;

			var roleText = line;
			if(!string.IsNullOrEmpty(PersonRoleFieldTag) && !string.IsNullOrEmpty(subfieldDelimiter))
			{
				roleText = string.Empty;
				foreach(var part in Regex.Split(line, subfieldDelimiter))
				{
					if(part.StartsWith(PersonRoleFieldTag, StringComparison.Ordinal))
						roleText += part.Substring(PersonRoleFieldTag.Length) + " ";
				}
				if(roleText.Length == 0) return FieldType;
			}

			foreach(var (type, pattern) in personRoleMapping)
			{
				if(!string.IsNullOrEmpty(pattern) && Regex.IsMatch(roleText, pattern, Options))
					return type;
			}
			return FieldType;
		}

		/// <summary>
		/// Notes to a person taken from the line. The transformer format read here holds no notes
		/// rule, so there are none.
		/// </summary>
		internal ImportItem GetPersonNotes(string subfield, string line, string subfieldDelimiter)
		{
			return ImportItem.Empty;
		}

		/// <summary>
		/// For a web address field: None where the subfield holds no address, Abstract or
		/// TableOfContents where the line says the address leads to one, else LocationElectronic.
		/// </summary>
		internal ImportFieldType ValidateElectronicLocation(string subfield, string line, string subfieldDelimiter)
		{
			if(!Regex.IsMatch(subfield, @"(https?|ftp)://|www\.", RegexOptions.IgnoreCase)) return ImportFieldType.None;
			if(Regex.IsMatch(line, @"abstract|zusammenfassung", RegexOptions.IgnoreCase)) return ImportFieldType.Abstract;
			if(Regex.IsMatch(line, @"table of contents|inhaltsverzeichnis", RegexOptions.IgnoreCase)) return ImportFieldType.TableOfContents;
			return ImportFieldType.LocationElectronic;
		}

		/// <summary>
		/// An ISSN line that marks the number as the one of the electronic edition.
		/// </summary>
		internal bool IsElectronicIssnMatch(string subfield, string line, string subfieldDelimiter)
		{
			return Regex.IsMatch(line, @"\be-?issn\b|\(e\)|\bonline\b|\belectronic\b", RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// A price has a digit.
		/// </summary>
		internal bool ValidatePrice(string value)
		{
			return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, @"\d");
		}

		#endregion

		#region Clone and Save

		public ImportField Clone()
		{
			var clone = (ImportField)MemberwiseClone();
			clone._substitutions = new List<Substitution>();
			foreach(var substitution in _substitutions)
				clone._substitutions.Add(substitution.Clone());
			return clone;
		}

		internal void Save(XmlWriterSafe writer)
		{
			writer.WriteStartElement("Field");
			writer.WriteAttributeString("type", FieldType.ToString());
			if(ReferenceTypeId != ImportReferenceType.None) writer.WriteAttributeString("referenceType", ReferenceTypeId.ToString());
			writer.WriteAttributeString("tag", Tag);
			if(!string.IsNullOrEmpty(TagAddition)) writer.WriteAttributeString("tagAddition", TagAddition);
			if(!string.IsNullOrEmpty(StartPattern)) writer.WriteAttributeString("startPattern", StartPattern);
			if(!string.IsNullOrEmpty(EndPattern)) writer.WriteAttributeString("endPattern", EndPattern);
			if(!string.IsNullOrEmpty(RequiredPattern)) writer.WriteAttributeString("requiredPattern", RequiredPattern);
			foreach(var substitution in _substitutions)
				substitution.Save(writer);
			writer.WriteEndElement();
		}

		#endregion
	}
}
