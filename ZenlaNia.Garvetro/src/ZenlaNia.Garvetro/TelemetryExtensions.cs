using System;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro
{
	/// <summary>The short forms ex.TrackException() and "text".TrackTrace() that the engine's code calls.</summary>
	public static class TelemetryExtensions
	{
		/// <summary>Tracks the exception, by default as an error, that the caller has handled.</summary>
		public static void TrackException(this Exception exception, SeverityLevel severityLevel = SeverityLevel.Error)
		{
			Telemetry.TrackException(exception, severityLevel, ExceptionFlow.Eat);
		}

		/// <summary>The same under the name TaskItem and DesktopProjectContactCollection call.</summary>
		public static void Track(this Exception exception) => TrackException(exception);

		public static void TrackTrace(this string message)
		{
			Telemetry.TrackTrace(message);
		}
	}
}
