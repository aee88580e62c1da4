using System;
using System.Globalization;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// A bookstore that the back office lists; the user keeps some of them as favourites
	/// (<see cref="Settings.DataExchangeSettings.BookstoreFavorites"/>).
	/// </summary>
	public class Bookstore
	{
		public Guid Id { get; set; }

		public string DisplayName { get; set; }

		/// <summary>The country or language the store is listed under.</summary>
		public CultureInfo Culture { get; set; }
	}
}
