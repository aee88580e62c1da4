/*
 * Finds a direct PDF link for an EBSCOhost record. It takes the accession number and database name
 * from the URL, and follows the request to its final address when either is missing. It then looks
 * up an enabled EBSCO online-import transformer for that database and runs a one-record import,
 * searching the record's electronic locations for a content.ebscohost.com link. Null is returned
 * at each point where a step yields nothing.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.BackOffice;

namespace ZenlaNia.Garvetro.DataExchange
{
	public class EbscoHostClient
	{
		public static bool IsEbscoHostUrl(string url)
		{
			// This is a case-insensitive substring test, so the host may appear anywhere in the
			// string.
			return url.ToLowerInvariant().Contains("ebscohost.com");
		}

		public static bool IsEbscoHostOrEbscoOpenUrlResolver(string url)
		{
			return url.ToLowerInvariant().Contains("ebscohost.com") || url.ToLowerInvariant().Contains("linksource.ebsco.com");
		}

		public async Task<string> GetPdfLinkAsync(
		  string ebscoHostUrl,
		  ITransformerRepository transformerRepository,
		  CancellationToken cancellationToken)
		{
			string url = ebscoHostUrl;
			if (!EbscoHostClient.IsEbscoHostOrEbscoOpenUrlResolver(url))
				return null;
			// Both patterns need a preceding '&' and stop lazily at the next '&' or line end. For
			// '...?x=1&db=a9h&AN=123' they give 'a9h' and '123', but a parameter placed directly
			// after '?' is not found.
			string accessionNumber = Regex.Match(url, "&AN=(?<AN>.+?)(&|$)", RegexOptions.Multiline).Groups["AN"].Value;
			string databaseName = Regex.Match(url, "&db=(?<DB>.+?)(&|$)", RegexOptions.Multiline).Groups["DB"].Value;
			if (string.IsNullOrEmpty(accessionNumber) || string.IsNullOrEmpty(databaseName))
			{
				// The address the response came from replaces the URL, so values that appear only
				// after redirection can be read.
				using (var webResponse = HttpWebRequestEx.Create(url, false).GetResponse())
				{
					url = webResponse.ResponseUri.ToString();
				}
				accessionNumber = Regex.Match(url, "&AN=(?<AN>.+?)(&|$)", RegexOptions.Multiline).Groups["AN"].Value;
				databaseName = Regex.Match(url, "&db=(?<DB>.+?)(&|$)", RegexOptions.Multiline).Groups["DB"].Value;
			}
			if (string.IsNullOrEmpty(accessionNumber))
				return null;
			if (string.IsNullOrEmpty(databaseName))
				return null;
			string id = (await new ServiceManager(ControllerType.Transformer).RunQueryAsync<TransformerInfo>(new TransformerInfoQuery()
			{
				DatabaseName = databaseName,
				InformationProvider = InformationProviderType.EBSCO,
				TransformerType = TransformerType.OnlineImport,
				Status = BackOfficeEntityStatus.Enabled
			}, cancellationToken)).FirstOrDefault()?.Id;
			if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(accessionNumber))
				return null;
			var transformer = await transformerRepository.GetByIdAsync(Guid.Parse(id), CancellationToken.None);
			var dataExchangeProperty = new OnlineImportDataExchangeProperty();
			dataExchangeProperty.Transformer = transformer;
			dataExchangeProperty.SearchTerms.Add(new SearchTerm()
			{
				SearchAttributeType = SearchAttributeType.AnyField,
				Text = "AN=" + accessionNumber
			});
			var fetcher = new FetcherFactory().Create(transformer, (DataExchangeProperty)dataExchangeProperty);
			using (Importer importer = new Importer(fetcher, (Project)null))
			{
				// Location values are read only when the search returned exactly one record, which
				// is taken at index 0.
				if (await importer.StartAsync(cancellationToken) == 1)
				{
					foreach (string importFieldValue in await importer.GetImportFieldValueAsync(ImportFieldType.LocationElectronic, 0, cancellationToken))
					{
						if (importFieldValue.Contains("content.ebscohost.com"))
							return importFieldValue;
					}
				}
			}
			return null;
		}
	}
}
