using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Stands in for a <see cref="GarvetroEngine"/> in a serialization stream: only the engine id is
	/// written, and deserializing hands back the live engine of that id in this process.
	/// </summary>
	[Serializable]
	internal sealed class GarvetroEngineSerializationHelper : IObjectReference, ISerializable
	{
		static readonly ConcurrentDictionary<string, WeakReference<GarvetroEngine>> _engines = new ConcurrentDictionary<string, WeakReference<GarvetroEngine>>();

		readonly string _id;

		GarvetroEngineSerializationHelper(SerializationInfo info, StreamingContext context)
		{
			_id = info.GetString("_id");
		}

		internal static void Register(GarvetroEngine engine) => _engines[engine.Id] = new WeakReference<GarvetroEngine>(engine);

		internal static void Unregister(GarvetroEngine engine) => _engines.TryRemove(engine.Id, out _);

		public object GetRealObject(StreamingContext context)
		{
			if (_id != null && _engines.TryGetValue(_id, out var reference) && reference.TryGetTarget(out var engine))
				return engine;
			throw new SerializationException($"No GarvetroEngine with id {_id} is running in this process.");
		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) => throw new NotSupportedException();
	}
}
