/*
 * Stores settings as child elements of a "Settings" element in a local XML file named by a file
 * URI. Reads load the file on each call and look up each property's element by name. Writes load
 * or create the document, update, add or remove elements, then save the whole file. User-specific
 * properties are stored under a user-id prefix, while results stay keyed by the plain key. The
 * async methods run the synchronous code and wrap its result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>Provides access to a settings store backed by an XML file.</summary>
	public class XmlSettingsStore : GarvetroSettingsStore
	{
		private readonly Uri _uri;
		/// <summary>
		/// Set on the first Write so the directory check runs once per instance.
		/// </summary>
		private bool _initialized;

		/// <summary>Initializes a new instance.</summary>
		/// <param name="path">The path of the file backing this store.</param>
		/// <param name="identityType">The <see cref="IdentityType"/> accessing this.</param>
		public XmlSettingsStore(string path, IdentityType identityType)
		{
			// Both null and empty paths raise ArgumentNullException.
			if (string.IsNullOrEmpty(path))
				throw new ArgumentNullException(nameof(path));

			try
			{
				// The path must form an absolute URI, e.g. a rooted file path; otherwise the
				// exception is tracked as critical and rethrown.
				_uri = new Uri(path);
				this.IdentityType = identityType;
			}
			catch(Exception ex)
			{
				Telemetry.TrackException(ex, severityLevel: SeverityLevel.Critical, properties: ("path", path));
				throw;
			}
		}

		/// <summary>Gets whether this <see cref="GarvetroSettingsStore"/> value is available.</summary>
		public override bool IsAvailable
		{
			get
			{
				// Checked on each access, so deleting the file turns this false without recreating
				// the store.
				var available = File.Exists(_uri.LocalPath);
				if (!available) Telemetry.TrackTrace("mlSettingsStore is not available", SeverityLevel.Verbose, ("Path", _uri.LocalPath));
				return available;
			}
		}

		/// <summary>Gets this instance's <see cref="SettingsStoreType"/> value.</summary>
		internal override SettingsStoreType StoreType => SettingsStoreType.Xml;

		/// <summary>Gets this instance's <see cref="Uri"/> value.</summary>
		public override Uri Uri => _uri;

		private void EnsureInitialized()
		{
			// The flag is set before the directory is created, so a failure there is not retried
			// on a later write.
			if (_initialized) return; _initialized = true;

			var directory = Path.GetDirectoryName(_uri.LocalPath);
			if (!Directory.Exists(directory))
				Directory.CreateDirectory(directory);
		}

		private void EnsureWriteable()
		{
			// Only a hidden file has its attributes reset; a file that is read-only but not hidden
			// is left as it is.
			var info = new FileInfo(_uri.LocalPath);
			if((info.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
			{
				info.IsReadOnly = false;
				info.Attributes = FileAttributes.Normal;
			}
		}

		private bool Exists() => File.Exists(_uri.LocalPath);
		private Stream OpenRead() => File.OpenRead(_uri.LocalPath);

		internal override Dictionary<string, string> Read(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
		{
			var result = new Dictionary<string, string>();
			// A missing or unparsable file yields an empty dictionary rather than an error.
			if (!Exists()) return result;

			XDocument document;
			try
			{

				using (var stream = OpenRead())
					document = XDocument.Load(stream, LoadOptions.None);
			}
			catch
			{
				return result;
			}

			// Uses the first Settings element at any depth.
			var settings = document.Descendants("Settings").FirstOrDefault();
			if (settings == null) return result;

			foreach (var property in collection)
			{
				var key = property.Key;
				if (property.DesktopUserSpecific && !string.IsNullOrEmpty(this.GetUserId()))
				{
					// For user "u1" the key Theme is looked up as u1_Theme, but the result is
					// still stored under Theme.
					key = $"{this.GetUserId()}_{key}";
				}
				// Searches all descendants and takes the first element with that name, so nested
				// elements can match too.
				var raw = settings.Descendants().Where(n => n.Name == key).Select(n => n.Value).FirstOrDefault();

				if (raw != null)
					result[property.Key] = raw;
			}

			return result;
		}

		internal override Task<Dictionary<string, string>> ReadAsync(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
		{
			return Task.FromResult(Read(collection, cancellationToken));
		}

		/// <summary>
		/// Returns the number of properties processed, including ones whose elements were removed.
		/// </summary>
		internal override int Write(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			EnsureInitialized();
			var propertyCount = 0;

			XDocument document = null;
			XElement settings = null;

			if (this.Exists())
			{
				try
				{
					using (var stream = this.OpenRead())
						document = XDocument.Load(stream, LoadOptions.None);
				}
				catch(Exception ex)
				{
					Telemetry.TrackException(ex, severityLevel: SeverityLevel.Critical);
					// An unreadable file is replaced by an empty document, so its previous
					// contents are lost when the document is saved.
					document = new XDocument();
				}

				this.EnsureWriteable();
				settings = document.Descendants("Settings").FirstOrDefault();
			}

			// Covers a missing file, an unreadable file, or a document without a Settings element.
			if (document == null || settings == null)
			{
				document = new XDocument();
				settings = new XElement("Settings");
				document.Add(settings);
			}

			settings.SetAttributeValue("version", Environment.InformationalVersion.ToString());

			foreach (var property in collection)
			{
				++propertyCount;

				var p = property.Property; 
				string key = p.Key;
				object oValue = property.SerializedValue;

				if (p.DesktopUserSpecific)
				{
					string userId = this.GetUserId();
					if (!string.IsNullOrEmpty(userId))
					{
						key = string.Format("{0}_{1}", userId, key);
					}
				}

				XElement existingElement = settings.Descendants().Where(n => n.Name == key).FirstOrDefault();

				// A null serialized value deletes the stored element instead of writing an empty
				// one.
				if (oValue == null)
				{
					// Remove the existing element
					if (existingElement != null)
						existingElement.Remove();
					continue;
				}
				
				// The cast assumes a string; any other object type makes it throw
				// InvalidCastException.
				string value = (string) oValue ?? String.Empty;

				if (existingElement != null)
				{
					// Update the existing element
					existingElement.Value = value;
				}
				else
				{
					// Add new element
					existingElement = new XElement(key, value);
					settings.Add(existingElement);
				}
			}

			// Rewrites the entire file once, after all changes have been applied.
			document.Save(_uri.LocalPath);
			return propertyCount;
		}

		internal override Task<int> WriteAsync(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			return Task.FromResult(Write(collection, cancellationToken));
		}
	}
}
