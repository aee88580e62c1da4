using System;
using System.Globalization;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// An OpenURL link resolver: the base address a library gives for finding the full text of a reference.
	/// </summary>
	public class OpenUrl
	{
		public Guid Id { get; set; }

		public string Url { get; set; }

		public string DisplayName { get; set; }

		/// <summary>The country or language the resolver is listed under.</summary>
		public CultureInfo Culture { get; set; }
	}
}
