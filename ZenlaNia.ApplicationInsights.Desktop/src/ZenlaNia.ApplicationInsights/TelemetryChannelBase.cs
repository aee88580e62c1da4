using Microsoft.ApplicationInsights.Channel;

namespace ZenlaNia.ApplicationInsights
{
    /// <summary>
    /// A telemetry channel that hands everything on to the channel it wraps, so a configuration
    /// can name a product channel type while the wrapped channel does the buffering and sending.
    /// </summary>
    public abstract class TelemetryChannelBase : ITelemetryChannel
    {
        private readonly ITelemetryChannel _channel;

        protected TelemetryChannelBase(ITelemetryChannel channel)
        {
            _channel = channel;
        }

        public bool? DeveloperMode
        {
            get => _channel.DeveloperMode;
            set => _channel.DeveloperMode = value;
        }

        public string EndpointAddress
        {
            get => _channel.EndpointAddress;
            set => _channel.EndpointAddress = value;
        }

        public virtual void Send(ITelemetry item)
        {
            _channel.Send(item);
        }

        public virtual void Flush()
        {
            _channel.Flush();
        }

        public void Dispose()
        {
            _channel.Dispose();
        }
    }
}
