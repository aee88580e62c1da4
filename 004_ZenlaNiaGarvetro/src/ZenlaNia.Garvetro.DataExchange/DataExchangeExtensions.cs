using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Short forms that the data exchange code calls: ex.TrackException() (tracked as an error and
	/// eaten) and progress.ReportSafe(percentage).
	/// </summary>
	internal static class DataExchangeExtensions
	{
		internal static void TrackException(this Exception exception)
		{
			Telemetry.TrackException(exception, SeverityLevel.Error, ExceptionFlow.Eat);
		}

		internal static void ReportSafe(this IProgress<PercentageAndTextProgressInfo> progress, int percentage)
		{
			progress?.Report(new PercentageAndTextProgressInfo { Percentage = percentage });
		}
	}
}
