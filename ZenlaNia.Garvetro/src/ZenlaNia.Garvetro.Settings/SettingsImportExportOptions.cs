namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// Which parts of the engine settings an export writes or an import reads.
	/// </summary>
	public class SettingsImportExportOptions
	{
		/// <summary>Every part; the account key and shared folder path stay empty.</summary>
		public static SettingsImportExportOptions All => new SettingsImportExportOptions
		{
			CitationStyles = true,
			ExportTransformerFavorites = true,
			ImportTransformerFavorites = true,
			IsbnTransformerFavorites = true,
			LocationTransformerFavorites = true,
			OnlineTransformerCredentials = true,
			OnlineTransformerFavorites = true,
			OpenUrl = true,
			RSSFeeds = true,
			SharedCitationStylesFolder = true
		};

		/// <summary>The key written beside exported online credentials.</summary>
		public string AccountKey { get; set; }

		public bool CitationStyles { get; set; }

		public bool ExportTransformerFavorites { get; set; }

		public bool ImportTransformerFavorites { get; set; }

		public bool IsbnTransformerFavorites { get; set; }

		public bool LocationTransformerFavorites { get; set; }

		public bool OnlineTransformerCredentials { get; set; }

		public bool OnlineTransformerFavorites { get; set; }

		public bool OpenUrl { get; set; }

		public bool RSSFeeds { get; set; }

		public bool SharedCitationStylesFolder { get; set; }

		/// <summary>The folder written when <see cref="SharedCitationStylesFolder"/> is exported.</summary>
		public string SharedCitationStylesFolderPath { get; set; }
	}
}
