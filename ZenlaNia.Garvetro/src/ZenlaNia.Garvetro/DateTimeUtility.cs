using System;

namespace ZenlaNia.Garvetro
{
	/// <summary>Date and time values cut to the precision they are stored with.</summary>
	public static class DateTimeUtility
	{
		/// <summary>The date at midnight, of the same kind (local, UTC...).</summary>
		public static DateTime TrimToDay(DateTime value) => new DateTime(value.Year, value.Month, value.Day, 0, 0, 0, value.Kind);

		/// <summary>The time without the fraction of its second.</summary>
		public static DateTime TrimToSecond(DateTime value) => new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond, value.Kind);
	}
}
