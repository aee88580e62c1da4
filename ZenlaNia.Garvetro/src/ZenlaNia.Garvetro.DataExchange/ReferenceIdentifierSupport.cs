using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.Shared.DataExchange;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Looks a reference up by one of its identifiers, to complete its data: an ISBN in the WorldCat
	/// catalogue, a DOI in the CrossRef register, an arXiv id as its arXiv DOI. The first reference
	/// found is the result; null when there is none, and for PubMed and PubMed Central ids, which
	/// have no catalogue here.
	/// </summary>
	public class ReferenceIdentifierSupport
	{
		/// <summary>
		/// A DOI inside a text or address, e.g. "10.1000/xyz.123".
		/// </summary>
		public static readonly Regex DoiImportRegex = new Regex(@"\b10\.\d{4,9}/[^\s""<>&?#]+", RegexOptions.IgnoreCase);

		public ReferenceIdentifierSupport(Project project)
		{
			Project = project;
		}

		public Project Project { get; }

		public async Task<Reference> FindReferenceAsync(ITransformerRepository transformerManager, Project project, ReferenceIdentifier identifier, CancellationToken cancellationToken)
		{
			if(identifier == null || string.IsNullOrWhiteSpace(identifier.Value)) return null;

			Guid transformerId;
			SearchTerm term;
			switch(identifier.Type)
			{
				case ReferenceIdentifierType.Isbn:
					transformerId = Transformer.WorldCatTransformerId;
					term = new SearchTerm { SearchAttributeType = SearchAttributeType.Isbn, Text = identifier.Value };
					break;
				case ReferenceIdentifierType.Doi:
					transformerId = Transformer.CrossRefTransformerId;
					term = new SearchTerm { SearchAttributeType = SearchAttributeType.Doi, Text = DoiImportRegex.Match(identifier.Value).Success ? DoiImportRegex.Match(identifier.Value).Value : identifier.Value };
					break;
				case ReferenceIdentifierType.Arxiv:
					return await FindReferenceAsync(transformerManager, project, new ReferenceIdentifier("10.48550/arXiv." + identifier.Value.Trim(), ReferenceIdentifierType.Doi), cancellationToken);
				default:
					return null;
			}

			var transformer = await transformerManager.GetByIdAsync(transformerId, cancellationToken);
			if(transformer == null) return null;

			var property = new OnlineImportDataExchangeProperty();
			property.SearchTerms.Add(term);
			// The found reference is made in a volatile project of its own, so the caller's project
			// gets nothing but what the caller merges from it.
			using(var importer = new Importer(new FetcherFactory().Create(transformer, property), null))
			{
				return await importer.StartAsync(cancellationToken) > 0 ? importer.References.First() : null;
			}
		}
	}
}
