namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>When a provider reads the values of its settings.</summary>
	public enum SettingsFetchType
	{
		/// <summary>All values of a settings group are read at once by ReadSettings.</summary>
		Eager,
		/// <summary>ReadSettings reads nothing; values are read property by property.</summary>
		Lazy
	}

	/// <summary>The kind of storage behind a <see cref="GarvetroSettingsStore"/>.</summary>
	public enum SettingsStoreType
	{
		InMemory,
		Xml,
		Esent,
		SQLite,
		SqlServer,
		TableStorage
	}

	/// <summary>Whose identity separates user-specific values in a shared store.</summary>
	public enum IdentityType
	{
		/// <summary>The Windows user running the program.</summary>
		Windows,
		/// <summary>The signed-in Garvetro account.</summary>
		Garvetro
	}

	/// <summary>The scope a settings provider serves.</summary>
	public enum GarvetroSettingsType
	{
		Engine,
		UI,
		Project,
		ProjectUser
	}

	/// <summary>Whether a property's storage key carries the settings version.</summary>
	public enum PropertyKeyFormat
	{
		/// <summary>"&lt;Settings&gt;_&lt;Property&gt;_&lt;Version&gt;"</summary>
		WithVersion,
		/// <summary>"&lt;Settings&gt;_&lt;Property&gt;"</summary>
		WithoutVersion
	}

	/// <summary>How a property value is turned into the stored text.</summary>
	public enum GarvetroSettingsSerializeAs
	{
		/// <summary>Invariant text of a simple value (string, number, enum, date...).</summary>
		String,
		/// <summary>JSON, for collections and objects.</summary>
		Json
	}
}
