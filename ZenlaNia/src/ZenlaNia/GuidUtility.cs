using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia
{
	/// <summary>Guids from the values that stores and change maps keep them in.</summary>
	public static class GuidUtility
	{
		/// <summary>The Guid of a value (a Guid, its text or its bytes); Guid.Empty for null, DBNull and empty text.</summary>
		public static Guid ToGuid(object value)
		{
			switch (value)
			{
				case null:
				case DBNull _:
					return Guid.Empty;
				case Guid guid:
					return guid;
				case byte[] bytes:
					return new Guid(bytes);
				default:
					var text = value.ToString().Trim();
					return text.Length == 0 ? Guid.Empty : Guid.Parse(text);
			}
		}

		/// <summary>The Guids of a list written as text separated by ';' or ',' (a collection of Guids is taken as it is); null for null.</summary>
		public static List<Guid> ToGuids(this object value)
		{
			switch (value)
			{
				case null:
				case DBNull _:
					return null;
				case IEnumerable<Guid> guids:
					return guids.ToList();
				default:
					return value.ToString()
						.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
						.Select(part => part.Trim())
						.Where(part => part.Length > 0)
						.Select(Guid.Parse)
						.ToList();
			}
		}
	}
}
