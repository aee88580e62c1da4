using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// A group of settings. Every public property marked [DataMember] is a setting, stored under
	/// "&lt;class name&gt;_&lt;property name&gt;_&lt;version&gt;" by the group's
	/// <see cref="GarvetroSettingsProvider"/>. Property getters and setters go through
	/// <see cref="GetValue{T}(bool, string)"/>, <see cref="GetValueOrGetDefault{T}"/>,
	/// <see cref="GetValueOrCreateInstance{T}"/> and <see cref="SetValue"/>.
	/// </summary>
	public abstract class GarvetroSettingsBase : INotifyPropertyChanged
	{
		/// <summary>The version that keys carry unless a property says otherwise.</summary>
		public const int SettingsVersion = 1;

		int _broadcastingSuspended;

		protected GarvetroSettingsBase(GarvetroSettingsProvider provider)
		{
			Provider = provider;
			Properties = new GarvetroSettingsPropertyCollection();
			PropertyValues = new GarvetroSettingsPropertyValueCollection();

			var settingsAttribute = GetType().GetCustomAttribute<GarvetroSettingsAttribute>(true);
			foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				if (propertyInfo.GetCustomAttribute<DataMemberAttribute>(true) == null) continue;
				if (propertyInfo.GetIndexParameters().Length != 0) continue;

				var propertyAttribute = propertyInfo.GetCustomAttribute<GarvetroSettingsPropertyAtrribute>(true);
				var property = new GarvetroSettingsProperty(propertyInfo.Name, GetType().Name, propertyInfo)
				{
					SettingVersion = SettingsVersion,
					PropertyType = propertyInfo.PropertyType,
					SerializeAs = IsSimpleType(propertyInfo.PropertyType) ? GarvetroSettingsSerializeAs.String : GarvetroSettingsSerializeAs.Json,
					JsonConverterType = propertyInfo.GetCustomAttribute<JsonConverterAttribute>(true)?.ConverterType,
					DefaultValue = propertyInfo.GetCustomAttribute<DefaultValueAttribute>(true)?.Value,
					IsReadOnly = !propertyInfo.CanWrite,
					Provider = provider,
					CloudSync = settingsAttribute?.CloudSync ?? false,
					DesktopOnly = propertyAttribute?.DesktopOnly ?? false,
					DesktopUserSpecific = (settingsAttribute?.DesktopUserSpecific ?? false) || (propertyAttribute?.DesktopUserSpecific ?? false),
					KeyFormat = propertyAttribute?.KeyFormat ?? PropertyKeyFormat.WithVersion
				};
				Properties.Add(property);
				PropertyValues.Add(new GarvetroSettingsPropertyValue(property));
			}

			// Without a [DefaultValue], a simple setting's default is what its getter gives while
			// nothing is set (the default passed to GetValueOrGetDefault).
			foreach (GarvetroSettingsProperty property in Properties)
			{
				if (property.DefaultValue == null && property.SerializeAs == GarvetroSettingsSerializeAs.String && property.PropertyInfo.CanRead)
					property.DefaultValue = property.PropertyInfo.GetValue(this);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public GarvetroSettingsProvider Provider { get; }

		/// <summary>The settings of this group.</summary>
		public GarvetroSettingsPropertyCollection Properties { get; }

		/// <summary>The current values of this group's settings.</summary>
		public GarvetroSettingsPropertyValueCollection PropertyValues { get; }

		/// <summary>Gets or sets the value of the named setting without going through its property.</summary>
		public object this[string propertyName]
		{
			get => PropertyValues[propertyName]?.PropertyValue;
			set
			{
				var propertyValue = PropertyValues[propertyName];
				if (propertyValue == null) return;
				propertyValue.PropertyValue = value;
				OnPropertyChanged(propertyName);
			}
		}

		static bool IsSimpleType(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
				|| type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Version);
		}

		/// <summary>
		/// The current value; default(T) when nothing is set. With <paramref name="readLazily"/>
		/// a value not yet read is read from the store first.
		/// </summary>
		protected T GetValue<T>(bool readLazily = false, [CallerMemberName] string propertyName = null)
		{
			var propertyValue = PropertyValues[propertyName];
			if (propertyValue == null) return default;

			if (readLazily && !propertyValue.Deserialized && propertyValue.SerializedValue == null && Provider != null)
			{
				Provider.ReadProperties(this, Properties[propertyName]);
			}

			return propertyValue.PropertyValue is T value ? value : default;
		}

		/// <summary>The current value, or <paramref name="defaultValue"/> when nothing is set.</summary>
		protected T GetValueOrGetDefault<T>(T defaultValue, [CallerMemberName] string propertyName = null)
		{
			var propertyValue = PropertyValues[propertyName];
			return propertyValue?.PropertyValue is T value ? value : defaultValue;
		}

		/// <summary>The current value; a new, empty instance (kept as the value) when nothing is set.</summary>
		protected T GetValueOrCreateInstance<T>([CallerMemberName] string propertyName = null) where T : new()
		{
			var propertyValue = PropertyValues[propertyName];
			if (propertyValue == null) return new T();
			if (propertyValue.PropertyValue is T value) return value;

			var instance = new T();
			propertyValue.SetValueWithoutDirtyState(instance);
			return instance;
		}

		/// <summary>Sets the value; a changed value is dirty and raises <see cref="PropertyChanged"/>.</summary>
		protected void SetValue(object value, [CallerMemberName] string propertyName = null)
		{
			var propertyValue = PropertyValues[propertyName];
			if (propertyValue == null) return;
			if (propertyValue.Deserialized && Equals(propertyValue.PropertyValue, value)) return;

			propertyValue.PropertyValue = value;
			OnPropertyChanged(propertyName);
		}

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			if (_broadcastingSuspended > 0) return;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Stops <see cref="PropertyChanged"/> while values are loaded; calls nest.</summary>
		internal void SuspendBroadcasting() => Interlocked.Increment(ref _broadcastingSuspended);

		internal void ResumeBroadcasting()
		{
			if (Interlocked.Decrement(ref _broadcastingSuspended) < 0) Interlocked.Exchange(ref _broadcastingSuspended, 0);
		}

		/// <summary>
		/// Re-reads settings that were changed elsewhere: the cloud broadcasts the names of the changed
		/// settings of a group (<see cref="GarvetroSettingsProvider.BroadcastSettingChangeAsync"/>). Names
		/// that are no setting of this group are ignored.
		/// </summary>
		public async Task ApplyBroadcastChanges(IEnumerable<string> propertyNames)
		{
			var properties = propertyNames.Select(name => Properties[name]).Where(property => property != null).ToArray();
			if (properties.Length == 0) return;

			await Provider.ReadPropertiesAsync(CancellationToken.None, this, properties);

			foreach (var property in properties)
				OnPropertyChanged(property.Name);
		}

		/// <summary>Reads the group's values from its provider's stores.</summary>
		public Task LoadAsync(CancellationToken cancellationToken = default) => Provider.ReadSettingsAsync(cancellationToken, this);

		/// <summary>Writes the changed values of the group.</summary>
		public Task SaveAsync(CancellationToken cancellationToken = default) => Provider.WriteSettingsAsync(null, false, cancellationToken, this);

		/// <summary>
		/// Puts every setting of the group back to its default: the stored values are removed.
		/// </summary>
		public async Task ResetAsync(CancellationToken cancellationToken = default)
		{
			// Unset values are removed from the store; the getters then give their defaults.
			foreach (GarvetroSettingsProperty property in Properties)
				PropertyValues[property.Name].PropertyValue = null;

			await Provider.WriteSettingsAsync(null, true, cancellationToken, this);

			foreach (GarvetroSettingsProperty property in Properties)
				OnPropertyChanged(property.Name);
		}
	}
}
