using System;
using System.Collections.Generic;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>How a transformer writes a reference's keywords and person names into one field.</summary>
	public class TransformerFieldEditing
	{
		readonly Dictionary<PersonRole, PersonTextParserSettings> _personTextParserSettings = new Dictionary<PersonRole, PersonTextParserSettings>();

		/// <summary>The text between two keywords.</summary>
		public string KeywordSplitter { get; set; } = ", ";

		/// <summary>The splitter and name order of the persons of a role.</summary>
		public PersonTextParserSettings GetPersonTextParserSettings(PersonRole role)
		{
			PersonTextParserSettings settings;
			if (!_personTextParserSettings.TryGetValue(role, out settings)) _personTextParserSettings[role] = settings = new PersonTextParserSettings(" and ", PersonNameSequence.LastnameFirstnameWithComma);
			return settings;
		}

		/// <summary>Written into the transformer's file as a FieldEditing element: the keyword splitter, and each role's splitter and name order.</summary>
		internal void Save(XmlWriter writer)
		{
			writer.WriteStartElement("FieldEditing");
			writer.WriteAttributeString("KeywordSplitter", KeywordSplitter);
			foreach (var pair in _personTextParserSettings)
			{
				writer.WriteStartElement("PersonTextParserSettings");
				writer.WriteAttributeString("Role", pair.Key.ToString());
				writer.WriteAttributeString("Splitter", pair.Value.Splitter);
				writer.WriteAttributeString("Sequence", pair.Value.Sequence.ToString());
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		internal static TransformerFieldEditing Load(XmlReader reader)
		{
			var editing = new TransformerFieldEditing();
			reader.Read();
			editing.KeywordSplitter = reader.GetAttribute("KeywordSplitter") ?? editing.KeywordSplitter;
			while (reader.ReadToFollowing("PersonTextParserSettings"))
				editing._personTextParserSettings[(PersonRole)Enum.Parse(typeof(PersonRole), reader.GetAttribute("Role"))] = new PersonTextParserSettings(reader.GetAttribute("Splitter"), (PersonNameSequence)Enum.Parse(typeof(PersonNameSequence), reader.GetAttribute("Sequence")));
			return editing;
		}
	}
}
