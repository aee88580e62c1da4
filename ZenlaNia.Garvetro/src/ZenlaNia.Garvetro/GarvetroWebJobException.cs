using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	/// <summary>A server job (GarvetroWebJob) that ended faulted or canceled; it carries the job's last message properties.</summary>
	public class GarvetroWebJobException : Exception
	{
		public GarvetroWebJobException(string message, IDictionary<string, string> properties)
			: base(message)
		{
			Properties = properties ?? new Dictionary<string, string>();
		}

		public IDictionary<string, string> Properties { get; }

		/// <summary>The message is the job's error text when it sent one ("ErrorMessage"), otherwise its final status.</summary>
		public static GarvetroWebJobException FromProperties(IDictionary<string, string> properties)
		{
			string message = null;
			if (properties != null && !properties.TryGetValue("ErrorMessage", out message))
				properties.TryGetValue("TaskStatus", out message);
			if (string.IsNullOrEmpty(message))
				message = TaskStatus.Faulted.ToString();
			return new GarvetroWebJobException(message, properties);
		}
	}

	internal static class GarvetroWebJobProgress
	{
		/// <summary>Reports a job's progress message (its "ProgressPercentage" and "ProgressText" properties).</summary>
		internal static void ReportSafe(this IProgress<PercentageAndTextProgressInfo> progress, IDictionary<string, string> properties)
		{
			if (progress == null || properties == null)
				return;
			properties.TryGetValue("ProgressPercentage", out var percentageText);
			int.TryParse(percentageText, out var percentage);
			properties.TryGetValue("ProgressText", out var text);
			progress.ReportSafe(text ?? string.Empty, percentage);
		}
	}
}
