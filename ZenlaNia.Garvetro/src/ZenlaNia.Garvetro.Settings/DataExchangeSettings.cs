using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// Import, export and online search settings: the favourite transformers of each list, the
	/// OpenURL resolver and EZproxy, the stored online credentials and the web proxy.
	/// </summary>
	[GarvetroSettings(CloudSync = true)]
	public class DataExchangeSettings : GarvetroSettingsBase
	{
		internal DataExchangeSettings(GarvetroEngine engine, GarvetroSettingsProvider provider) : base(provider)
		{
			Engine = engine;
		}

		GarvetroEngine Engine { get; }

		#region Favourites

		/// <summary>No list has built-in favourites: a list the user never filled is empty.</summary>
		public IEnumerable<DataExchangeFavorite> DefaulExportTransformerFavorites => Enumerable.Empty<DataExchangeFavorite>();

		public IEnumerable<DataExchangeFavorite> DefaulTextTransformerFavorites => Enumerable.Empty<DataExchangeFavorite>();

		public IEnumerable<DataExchangeFavorite> DefaultOnlineTransformerFavorites => Enumerable.Empty<DataExchangeFavorite>();

		public IEnumerable<DataExchangeFavorite> DefaultOnlineTransformerIsbnFavorites => Enumerable.Empty<DataExchangeFavorite>();

		public IEnumerable<DataExchangeFavorite> DefaultOnlineTransformerLookupLocationsFavorites => Enumerable.Empty<DataExchangeFavorite>();

		/// <summary>The favourite bookstores, in the user's order.</summary>
		[DataMember]
		public BookstoreFavoriteCollection BookstoreFavorites => GetValueOrCreateInstance<BookstoreFavoriteCollection>();

		/// <summary>The stored list itself, which the favourites dialog refills.</summary>
		public BookstoreFavoriteCollection _bookstoreFavorites => BookstoreFavorites;

		[DataMember]
		public List<DataExchangeFavorite> ExportTransformerFavorites => GetValueOrCreateInstance<List<DataExchangeFavorite>>();

		[DataMember]
		public List<DataExchangeFavorite> GarvetroTransformerFavorites => GetValueOrCreateInstance<List<DataExchangeFavorite>>();

		[DataMember]
		public List<DataExchangeFavorite> OnlineTransformerFavorites => GetValueOrCreateInstance<List<DataExchangeFavorite>>();

		[DataMember]
		public List<DataExchangeFavorite> OnlineTransformerIsbnFavorites => GetValueOrCreateInstance<List<DataExchangeFavorite>>();

		[DataMember]
		public List<DataExchangeFavorite> OnlineTransformerLookupLocationsFavorites => GetValueOrCreateInstance<List<DataExchangeFavorite>>();

		[DataMember]
		public List<DataExchangeFavorite> TextTransformerFavorites => GetValueOrCreateInstance<List<DataExchangeFavorite>>();

		List<DataExchangeFavorite> GetFavorites(TransformerFavoriteType type)
		{
			switch (type)
			{
				case TransformerFavoriteType.Text: return TextTransformerFavorites;
				case TransformerFavoriteType.Export: return ExportTransformerFavorites;
				case TransformerFavoriteType.Online: return OnlineTransformerFavorites;
				case TransformerFavoriteType.Online_Isbn: return OnlineTransformerIsbnFavorites;
				case TransformerFavoriteType.Online_Location: return OnlineTransformerLookupLocationsFavorites;
				case TransformerFavoriteType.Garvetro: return GarvetroTransformerFavorites;
				default: throw new ArgumentOutOfRangeException(nameof(type));
			}
		}

		/// <summary>Adds the transformer at the end of the list unless it is there already; the id is a GUID's text.</summary>
		public bool AddTransformerFavorite(TransformerFavoriteType type, string transformerId) => Guid.TryParse(transformerId, out Guid id) && AddTransformerFavorite(type, id);

		public bool AddTransformerFavorite(TransformerFavoriteType type, Guid transformerId) => InsertTransformerFavorite(GetFavorites(type).Count, type, transformerId);

		/// <summary>
		/// Puts the transformer at <paramref name="index"/> of the list (moving it there when it is in the
		/// list already). False for a transformer the engine does not know.
		/// </summary>
		public bool InsertTransformerFavorite(int index, TransformerFavoriteType type, Guid transformerId)
		{
			if (Engine?.TransformerManager?.GetById(transformerId) == null) return false;

			var favorites = GetFavorites(type);
			var favorite = favorites.FirstOrDefault(f => f.Id == transformerId);

			if (favorite != null)
				favorites.Remove(favorite);
			else
				favorite = new DataExchangeFavorite(transformerId);

			favorites.Insert(Math.Max(0, Math.Min(index, favorites.Count)), favorite);
			return true;
		}

		public void MarkTransformerFavoriteAsChecked(TransformerFavoriteType type, Guid transformerId, bool isChecked)
		{
			var favorite = GetFavorites(type).FirstOrDefault(f => f.Id == transformerId);
			if (favorite == null) return;

			favorite.IsChecked = isChecked;
		}

		/// <summary>Removes the transformer from every favourite list.</summary>
		public void RemoveTransformerFavorite(Guid transformerId)
		{
			foreach (TransformerFavoriteType type in Enum.GetValues(typeof(TransformerFavoriteType)))
				GetFavorites(type).RemoveAll(f => f.Id == transformerId);
		}

		#endregion

		/// <summary>The BibTeX export transformer chosen last for TeX publications.</summary>
		[DataMember]
		public Guid ActiveBibTeXTransformerId { get { return GetValueOrGetDefault(Guid.Empty); } set { SetValue(value); } }

		/// <summary>The BibTeX export transformer chosen last (see <see cref="ActiveBibTeXTransformerId"/>); null while none is or it is gone.</summary>
		public Transformer ActiveBibTeXExportTransfomer => ActiveBibTeXTransformerId == Guid.Empty ? null : Engine?.TransformerManager?.GetById(ActiveBibTeXTransformerId);

		/// <summary>The quick BibTeX choices of the last export (braces, LaTeX packages), laid over the transformer's own settings.</summary>
		public BibTeXExportSettings BibTeXExportSettings { get; set; }

		/// <summary>The import and export profiles the user saved (of all projects; each names its project).</summary>
		public List<DataExchangeProperty> SavedDataExchangeProperties { get; } = new List<DataExchangeProperty>();

		/// <summary>Whether an online import takes the records' keywords.</summary>
		[DataMember]
		public bool DownloadKeywords { get { return GetValueOrGetDefault(true); } set { SetValue(value); } }

		/// <summary>Whether an online import takes the records' library locations.</summary>
		[DataMember]
		public bool DownloadLocations { get { return GetValueOrGetDefault(true); } set { SetValue(value); } }

		/// <summary>Whether a search by ISBN takes the records' keywords.</summary>
		[DataMember]
		public bool IsbnDownloadKeywords { get { return GetValueOrGetDefault(true); } set { SetValue(value); } }

		/// <summary>The EZproxy address put before full-text links; empty when none is used.</summary>
		[DataMember]
		public string EZProxyUrl { get { return GetValue<string>(); } set { SetValue(value); } }

		[DataMember]
		public OnlineRequestCredentialCollection OnlineRequestCredentials => GetValueOrCreateInstance<OnlineRequestCredentialCollection>();

		/// <summary>The OpenURL link resolver; null when none is chosen.</summary>
		[DataMember]
		public OpenUrl OpenUrl { get { return GetValue<OpenUrl>(); } set { SetValue(value); } }

		/// <summary>The proxy of web requests; the system's (auto-detect) when none is set.</summary>
		[DataMember]
		public GarvetroWebProxy WebProxy { get { return GetValueOrCreateInstance<GarvetroWebProxy>(); } set { SetValue(value); } }

		/// <summary>
		/// Reads to the end of the reader: "EZproxyUrl", "OpenUrl" (with "BaseUrl" and "Id") and the
		/// favourites ("OnlineDataSourceFavorites", "OnlineDataSourceIsbnFavorites",
		/// "OnlineDataSourceLocationFavorites", "TextFileImportFavorites", "ExportFavorites", each with
		/// "TransformerId" elements), as the settings export writes them. Other elements are ignored.
		/// </summary>
		internal void LoadC4Settings(XmlReader r, Version version)
		{
			TransformerFavoriteType? list = null;

			while (r.Read())
			{
				if (r.NodeType != XmlNodeType.Element) continue;

				switch (r.Name)
				{
					case "EZproxyUrl":
						EZProxyUrl = r.ReadElementContentAsString();
						break;
					case "OpenUrl":
						OpenUrl = new OpenUrl();
						break;
					case "BaseUrl":
						if (OpenUrl != null) OpenUrl.Url = r.ReadElementContentAsString();
						break;
					case "Id":
						if (OpenUrl != null && Guid.TryParse(r.ReadElementContentAsString(), out Guid openUrlId)) OpenUrl.Id = openUrlId;
						break;
					case "OnlineDataSourceFavorites":
						list = TransformerFavoriteType.Online;
						break;
					case "OnlineDataSourceIsbnFavorites":
						list = TransformerFavoriteType.Online_Isbn;
						break;
					case "OnlineDataSourceLocationFavorites":
						list = TransformerFavoriteType.Online_Location;
						break;
					case "TextFileImportFavorites":
						list = TransformerFavoriteType.Text;
						break;
					case "ExportFavorites":
						list = TransformerFavoriteType.Export;
						break;
					case "TransformerId":
						var transformerId = r.ReadElementContentAsString();
						if (list != null) AddTransformerFavorite(list.Value, transformerId);
						break;
				}
			}
		}
	}
}
