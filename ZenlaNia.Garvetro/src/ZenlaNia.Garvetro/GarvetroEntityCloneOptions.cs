namespace ZenlaNia.Garvetro
{
	public enum GarvetroEntityCloneOption
	{
		CreateNewId,
		RetainOriginalId
	}

	/// <summary>What a copy of an entity does with its linked file or address (<see cref="GarvetroEntityCloneOptions.LinkedResourceCloneOption"/>).</summary>
	public enum LinkedResourceCloneOption
	{
		/// <summary>The copy gets the same address; attached files are copied into the target project.</summary>
		Clone,
		/// <summary>The copy keeps the address but not the file (it is to be fetched again).</summary>
		Zeroout,
		/// <summary>The copy gets no address.</summary>
		Skip
	}

	/// <summary>How entities are copied (into the same or another project).</summary>
	public sealed class GarvetroEntityCloneOptions
	{
		public static GarvetroEntityCloneOptions RetainOriginalId => new GarvetroEntityCloneOptions { CreateNewId = false, UpdateCreationAndModificationInfo = false };

		public GarvetroEntityCloneOptions() { }

		public GarvetroEntityCloneOptions(GarvetroEntityCloneOption option)
		{
			CreateNewId = option == GarvetroEntityCloneOption.CreateNewId;
			UpdateCreationAndModificationInfo = CreateNewId;
		}

		/// <summary>The copy gets a new id (otherwise it keeps the original's).</summary>
		public bool CreateNewId { get; set; } = true;

		/// <summary>The copy is stamped as created now by the current user (otherwise it keeps the original's info).</summary>
		public bool UpdateCreationAndModificationInfo { get; set; } = true;

		/// <summary>Entities of the target project with the same id are used instead of copies.</summary>
		public bool MatchById { get; set; } = true;

		/// <summary>The links of the copied entities are copied as well.</summary>
		public bool ResolveEntityLinks { get; set; }

		public LinkedResourceCloneOption LinkedResourceCloneOption { get; set; }

		/// <summary>A copy of these options, to change without touching the original.</summary>
		public GarvetroEntityCloneOptions Clone() => (GarvetroEntityCloneOptions)MemberwiseClone();
	}
}
