namespace ZenlaNia.Resources
{
	/// <summary>The texts of Entities.resx, read by key in the current UI culture (or <see cref="Culture"/>).</summary>
	public class Entities : ResourceTexts<Entities>
	{
		/// <summary>
		/// Each property looks its key up again on every read instead of caching it, so a change of
		/// Culture shows at the next read. The key string must match the resource name exactly,
		/// including the underscore in Reference_Notes. Nothing checks it at compile time.
		/// </summary>
		public static string Annotations => ResourceManager.GetString("Annotations", Culture);
		public static string Categories => ResourceManager.GetString("Categories", Culture);
		public static string EntityLinks => ResourceManager.GetString("EntityLinks", Culture);
		public static string Keywords => ResourceManager.GetString("Keywords", Culture);
		public static string KnowledgeItems => ResourceManager.GetString("KnowledgeItems", Culture);
		public static string Libraries => ResourceManager.GetString("Libraries", Culture);
		public static string Library => ResourceManager.GetString("Library", Culture);
		public static string Locations => ResourceManager.GetString("Locations", Culture);
		public static string Periodicals => ResourceManager.GetString("Periodicals", Culture);
		public static string Persons => ResourceManager.GetString("Persons", Culture);
		public static string Publishers => ResourceManager.GetString("Publishers", Culture);
		public static string Reference_Notes => ResourceManager.GetString("Reference_Notes", Culture);
		public static string References => ResourceManager.GetString("References", Culture);
		public static string SeriesTitles => ResourceManager.GetString("SeriesTitles", Culture);
		public static string TaskItems => ResourceManager.GetString("TaskItems", Culture);
	}
}
