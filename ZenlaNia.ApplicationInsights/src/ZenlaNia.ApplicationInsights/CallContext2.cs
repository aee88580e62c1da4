using System.Collections.Concurrent;
using System.Threading;

namespace ZenlaNia.ApplicationInsights
{
    /// <summary>
    /// Named values that flow with the logical call, across awaits and into tasks started from it,
    /// but not back out to the caller. An unknown name yields null.
    /// </summary>
    public static class CallContext2
    {
        private static readonly ConcurrentDictionary<string, AsyncLocal<object>> _slots = new ConcurrentDictionary<string, AsyncLocal<object>>();

        public static object GetData(string name)
        {
            return _slots.TryGetValue(name, out var slot) ? slot.Value : null;
        }

        public static void SetData(string name, object data)
        {
            _slots.GetOrAdd(name, _ => new AsyncLocal<object>()).Value = data;
        }
    }
}
