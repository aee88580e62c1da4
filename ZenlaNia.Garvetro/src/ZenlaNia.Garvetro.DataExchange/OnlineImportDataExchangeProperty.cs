using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// A catalogue search: the search terms that the fetcher turns into the catalogue's query.
	/// </summary>
	public class OnlineImportDataExchangeProperty : DataExchangeProperty
	{
		public SearchTermCollection SearchTerms { get; set; } = new SearchTermCollection();

		public override TransformerType TransformerType => TransformerType.OnlineImport;

		public override DataExchangeProperty Clone()
		{
			return new OnlineImportDataExchangeProperty
			{
				ProjectName = ProjectName,
				Transformer = Transformer,
				TransformerId = TransformerId,
				SearchTerms = SearchTerms.Clone()
			};
		}

		protected override void LoadDetails(XmlReader r)
		{
			using(var subtree = r.ReadSubtree())
			{
				SearchTerms = new SearchTermCollection(subtree);
			}
		}
	}
}
