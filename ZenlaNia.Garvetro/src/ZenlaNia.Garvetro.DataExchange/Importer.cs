using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Runs a fetcher and turns each record it found into a reference through the transformer's
	/// mapping: the record's lines become import items (field type and value), the detected
	/// reference type becomes the reference's type, and each item is set on the reference, its
	/// persons, publishers, keywords, periodical, series, locations or parent reference. Without a project the
	/// references go into a volatile project of the importer's own.
	/// </summary>
	public class Importer : IDisposable
	{
		readonly bool _ownsProject;
		IFetchResultSet _resultSet;
		// The books that this import made, by their data: chapters of one book share it.
		readonly Dictionary<string, Reference> _parentReferences = new Dictionary<string, Reference>();

		public Importer(IFetcher fetcher, Project project)
		{
			Fetcher = fetcher;
			Project = project ?? new Project();
			_ownsProject = project == null;
		}

		public IFetcher Fetcher { get; }

		public Project Project { get; }

		public List<Reference> References { get; } = new List<Reference>();

		Mapping Mapping => Fetcher.Transformer.Mapping;

		/// <summary>
		/// Fetches and imports every record; the number of references made.
		/// </summary>
		public async Task<int> StartAsync(CancellationToken cancellationToken)
		{
			_resultSet = await Fetcher.FetchAsync(cancellationToken);
			if(_resultSet == null) return 0;

			for(int i = 0; i < _resultSet.Count; i++)
			{
				cancellationToken.ThrowIfCancellationRequested();
				var items = await MatchRecordAsync(i, cancellationToken);
				var reference = CreateReference(items.Item1, items.Item2);
				if(reference != null) References.Add(reference);
			}
			return References.Count;
		}

		/// <summary>
		/// The values that the record at the index holds for a field.
		/// </summary>
		public async Task<IEnumerable<string>> GetImportFieldValueAsync(ImportFieldType fieldType, int index, CancellationToken cancellationToken)
		{
			var (items, _) = await MatchRecordAsync(index, cancellationToken);
			return items.Where(item => item.FieldType == fieldType).Select(item => item.Value).ToList();
		}

		async Task<(List<ImportItem>, ImportReferenceType)> MatchRecordAsync(int index, CancellationToken cancellationToken)
		{
			var record = await _resultSet.GetRecordAsync(index, cancellationToken);
			var referenceType = Mapping.ReferenceTypeMapping.DefaultReferenceType;
			var items = Mapping.Matches(record, ref referenceType);
			return (items, referenceType);
		}

		#region Record to reference

		/// <summary>
		/// A reference from the items of one record; null for a record that gave no item.
		/// </summary>
		Reference CreateReference(List<ImportItem> items, ImportReferenceType importReferenceType)
		{
			if(items.Count == 0) return null;

			// An end page ("-129": RIS's EP line) joins the record's start page wherever it stands, unless it is empty ("-") or the
			// start page is a range already; it is left out.
			var endPage = items.FindIndex(item => item.FieldType == ImportFieldType.PageRange && item.Value.StartsWith("-", StringComparison.Ordinal));
			var startPage = items.FindIndex(item => item.FieldType == ImportFieldType.PageRange && !item.Value.StartsWith("-", StringComparison.Ordinal));
			if(endPage >= 0 && startPage >= 0 && items[endPage].Value.Trim().Length > 1 && !items[startPage].Value.Contains("-")) items[startPage] = new ImportItem { FieldType = ImportFieldType.PageRange, Value = items[startPage].Value + items[endPage].Value };
			if(endPage >= 0) items.RemoveAt(endPage);

			var parentItems = items.Where(item => item.FieldType.ToString().StartsWith("ParentReference", StringComparison.Ordinal)).ToList();
			var referenceType = ToReferenceType(importReferenceType);
			if(importReferenceType == ImportReferenceType.ContributionInBookEdited) referenceType = ReferenceType.Contribution;

			var reference = Project.References.Add(new Reference(Project, referenceType));
			foreach(var item in items.Except(parentItems))
				SetItem(reference, item.FieldType, item.Value);

			if(parentItems.Count > 0)
			{
				var parentType = referenceType.GetAllowedParents().FirstOrDefault() ?? ReferenceType.BookEdited;
				var key = parentType + string.Concat(parentItems.Select(item => "\n" + item.FieldType + "\t" + item.Value.Trim()));
				if(!_parentReferences.TryGetValue(key, out var parent))
				{
					parent = _parentReferences[key] = Project.References.Add(new Reference(Project, parentType));
					foreach(var item in parentItems)
					{
						var fieldType = (ImportFieldType)Enum.Parse(typeof(ImportFieldType), item.FieldType.ToString().Substring("ParentReference".Length));
						SetItem(parent, fieldType, item.Value);
					}
				}
				reference.ParentReference = parent;
			}
			return reference;
		}

		static ReferenceType ToReferenceType(ImportReferenceType importReferenceType)
		{
			if(importReferenceType == ImportReferenceType.None) return ReferenceType.Unknown;
			return Enum.TryParse(importReferenceType.ToString(), out ReferenceTypeId id) ? ReferenceType.GetReferenceType(id) : ReferenceType.Unknown;
		}

		static IEnumerable<string> Split(string value, params char[] separators)
		{
			return value.Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Where(part => part.Length > 0);
		}

		void SetItem(Reference reference, ImportFieldType fieldType, string value)
		{
			if(string.IsNullOrWhiteSpace(value)) return;
			value = value.Trim();

			switch(fieldType)
			{
				case ImportFieldType.Author:
					foreach(var name in Split(value, ';')) reference.Authors.Add(CreatePerson(name));
					return;
				case ImportFieldType.Editor:
				case ImportFieldType.SeriesTitleEditor:
					foreach(var name in Split(value, ';')) reference.Editors.Add(CreatePerson(name));
					return;
				case ImportFieldType.Collaborator:
					foreach(var name in Split(value, ';')) reference.Collaborators.Add(CreatePerson(name));
					return;
				case ImportFieldType.Translator:
					foreach(var name in Split(value, ';')) reference.Translators.Add(CreatePerson(name));
					return;
				case ImportFieldType.OthersInvolved:
					foreach(var name in Split(value, ';')) reference.OthersInvolved.Add(CreatePerson(name));
					return;
				case ImportFieldType.Organization:
					reference.Organizations.Add(new Person(Project) { LastName = value });
					return;
				case ImportFieldType.Publisher:
					reference.Publishers.Add(new Publisher(Project, value));
					return;
				case ImportFieldType.Keywords:
					foreach(var keyword in Split(value, ';', ',')) reference.Keywords.Add(new Keyword(Project, keyword));
					return;
				case ImportFieldType.Periodical:
					if(reference.Periodical == null) reference.Periodical = Project.Periodicals.Add(new Periodical(Project, value));
					return;
				case ImportFieldType.PeriodicalAbbreviation:
					if(reference.Periodical == null) reference.Periodical = Project.Periodicals.Add(new Periodical(Project, value));
					if(string.IsNullOrEmpty(reference.Periodical.StandardAbbreviation)) reference.Periodical.StandardAbbreviation = value;
					return;
				case ImportFieldType.PeriodicalIssn:
				case ImportFieldType.PeriodicalIssnE:
					if(reference.Periodical != null && string.IsNullOrEmpty(reference.Periodical.Issn)) reference.Periodical.Issn = value;
					return;
				case ImportFieldType.SeriesTitle:
					if(reference.SeriesTitle == null) reference.SeriesTitle = Project.SeriesTitles.Add(new SeriesTitle(Project, value));
					return;
				case ImportFieldType.LocationElectronic:
				case ImportFieldType.DownloadPdf:
					if(!reference.Locations.Any(location => location.LocationType == LocationType.ElectronicAddress && string.Equals(location.Address?.ToString(), value, StringComparison.OrdinalIgnoreCase)))
						reference.Locations.Add(new Location(reference, LocationType.ElectronicAddress, value, null));
					return;
				case ImportFieldType.LocationElectronicNotes:
					var electronic = reference.Locations.LastOrDefault(location => location.LocationType == LocationType.ElectronicAddress);
					if(electronic != null) electronic.Notes = value;
					return;
				case ImportFieldType.LocationLibrary:
					reference.Locations.Add(new Location(reference, LocationType.Library, null, null)).Library = Project.Libraries.Add(new Library(Project, value));
					return;
				case ImportFieldType.LocationCallNumber:
					// The call number belongs to the library named before it in the record.
					var library = reference.Locations.LastOrDefault(location => location.LocationType == LocationType.Library);
					if(library != null && string.IsNullOrEmpty(library.CallNumber)) library.CallNumber = value;
					else reference.Locations.Add(new Location(reference, LocationType.Library, null, value));
					return;
				case ImportFieldType.Abstract:
					reference.Abstract.Text = string.IsNullOrEmpty(reference.Abstract.Text) ? value : reference.Abstract.Text + "\r\n" + value;
					return;
				case ImportFieldType.TableOfContents:
					reference.TableOfContents.Text = string.IsNullOrEmpty(reference.TableOfContents.Text) ? value : reference.TableOfContents.Text + "\r\n" + value;
					return;
				case ImportFieldType.Notes:
					reference.Notes = string.IsNullOrEmpty(reference.Notes) ? value : reference.Notes + "\r\n" + value;
					return;
			}

			// The other fields are the reference's own text fields of the same name; the first
			// value of a record is kept.
			if(!ReferencePropertyDescriptor.TryGetPropertyDescriptor(fieldType.ToString(), out var property) || property.IsReadOnly) return;
			var current = property.GetValue(reference);
			if(current != null && current.ToString().Length > 0) return;
			try
			{
				property.SetValue(reference, value);
			}
			catch(NotSupportedException exception)
			{
				exception.TrackException();
			}
		}

		/// <summary>
		/// "Last, First Middle" or "First Middle Last".
		/// </summary>
		Person CreatePerson(string name)
		{
			var person = new Person(Project);
			string first;
			var comma = name.IndexOf(',');
			if(comma >= 0)
			{
				person.LastName = name.Substring(0, comma).Trim();
				first = name.Substring(comma + 1).Trim();
			}
			else
			{
				var parts = Regex.Split(name.Trim(), @"\s+");
				person.LastName = parts[parts.Length - 1];
				first = string.Join(" ", parts.Take(parts.Length - 1));
			}
			var firstParts = Regex.Split(first, @"\s+").Where(part => part.Length > 0).ToArray();
			if(firstParts.Length > 0) person.FirstName = firstParts[0];
			if(firstParts.Length > 1) person.MiddleName = string.Join(" ", firstParts.Skip(1));
			return person;
		}

		#endregion

		public void Dispose()
		{
			Fetcher?.Dispose();
			if(_ownsProject) Project.Dispose();
		}
	}
}
