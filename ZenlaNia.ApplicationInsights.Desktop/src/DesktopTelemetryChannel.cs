/*
 * Hands an InMemoryChannel to the base channel class and adds no behaviour of its own.
 */
using Microsoft.ApplicationInsights.Channel;

namespace ZenlaNia.ApplicationInsights
{
    public class DesktopTelemetryChannel : TelemetryChannelBase
    {
        public DesktopTelemetryChannel() : base(new InMemoryChannel())
        {

        }
    }
}
