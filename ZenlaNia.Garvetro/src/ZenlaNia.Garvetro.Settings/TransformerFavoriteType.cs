namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>The favourite list of the data exchange settings a transformer is kept in.</summary>
	public enum TransformerFavoriteType
	{
		/// <summary>Text file import.</summary>
		Text,
		Export,
		/// <summary>Online catalogues and databases.</summary>
		Online,
		Online_Isbn,
		Online_Location,
		/// <summary>Export to another Garvetro project.</summary>
		Garvetro
	}
}
