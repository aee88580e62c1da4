using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>The favourite bookstores in the user's order: each store's id with its display name.</summary>
	public class BookstoreFavoriteCollection : List<KeyValuePair<Guid, string>>
	{
		public List<Guid> Keys => this.Select(favorite => favorite.Key).ToList();

		public void Add(Guid id, string displayName) => Add(new KeyValuePair<Guid, string>(id, displayName));
	}
}
