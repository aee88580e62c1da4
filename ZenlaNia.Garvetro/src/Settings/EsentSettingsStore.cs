/*
 * Stores settings in an ESENT persistent string dictionary whose directory is the local path of
 * the URI. Read and Write each open the dictionary and dispose it when they finish.
 * Desktop-user-specific keys are stored with the user id and an underscore as a prefix. The async
 * methods run the synchronous ones and wrap the result in a completed task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Isam.Esent.Collections.Generic;

namespace ZenlaNia.Garvetro.Settings
{
	public class EsentSettingsStore : GarvetroSettingsStore
	{
		#region Fields

		private Uri _uri;

		#endregion

		#region Constructors

		public EsentSettingsStore(string path)
		{
			_uri = new Uri(path);
		}

		#endregion

		#region Properties

		public override bool IsAvailable
		{
			get
			{
				// The store counts as available only when the directory already exists.
				bool available = Directory.Exists(_uri.LocalPath);
				if (Environment.VerboseLogging && !available)
				{
					Gibraltar.Agent.Log.Verbose(string.Empty, "EsentSettingsStore is not available", "Path: {0}", _uri.LocalPath);
				}
				return available;
			}
		}

		internal override SettingsStoreType StoreType
		{
			get { return SettingsStoreType.Esent; }
		}

		public override Uri Uri => _uri;

		#endregion

		#region Methods

		internal override Dictionary<string, string> Read(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
		{
			var result = new Dictionary<string, string>();
			using (var dictionary = new PersistentDictionary<string, string>(_uri.LocalPath))
			{
				string key;
				foreach (var property in collection)
				{
					key = property.Key;

					if (property.DesktopUserSpecific)
					{
						key = GetUserId() + "_" + key;
					}
					if (dictionary.ContainsKey(key))
					{
						// The result is keyed by the unprefixed key, and settings missing from the
						// store are left out.
						result[property.Key] = dictionary[key];
					}
				}
			}
			return result;
		}

		internal override int Write(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			int result = 0;
			using (var dictionary = new PersistentDictionary<string, string>(_uri.LocalPath))
			{
				GarvetroSettingsProperty property;
				string key;
				object serializedValue;

				foreach (var value in collection)
				{
					// Every value is counted, removals included; three values with one removal
					// still return 3.
					result++;

					property = value.Property;
					key = property.Key;
					serializedValue = value.SerializedValue;
					if(property.DesktopUserSpecific)
					{
						key = GetUserId() + "_" + key;
					}
					// A custom property with a null value has its key removed. Any other value is
					// cast to string, which throws for a non-string value.
					if(property.IsCustom && serializedValue==null)
					{
						dictionary.Remove(key);
					}
					else
					{
						dictionary[key] = (string)serializedValue;
					}
				}
			}
			return result;
		}

		internal override Task<Dictionary<string, string>> ReadAsync(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
		{
			// Read runs on the calling thread, so its exceptions are thrown here and not placed in
			// the returned task.
			return Task.FromResult(Read(collection, cancellationToken));
		}

		internal override Task<int> WriteAsync(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			return Task.FromResult(Write(collection, cancellationToken));
		}

		#endregion
	}
}
