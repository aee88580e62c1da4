/*
 * Turns delimited text into a fetch result set of one string per record. Text comes from the
 * property's Content if it is set, else from its Stream, else from the file named by Query, and a
 * missing source throws FileNotFoundException. The text is split into lines, blank lines are
 * dropped, and the header line is removed when the settings ask for it. The remaining records are
 * handed to TabularDelimitedFetchResultSet with the layout's tag delimiter.
 */
namespace ZenlaNia.Garvetro.DataExchange
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Threading.Tasks;
	
	public sealed class TabularTextFilter : Fetcher
	{
		#region Constructors

		public TabularTextFilter(Transformer transformer)
		{
			Transformer = transformer;
		}
			
		#endregion
		
		#region Methods

		public override async Task<IFetchResultSet> FetchAsync(CancellationToken token)
		{
			var importProperty = (DataExchangeProperty as FileImportDataExchangeProperty);

			var encoding = importProperty.Encoding;

			var content = string.Empty;

			if(!string.IsNullOrEmpty(importProperty.Content))
			{
				content = importProperty.Content;
			}
			else
			{
				if(importProperty.Stream != null)
				{
					using (var sr = new StreamReader(importProperty.Stream, encoding))
					{
						content = await sr.ReadToEndAsync();
					}
				}
				else if(File.Exists(Query))
				{
					using (var sr = new StreamReader(Query, encoding))
					{
						content = await sr.ReadToEndAsync();
					}
				}
				else
				{
					throw new FileNotFoundException();
				}
			}

			var al = new ArrayList();
			// Splitting at each line start keeps each line's newline characters with it.
			// "a;b\r\nc;d" gives an empty leading piece, "a;b\r\n" and "c;d". The empty piece and
			// blank lines fail the trim test.
			foreach (var record in Regex.Split(content, @"^", RegexOptions.Multiline))
				if (record.Trim().Length > 0)
					al.Add(record);

			// remove header...
			if (Transformer.FileImportSettings.FirstLineIsHeader)
				al.RemoveAt(0);

			var result = new string[al.Count];
			al.CopyTo(result);

			return new TabularDelimitedFetchResultSet(result, Transformer.RecordLayout.TagDelimiter);
		}
			
		#endregion
	}
}
