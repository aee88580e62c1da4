using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>An export of references to an online service (a transformer with an online export) under the user's account.</summary>
	public class OnlineExportDataExchangeProperty : DataExchangeProperty, IExportDataExchangeProperty
	{
		public string Username { get; set; }

		public string Password { get; set; }

		public string Group { get; set; }

		public ReferenceSelection ReferenceSelection { get; set; }

		/// <summary>The service's records are kept in step with the references after the export.</summary>
		public bool Synchronize { get; set; }

		public override TransformerType TransformerType => TransformerType.OnlineExport;

		public override DataExchangeProperty Clone() => (OnlineExportDataExchangeProperty)MemberwiseClone();

		protected override void LoadDetails(XmlReader r)
		{
		}
	}
}
