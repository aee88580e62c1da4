using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro
{
	/// <summary>The order in which the parts of a person's name are written.</summary>
	public enum PersonNameSequence
	{
		/// <summary>"Mann, Thomas"; a name without comma is read as <see cref="FirstnameLastname"/>.</summary>
		LastnameFirstnameWithComma,
		/// <summary>"Thomas Mann".</summary>
		FirstnameLastname
	}

	/// <summary>How a text with several person names is split and read.</summary>
	public class PersonTextParserSettings
	{
		public PersonTextParserSettings() : this(";", PersonNameSequence.LastnameFirstnameWithComma) { }

		public PersonTextParserSettings(string splitter, PersonNameSequence sequence)
		{
			Splitter = splitter;
			Sequence = sequence;
		}

		/// <summary>The pattern (regular expression) between two names.</summary>
		public string Splitter { get; set; }

		public PersonNameSequence Sequence { get; set; }
	}

	/// <summary>Reads person names ("Mann, Thomas; Goethe, Johann Wolfgang von") into the project's persons.</summary>
	public static partial class PersonTextParser
	{
		static readonly HashSet<string> _prefixes = new HashSet<string>(StringComparer.Ordinal) { "von", "van", "de", "der", "den", "du", "da", "di", "del", "della", "la", "le", "zu", "vom", "zum", "zur", "ter", "ten", "af", "al" };
		static readonly Regex _suffixRegex = new Regex(@"^(Jr\.?|Sr\.?|II|III|IV|jun\.?|sen\.?)$", RegexOptions.CultureInvariant);

		public static List<Person> ParseJoinedPersonNames(string text, Project project) => ParseJoinedPersonNames(text, new PersonTextParserSettings(), project);

		public static List<Person> ParseJoinedPersonNames(string text, string splitter, Project project)
			=> ParseJoinedPersonNames(text, new PersonTextParserSettings(splitter, PersonNameSequence.LastnameFirstnameWithComma), project);

		/// <summary>
		/// The persons named in <paramref name="text"/>: the project's person where one has the same name, else a new one
		/// (added to the project when it is added to an entity). A name given twice yields one person.
		/// </summary>
		public static List<Person> ParseJoinedPersonNames(string text, PersonTextParserSettings settings, Project project)
		{
			var persons = new List<Person>();
			if (string.IsNullOrWhiteSpace(text)) return persons;
			var splitter = string.IsNullOrEmpty(settings?.Splitter) ? ";" : settings.Splitter;
			foreach (var part in Regex.Split(text, splitter))
			{
				var name = Regex.Replace(part, @"\s+", " ").Trim();
				if (name.Length == 0) continue;
				var person = ParsePersonName(name, settings?.Sequence ?? PersonNameSequence.LastnameFirstnameWithComma, project);
				person = project.Persons.FindKey(person.Key) ?? persons.FindKey(person.Key) ?? person;
				if (!persons.Contains(person)) persons.Add(person);
			}
			return persons;
		}

		/// <summary>A new person from one name: last name, first name, middle names, name prefix (von, van...) and suffix (Jr....).</summary>
		static Person ParsePersonName(string name, PersonNameSequence sequence, Project project)
		{
			string last, given, suffix = null;
			var comma = name.IndexOf(',');
			if (sequence == PersonNameSequence.LastnameFirstnameWithComma && comma > 0)
			{
				var parts = name.Split(',').Select(p => p.Trim()).ToArray();
				last = parts[0];
				given = parts.Length > 1 ? parts[1] : string.Empty;
				if (parts.Length > 2) suffix = string.Join(", ", parts.Skip(2).Where(p => p.Length > 0));
			}
			else
			{
				var words = name.Replace(",", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
				if (words.Count > 1 && _suffixRegex.IsMatch(words[words.Count - 1]))
				{
					suffix = words[words.Count - 1];
					words.RemoveAt(words.Count - 1);
				}
				last = words[words.Count - 1];
				words.RemoveAt(words.Count - 1);
				// "Ludwig van Beethoven": lower-case particles before the last name are its prefix.
				var prefixStart = words.Count;
				while (prefixStart > 0 && _prefixes.Contains(words[prefixStart - 1])) prefixStart--;
				var prefixWords = words.Skip(prefixStart).ToList();
				given = string.Join(" ", words.Take(prefixStart));
				if (prefixWords.Count > 0) given = (given + " " + string.Join(" ", prefixWords)).Trim();
			}

			var givenWords = given.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			var prefix = new List<string>();
			while (givenWords.Count > 1 && _prefixes.Contains(givenWords[givenWords.Count - 1]))
			{
				prefix.Insert(0, givenWords[givenWords.Count - 1]);
				givenWords.RemoveAt(givenWords.Count - 1);
			}
			var person = new Person(project, last, givenWords.FirstOrDefault());
			if (givenWords.Count > 1) person.MiddleName = string.Join(" ", givenWords.Skip(1));
			if (prefix.Count > 0) person.Prefix = string.Join(" ", prefix);
			if (!string.IsNullOrEmpty(suffix)) person.Suffix = suffix;
			return person;
		}
	}
}
