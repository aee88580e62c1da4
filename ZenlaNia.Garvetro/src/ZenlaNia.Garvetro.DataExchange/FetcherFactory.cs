using System;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Picks the fetcher for a transformer: for a catalogue search the CrossRef register, the back office's search
	/// (a transformer that uses the web service) or by its database type (Aleph, PICA, SunRise/TouchPoint, else Z39.50
	/// on any port but 80), for a file by the record layout's format.
	/// </summary>
	public class FetcherFactory
	{
		public IFetcher Create(Transformer transformer, DataExchangeProperty dataExchangeProperty)
		{
			IFetcher fetcher;
			if(dataExchangeProperty is OnlineImportDataExchangeProperty)
			{
				var settings = transformer.OnlineImportSettings;
				if(settings == null) throw new ArgumentException("The transformer has no catalogue settings.", nameof(transformer));
				if(transformer.Id == Transformer.CrossRefTransformerId) fetcher = new CrossRefFetcher(transformer);
				else if(settings.UseGarvetro4Webservice) fetcher = new BackOfficeFetcher(transformer);
				else if(settings.DatabaseType == "Aleph") fetcher = new AlephFetcher();
				else if(settings.DatabaseType == "PICA") fetcher = new PICAFetcher();
				else if(SunRiseFetcher.MatchDbType(transformer)) fetcher = new SunRiseFetcher();
				else if(settings.Port != 80) fetcher = new Z3950Fetcher(transformer);
				else throw new NotSupportedException(transformer.Name + ": no catalogue search for database type " + settings.DatabaseType + ".");
			}
			else
			{
				switch(transformer.RecordLayout.Format)
				{
					case ImportRecordFormat.TextTabular: fetcher = new TabularTextFilter(transformer); break;
					case ImportRecordFormat.Excel: fetcher = new ExcelFetcher(transformer); break;
					case ImportRecordFormat.Calc: fetcher = new CalcFetcher(transformer); break;
					case ImportRecordFormat.Access: fetcher = new AccessFetcher(transformer); break;
					case ImportRecordFormat.Xml: fetcher = new Filter(); break;
					default: fetcher = new TextFetcher(transformer); break;
				}
			}
			dataExchangeProperty.Transformer = transformer;
			fetcher.Transformer = transformer;
			fetcher.DataExchangeProperty = dataExchangeProperty;
			return fetcher;
		}
	}
}
