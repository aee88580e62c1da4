using System.ComponentModel;
using System.Runtime.Serialization;

namespace ZenlaNia.Garvetro.Search
{
	/// <summary>A search kept with the project's settings under a name (<see cref="Settings.ProjectSettings.SavedSearches"/>).</summary>
	[DataContract]
	public class SavedSearch
	{
		[DataMember]
		public string Name { get; set; }

		/// <summary>The text searched for.</summary>
		[DataMember]
		public string Criteria { get; set; }

		/// <summary>Whether the text is an extended search's (field terms) rather than a quick search's; searches kept without it are quick.</summary>
		[DataMember, Browsable(false)]
		public bool IsExtended { get; set; }
	}
}
