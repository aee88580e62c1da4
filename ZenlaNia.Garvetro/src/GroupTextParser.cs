using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	/// <summary>Reads groups from text as the knowledge item forms' group editor holds them ("A; B"), as KeywordTextParser reads keywords.</summary>
	public static class GroupTextParser
	{
		/// <summary>
		/// The groups named in the text, split at ";": a group the project has is reused, a new one is made (once for each
		/// key, not yet in the project).
		/// </summary>
		public static List<Group> Parse(string text, Project project)
		{
			var groups = new List<Group>();
			foreach (var name in (text ?? string.Empty).Split(';').Select(part => part.Trim()).Where(part => part.Length != 0))
			{
				var group = new Group(project, name);
				var existing = project.Groups.FindKey(group.Key) ?? groups.FindKey(group.Key);
				if (existing == null) groups.Add(group);
				else if (!groups.Contains(existing)) groups.Add(existing);
			}
			return groups;
		}
	}
}
