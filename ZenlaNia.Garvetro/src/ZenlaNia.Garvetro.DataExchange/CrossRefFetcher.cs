using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Searches the CrossRef works register: a DOI term fetches that work, other terms search the
	/// bibliographic data (query.author for an author term). Each work becomes a tagged record
	/// (RIS tags) that the built-in CrossRef transformer maps. The register's address is the
	/// CrossRefUrl setting, by default the public one.
	/// </summary>
	public class CrossRefFetcher : Fetcher
	{
		/// <summary>
		/// The TY codes in the requiredPatterns must match the values of Types, and every tag must
		/// match a Line call in ToRecord. Changing one side means changing the other. The
		/// RecordDelimiter matches the "ER  - " line that ends each record. AnyField and Title both
		/// map to query.bibliographic. The 30000 ms timeout is 30 s.
		/// </summary>
		const string TransformerXml =
			"<Transformer><Name>CrossRef</Name><BuiltIn>true</BuiltIn>" +
			"<RecordLayout><Format>Text</Format><Encoding>65001</Encoding><RecordTagLayout>^[A-Z][A-Z0-9]  - </RecordTagLayout><RecordDelimiter>^ER  - .*$</RecordDelimiter></RecordLayout>" +
			"<Mapping><ReferenceTypeMapping defaultReferenceType=\"Unknown\">" +
			"<Field referenceType=\"JournalArticle\" tag=\"TY  - \" requiredPattern=\"^JOUR\"/><Field referenceType=\"Book\" tag=\"TY  - \" requiredPattern=\"^BOOK\"/>" +
			"<Field referenceType=\"BookEdited\" tag=\"TY  - \" requiredPattern=\"^EDBOOK\"/><Field referenceType=\"ContributionInBookEdited\" tag=\"TY  - \" requiredPattern=\"^CHAP\"/>" +
			"<Field referenceType=\"ConferenceProceedings\" tag=\"TY  - \" requiredPattern=\"^CONF\"/><Field referenceType=\"Thesis\" tag=\"TY  - \" requiredPattern=\"^THES\"/>" +
			"<Field referenceType=\"Standard\" tag=\"TY  - \" requiredPattern=\"^STAND\"/><Field referenceType=\"UnpublishedWork\" tag=\"TY  - \" requiredPattern=\"^RPRT\"/>" +
			"</ReferenceTypeMapping><FieldMappingTable>" +
			"<FieldMapping referenceType=\"Unknown\">" + Fields + "<Field type=\"Periodical\" tag=\"T2  - \"/></FieldMapping>" +
			"<FieldMapping referenceType=\"ContributionInBookEdited\">" + Fields + "<Field type=\"ParentReferenceTitle\" tag=\"T2  - \"/><Field type=\"ParentReferenceEditor\" tag=\"ED  - \"/></FieldMapping>" +
			"</FieldMappingTable></Mapping>" +
			"<OnlineImportSettings><Port>443</Port><DatabaseType>CrossRef</DatabaseType><Timeout>30000</Timeout><QuerySettings><SearchAttributes>" +
			"<SearchAttribute type=\"AnyField\" value=\"query.bibliographic\"/><SearchAttribute type=\"Title\" value=\"query.bibliographic\"/>" +
			"<SearchAttribute type=\"Author\" value=\"query.author\"/><SearchAttribute type=\"Doi\" value=\"doi\"/></SearchAttributes></QuerySettings></OnlineImportSettings></Transformer>";

		/// <summary>
		/// Shared by both field mappings. Each tag here must be one that ToRecord writes.
		/// </summary>
		const string Fields =
			"<Field type=\"Title\" tag=\"TI  - \"/><Field type=\"Subtitle\" tag=\"ST  - \"/><Field type=\"Author\" tag=\"AU  - \"/><Field type=\"Editor\" tag=\"ED  - \"/>" +
			"<Field type=\"Year\" tag=\"PY  - \"/><Field type=\"Volume\" tag=\"VL  - \"/><Field type=\"Number\" tag=\"IS  - \"/><Field type=\"PageRange\" tag=\"SP  - \"/>" +
			"<Field type=\"Publisher\" tag=\"PB  - \"/><Field type=\"Isbn\" tag=\"SN  - \"/><Field type=\"Doi\" tag=\"DO  - \"/><Field type=\"LocationElectronic\" tag=\"UR  - \"/>" +
			"<Field type=\"Abstract\" tag=\"AB  - \"/>";

		/// <summary>
		/// Built once, on first use, and thread-safe by default. CrossRefUrl is read only then, so
		/// a later change to the setting has no effect. If Load throws, Lazy caches the exception
		/// and every later access rethrows it.
		/// </summary>
		static readonly Lazy<Transformer> _transformer = new Lazy<Transformer>(() =>
		{
			var transformer = new Transformer();
			using(var stream = new MemoryStream(Encoding.UTF8.GetBytes(TransformerXml)))
				transformer.Load(stream, "CrossRef.GarvetroTX");
			transformer.Id = Transformer.CrossRefTransformerId;
			// The default applies only when the setting is absent. An empty value is kept as it
			// is.
			transformer.OnlineImportSettings.ServerAddress = ConfigurationManager.AppSettings["CrossRefUrl"] ?? "https://api.crossref.org";
			return transformer;
		});

		public static Transformer CrossRefTransformer => _transformer.Value;

		public CrossRefFetcher(Transformer transformer)
		{
			Transformer = transformer;
		}

		public override async Task<IFetchResultSet> FetchAsync(CancellationToken token)
		{
			// The trailing slash is trimmed so that "/works" is not joined as "//works".
			var server = Transformer.OnlineImportSettings.ServerAddress.TrimEnd('/');
			// Throws InvalidCastException if DataExchangeProperty is not an
			// OnlineImportDataExchangeProperty.
			var terms = ((OnlineImportDataExchangeProperty)DataExchangeProperty).SearchTerms.Where(term => !term.IsEmptySearchTerm(Transformer)).ToList();
			// When a DOI term is present, all other terms are ignored.
			var doi = terms.FirstOrDefault(term => term.SearchAttributeType == SearchAttributeType.Doi);
			string url;
			if(doi != null)
			{
				// EscapeDataString also escapes '/', so "10.1000/xyz" becomes "10.1000%2Fxyz" and
				// the whole DOI stays one path segment.
				url = server + "/works/" + Uri.EscapeDataString(doi.Text.Trim());
			}
			else
			{
				// Terms that share a parameter are joined with spaces, keeping their order. For
				// example, Title "deep learning" then AnyField "survey" give
				// query.bibliographic=deep%20learning%20survey.
				var query = terms.GroupBy(term => Transformer.OnlineImportSettings.QuerySettings.SearchAttributes[term.SearchAttributeType].Value)
					.Select(group => group.Key + "=" + Uri.EscapeDataString(string.Join(" ", group.Select(term => term.Text.Trim()))));
				// rows=20 limits a search to 20 works.
				url = server + "/works?" + string.Join("&", query) + "&rows=20";
			}

			using(var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(Transformer.OnlineImportSettings.Timeout) })
			using(var response = await client.GetAsync(url, token))
			{
				// An unknown DOI is no error: it finds nothing.
				if(response.StatusCode == System.Net.HttpStatusCode.NotFound) return new TextFetchResultSet(new string[0]);
				// Any other status that is not a success throws HttpRequestException.
				response.EnsureSuccessStatusCode();
				var message = JObject.Parse(await response.Content.ReadAsStringAsync())["message"];
				// A search answers with a list in message.items. A DOI lookup answers with the
				// work itself as message.
				var works = message["items"] is JArray items ? items.Cast<JToken>() : new[] { message };
				return new TextFetchResultSet(works.Select(ToRecord).ToList());
			}
		}

		static readonly Dictionary<string, string> Types = new Dictionary<string, string>
		{
			{ "journal-article", "JOUR" }, { "book", "BOOK" }, { "monograph", "BOOK" }, { "edited-book", "EDBOOK" },
			{ "book-chapter", "CHAP" }, { "proceedings-article", "CONF" }, { "proceedings", "CONF" },
			{ "dissertation", "THES" }, { "standard", "STAND" }, { "report", "RPRT" }
		};

		/// <summary>
		/// One work as RIS-tagged lines.
		/// </summary>
		internal static string ToRecord(JToken work)
		{
			var record = new StringBuilder();
			// Empty or whitespace values write no line. Line breaks are flattened so that a value
			// cannot start a new tag line or end the record early.
			void Line(string tag, string value)
			{
				if(!string.IsNullOrWhiteSpace(value)) record.Append(tag).Append("  - ").Append(value.Replace("\r", " ").Replace("\n", " ").Trim()).Append("\r\n");
			}
			// CrossRef gives fields such as title as arrays, so this takes the first element. If
			// the field is a plain value it takes that value, otherwise null.
			string First(string name) => (work[name] as JArray)?.FirstOrDefault()?.ToString() ?? (work[name] is JValue value ? value.ToString() : null);
			void Persons(string name, string tag)
			{
				// "family, given" gives lines like "Curie, Marie". A person with no family name
				// uses name instead. A missing list writes no lines.
				foreach(var person in work[name] as JArray ?? new JArray())
					Line(tag, person["family"] != null ? person["family"] + (person["given"] != null ? ", " + person["given"] : string.Empty) : (string)person["name"]);
			}

			// A type not in Types becomes GEN. GEN matches no requiredPattern, so the record falls
			// to the Unknown reference type.
			Line("TY", Types.TryGetValue((string)work["type"] ?? string.Empty, out var type) ? type : "GEN");
			Line("TI", First("title"));
			Line("ST", First("subtitle"));
			Persons("author", "AU");
			Persons("editor", "ED");
			Line("T2", First("container-title"));
			// The print date wins over the online date, which wins over issued. Only the first of
			// these that is present is read, even if it lacks date-parts. The first number of the
			// first date part is the year: [[2019,5,3]] gives 2019.
			var year = (work["published-print"] ?? work["published-online"] ?? work["issued"])?["date-parts"]?.FirstOrDefault()?.FirstOrDefault();
			Line("PY", year?.ToString());
			Line("VL", (string)work["volume"]);
			Line("IS", (string)work["issue"]);
			Line("SP", (string)work["page"]);
			Line("PB", (string)work["publisher"]);
			Line("SN", First("ISBN"));
			Line("DO", (string)work["DOI"]);
			Line("UR", (string)work["URL"]);
			// Markup tags are removed, so "<jats:p>Text</jats:p>" gives "Text". Character entities
			// are left as they are.
			Line("AB", System.Text.RegularExpressions.Regex.Replace((string)work["abstract"] ?? string.Empty, "<[^>]+>", string.Empty));
			record.Append("ER  - \r\n");
			return record.ToString();
		}
	}
}
