using System.Collections.Generic;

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

		public TransformerFieldEditing Clone()
		{
			var clone = new TransformerFieldEditing { KeywordSplitter = KeywordSplitter };
			foreach (var pair in _personTextParserSettings) clone._personTextParserSettings[pair.Key] = new PersonTextParserSettings(pair.Value.Splitter, pair.Value.Sequence);
			return clone;
		}
	}
}
