namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// What a new project is created with (<see cref="ProjectCreationParameters"/>: type,
	/// connection string or file, known-projects entry) and its name.
	/// </summary>
	public class ProjectCreationOptions : ProjectCreationParameters
	{
		/// <summary>Gets or sets the name of the new project.</summary>
		public string ProjectName { get; set; }

		/// <summary>Gets or sets the data center of a new cloud project; null: the account's own.</summary>
		public DataCenter? DataCenter { get; set; }

		/// <summary>Gets or sets whether the new project is filled with the demo data.</summary>
		public bool InitializeWithDemoData { get; set; }
	}
}
