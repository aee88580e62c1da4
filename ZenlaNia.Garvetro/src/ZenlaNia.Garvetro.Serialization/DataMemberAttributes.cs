using System;

namespace ZenlaNia.Garvetro.Serialization
{
	/// <summary>
	/// Marks a member of an entity as serialized data, and says in which of the serialization
	/// contexts it is left out (all are included unless set to false).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class GarvetroDataMemberAttribute : Attribute
	{
		/// <summary>Serialized for the web client's (Breeze) entity model.</summary>
		public bool Breeze { get; set; } = true;

		/// <summary>Serialized for the Word add-in.</summary>
		public bool WordAddIn { get; set; } = true;

		/// <summary>Serialized for online search results.</summary>
		public bool OnlineSearch { get; set; } = true;

		/// <summary>Serialized with the entities of a project (cache, export).</summary>
		public bool Entities { get; set; } = true;
	}

	/// <summary>Serializes the member for the web client's (Breeze) entity model, under <see cref="Name"/> where given.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class BreezeDataMemberAttribute : Attribute
	{
		public string Name { get; set; }
	}

	/// <summary>Serializes the member for the desktop's cloud projects, under <see cref="Name"/> where given.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class DesktopCloudDataMemberAttribute : Attribute
	{
		public string Name { get; set; }
	}

	/// <summary>Serializes the member with the entities of a project.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class EntitiesDataMemberAttribute : Attribute
	{
	}
}
