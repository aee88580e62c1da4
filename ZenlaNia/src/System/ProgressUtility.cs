using System.Threading.Tasks;

namespace System
{
	/// <summary>Progress reports that do nothing where no one listens.</summary>
	public static class ProgressUtility
	{
		/// <summary>Reports the value if there is a progress handler.</summary>
		public static void ReportSafe<T>(this IProgress<T> progress, T value)
		{
			progress?.Report(value);
		}

		/// <summary>Reports a text and a percentage if there is a progress handler.</summary>
		public static void ReportSafe(this IProgress<PercentageAndTextProgressInfo> progress, string text, int percentage)
		{
			progress?.Report(new PercentageAndTextProgressInfo { Text = text, Percentage = percentage });
		}

		/// <summary>Reports a percentage (with no text) if there is a progress handler.</summary>
		public static void ReportSafe(this IProgress<PercentageAndTextProgressInfo> progress, int percentage)
		{
			progress?.Report(new PercentageAndTextProgressInfo { Percentage = percentage });
		}

		/// <summary>Reports a text (at 0 percent) if there is a progress handler.</summary>
		public static void ReportSafe(this IProgress<PercentageAndTextProgressInfo> progress, string text)
		{
			progress?.Report(new PercentageAndTextProgressInfo { Text = text });
		}
	}
}
