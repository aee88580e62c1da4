/*
 * Holds the reference entity's public property setters and helper methods. The setters normalize
 * input through property descriptors, ignore writes that change nothing, and raise change
 * notifications. A year change can also mark derived sort data dirty and clear an automatic short
 * title. The metadata completion method looks up the reference by its identifiers in a fixed
 * order, merges the first hit into this reference, then regenerates keys and fetches a cover.
 * Other helpers order references by the short-title sort descriptors, clone a reference into a
 * renamed duplicate, translate localized preset names, and gather persons and entity links.
 */
using AngleSharp.Common;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.DataExchange;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Persistence;
//using ZenlaNia.Garvetro.ReferenceDatabases; (nothing of it is used here)
//using ZenlaNia.Garvetro.Shared.Converters; (nothing of it is used here)
using ZenlaNia.Garvetro.Shared.DataExchange;
using ZenlaNia.Collections;
using ZenlaNia.Drawing;
using ZenlaNia.WordProcessing;
//using ZenlaNia.Xml; (nothing of it is used here)
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
//using Word = Microsoft.Office.Interop.Word; (nothing of it is used here)
using Resources = ZenlaNia.Resources;

namespace ZenlaNia.Garvetro
{
	public sealed partial class Reference : GarvetroEntity, IProjectEntity<Reference>, IGarvetroEntity<Reference>, IGarvetroEntity, IComparable, IComparable<Reference>,
									INotifyPropertyChanged<Reference>, IResortAfterItemChange<Reference>, ICategorizable, IGroupable,
									ITaggable, IHasPageRange, IHasLinkedResource, IDetachable, IHasLinkedResourceInternal
	{
		#region Public Properties

		public string UniformTitle
		{
			get => _valueData.UniformTitle;
			set
			{
				// Each setter follows the same pattern: clean the value through its descriptor,
				// compare it ordinally with the stored value, and return early when they match, so
				// writing an equal value raises no notification; otherwise store it and notify
				// with the old value.
				var cleaned = ReferencePropertyDescriptor.UniformTitle.Clean(value);
				if (String.CompareOrdinal(cleaned, _valueData.UniformTitle) == 0)
					return;
				var oldValue = _valueData.UniformTitle;
				_valueData.UniformTitle = cleaned;
				OnPropertyChanged(ReferencePropertyDescriptor.UniformTitle, oldValue);
			}
		}

		internal bool UpdateRtf { get => _updateRtf; set => _updateRtf = value; }

		public string Volume
		{
			get => _valueData.Volume;
			set
			{
				var cleaned = ReferencePropertyDescriptor.Volume.Clean(value);
				if (String.CompareOrdinal(cleaned, _valueData.Volume) == 0)
					return;
				var oldValue = _valueData.Volume;
				_valueData.Volume = cleaned;
				OnPropertyChanged(ReferencePropertyDescriptor.Volume, oldValue);
			}
		}

		public string Year
		{
			get => _valueData.Year;
			set
			{
				var cleaned = ReferencePropertyDescriptor.Year.Clean(value);
				if (String.CompareOrdinal(cleaned, _valueData.Year) == 0)
					return;
				var oldValue = _valueData.Year;
				_valueData.Year = cleaned;
				OnPropertyChanged(ReferencePropertyDescriptor.Year, oldValue);
				// The `== true` comparison treats a missing persistence manager or a null entity
				// state as false, so dirty tracking happens only for entities the persistence
				// layer reports as Modified.
				if (Project.PersistenceManager?.GetEntityState(this)?.HasFlag(Breeze.ContextProvider.EntityState.Modified) == true)
				{
					TrackDateForSortingAndYearResolvedAsDirty();
				}
				// Runs after every effective year change, but UpdateShortTitle may still exit
				// early for manual titles or project-wide cloning.
				UpdateShortTitle(ShortTitleDataChange.Year);
			}
		}

		/// <summary>
		/// Computed on every read from the current general setting and YearResolvedFilter; nothing
		/// is cached here.
		/// </summary>
		public string YearResolved => YearResolvedHelper.BuildYearResolved(this,
			Project.Engine.Settings.General
				.IncludeOriginalPublicationForYearResolved, YearResolvedFilter);

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Returns false at the first core field whose value is non-empty; a reference type with no
		/// core fields yields true.
		/// </summary>
		public bool AreCoreFieldsEmpty()
		{
            foreach (var tF in ReferenceType.CoreFields)
            {
				// The descriptor is looked up by the core field id's name, so each core field id
				// name must match a property descriptor name.
				if (!string.IsNullOrEmpty(ReferencePropertyDescriptor.GetPropertyDescriptor(tF.CoreFieldId.ToString()).GetValueAsString(this)))
				{
					return false;
				}
			}
			return true;
		}

		public string BuildAutoShortTitle()
		{
			return ShortTitleHelper.BuildShortTitle(this);
		}

		/// <summary>
		/// Does not build a new short title; it only clears the stored one to null and, unless
		/// raisePropertyChanged is false, raises a notification carrying the old value.
		/// </summary>
		private void UpdateShortTitle(ShortTitleDataChange shortTitleDataChange, bool raisePropertyChanged = true)
		{
			// A manual short title is never cleared by data changes.
			switch (ShortTitleUpdateType)
			{
				case UpdateType.Manual:
					return;
			}

			// While a clone pool copies the entire project, short titles are left exactly as
			// copied.
			if (ClonePool.HasInstance && ClonePool.Instance.CopyEntireProject)
			{	
				return;
			}

			//If we have authors we dont check the editors or organizations for the the shorttitle-update!
			switch (shortTitleDataChange)
			{
				// Example: with an Authors core field and two authors, an editor change returns
				// here and the short title stays.
				case ShortTitleDataChange.Editors:
					if (HasCoreField(ReferenceTypeCoreFieldId.Authors) && _authors.Any())
						return;
					break;
				case ShortTitleDataChange.Organizations:
					if ((HasCoreField(ReferenceTypeCoreFieldId.Authors) && _authors.Any()) ||
						(HasCoreField(ReferenceTypeCoreFieldId.Editors) && _editors.Any()))
						return;
					break;
				// A parent change is ignored when this reference has its own year or date in a
				// field its type supports.
				case ShortTitleDataChange.ParentReference:
					//If reference has year or date dont change the shorttitle
					if ((HasCoreField(ReferenceTypeCoreFieldId.Year) && !string.IsNullOrEmpty(_valueData.Year)) ||
						(HasCoreField(ReferenceTypeCoreFieldId.Date) && !string.IsNullOrEmpty(_valueData.Date)))
						return;
					break;
			}

			var oldValue = _valueData.ShortTitle;
			_valueData.ShortTitle = null;
			if (raisePropertyChanged)
			{
				OnPropertyChanged(ReferencePropertyDescriptor.ShortTitle, oldValue);
			}
		}

		public static string CleanIsbnInput(string input)
		{
			input = input.Clean(IllegalCharacters.R);

			// Each Replace runs only when IndexOf finds the character.
			if (input.IndexOf('\u0096') != -1)
				input = input.Replace('\u0096', '-');
			if (input.IndexOf('\u0097') != -1)
				input = input.Replace('\u0097', '-');

			// U+2010 HYPHEN
			// U+2011 NO-BREAK HYPHEN
			// U+2012 FIGURE DASH
			// U+2013 EN DASH
			// U+2014 EM DASH
			// U+2015 HORIZONTAL BAR
			if (input.IndexOf('\u2010') != -1)
				input = input.Replace('\u2010', '-');
			if (input.IndexOf('\u2011') != -1)
				input = input.Replace('\u2011', '-');
			if (input.IndexOf('\u2012') != -1)
				input = input.Replace('\u2012', '-');
			if (input.IndexOf('\u2013') != -1)
				input = input.Replace('\u2013', '-');
			if (input.IndexOf('\u2014') != -1)
				input = input.Replace('\u2014', '-');
			if (input.IndexOf('\u2015') != -1)
				input = input.Replace('\u2015', '-');

			return input;
		}

		/// <summary>
		/// Blocks on the async version through AsyncHelper.RunSync with no cancellation token.
		/// </summary>
		[Obsolete]
		public bool CompleteTitleData(ReferenceIdentifierSupport referenceIdentifierSupport = null,
									  bool overrideData = true, bool downloadCover = true,
									  params ReferencePropertyId[] omit)
		{
			return AsyncHelper.RunSync(() => CompleteTitleDataAsync(referenceIdentifierSupport,
															   overrideData, downloadCover,
															   CancellationToken.None, omit));
		}

		/// <summary>
		/// Completes the title of a reference, using an ReferenceIdentifierSupport.
		/// </summary>
		/// <param name="referenceIdentifierSupport">The used ReferenceIdentifierSupport.</param>
		/// <param name="overrideData">Determines if conflicting data should be overriden</param>
		/// <param name="downloadCover">Determines if eventual cover images should be downloaded</param>
		/// <returns>True if completing the data was successful, otherwise false</returns>
		public async Task<bool> CompleteTitleDataAsync(ReferenceIdentifierSupport referenceIdentifierSupport = null,
													   bool overrideData = true, bool downloadCover = true,
													   CancellationToken cancellationToken = default,
													   params ReferencePropertyId[] omitData)
		{
			try
			{
				if (referenceIdentifierSupport == null)
				{
					// Without a caller-supplied support object, a new one is created for this
					// project on every call.
					referenceIdentifierSupport = new ReferenceIdentifierSupport(Project);
				}

				Reference lookupReference = null;

				var transformerManager = Project.Engine.TransformerManager;

				// Identifiers are tried in the order ISBN, DOI, PubMed, PMC, arXiv, and each later
				// one only if all earlier lookups returned null. With both ISBN and DOI set and
				// the ISBN lookup succeeding, DOI is never queried.
				if (!string.IsNullOrEmpty((string)Isbn))
				{
					var id = new ReferenceIdentifier((string)Isbn, ReferenceIdentifierType.Isbn);
					lookupReference = await referenceIdentifierSupport.FindReferenceAsync(
						transformerManager, Project, id, cancellationToken);
				}

				if (lookupReference == null && !string.IsNullOrEmpty(Doi))
				{
					var id = new ReferenceIdentifier(Doi, ReferenceIdentifierType.Doi);
					lookupReference = await referenceIdentifierSupport.FindReferenceAsync(transformerManager, Project, id, cancellationToken);
				}

				if (lookupReference == null && !string.IsNullOrEmpty(PubMedId))
				{
					var id = new ReferenceIdentifier(PubMedId, ReferenceIdentifierType.PubMedId);
					lookupReference = await referenceIdentifierSupport.FindReferenceAsync(transformerManager, Project, id, cancellationToken);
				}

				if (lookupReference == null && !string.IsNullOrEmpty(PmcId))
				{
					var id = new ReferenceIdentifier(PmcId, ReferenceIdentifierType.PmcId);
					lookupReference = await referenceIdentifierSupport.FindReferenceAsync(transformerManager, Project, id, cancellationToken);
				}

				if (lookupReference == null && !string.IsNullOrEmpty(ArxivId))
				{
					var id = new ReferenceIdentifier(ArxivId, ReferenceIdentifierType.Arxiv);
					lookupReference = await referenceIdentifierSupport.FindReferenceAsync(transformerManager, Project, id, cancellationToken);
				}

				//Nothing found 404 ;-)
				if (lookupReference == null)
				{
					return false;
				}

				// Merges the first hit into this reference, with overrideData deciding conflicts
				// and omitData excluded.
				MergeReference(lookupReference, overrideData, omitData);

				// Updating BibTeX keys if make complete is done in the bibliography list
				if (Project != null)
				{
					// Keys are generated from this reference after the merge, and only for the
					// features enabled in settings.
					if (Project.Engine.Settings.BibTeXCitationKey.IsCitationKeyEnabled || Project.Engine.Settings.BibTeXCitationKey.IsTeXEnabled)
					{
						if (Project.Engine.Settings.BibTeXCitationKey.IsTeXEnabled)
						{
							BibTeXKey = Project.BibTeXKeyAssistant.GenerateKey(this, false);
						}
						if (Project.Engine.Settings.BibTeXCitationKey.IsCitationKeyEnabled)
						{
							CitationKey = Project.CitationKeyAssistant.GenerateKey(this);
						}
					}
				}

				// The cover is looked up only by ISBN and called without await; a null result
				// leaves the current cover unchanged.
				if (downloadCover && !string.IsNullOrEmpty((string)Isbn))
				{
					var coverLookup = new CoverLookup();
					var coverImage = coverLookup.Run(Isbn);
					if (coverImage != null)
					{
						SetCoverFromBitmap(coverImage);
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				// Any exception, including cancellation, is sent to telemetry and turns into a
				// false result; a merge already applied before the failure is not undone here.
				Telemetry.TrackException(ex);
			}
			return false;
		}

		/// <summary>
		/// Walks the ShortTitleAscending sort descriptors in order and skips any that is not a
		/// ReferencePropertyDescriptor. Descending entries negate their comparison, and the first
		/// non-zero result wins. Example: first descriptor 0, second -1 but descending, so the
		/// result is +1. If all are equal, the result is 0.
		/// </summary>
		public static int Compare(Reference x, Reference y)
		{
			var result = 0;

			foreach (var propertySortDescriptor in ReferenceComparer.ShortTitleAscending.GetSortDescriptors())
			{
				var multiplier = propertySortDescriptor.SortDirection == System.ComponentModel.ListSortDirection.Ascending ? 1 : -1;

				if (propertySortDescriptor.PropertyDescriptor is not ReferencePropertyDescriptor propertyDescriptor)
				{
					continue;
				}

				result = propertyDescriptor.Compare(x, y) * multiplier;
				if (result != 0)
				{
					break;
				}
			}
			return result;
		}

        public int CompareTo(Reference other)
        {
			// Shares the static ordering, so sorting by CompareTo and by Compare gives the same
			// result.
			return Compare(this, other);
        }

		public Reference Duplicate()
		{
			var options = new GarvetroEntityCloneOptions()
			{
				MatchById = false,
				ResolveEntityLinks = true
			};
			// The shared clone pool is reset before cloning; options clone without matching by id
			// and resolve entity links.
			ClonePool.Reset();
			var reference = this.Clone(Project, options);

			if (reference.ParentReference != null)
			{
				// A cloned parent is replaced with the original's parent object.
				reference.ParentReference = ParentReference;
			}

			// Writes go to _valueData directly, so no change notifications fire. An empty title
			// becomes just the localized Duplicate word; otherwise that word is prefixed with a
			// space.
			reference._valueData.Title = string.IsNullOrEmpty(reference._valueData.Title) ? ZenlaNia.Resources.Strings.Duplicate : $"{ZenlaNia.Resources.Strings.Duplicate} {reference._valueData.Title}";
			reference._valueData.TitleTagged = string.IsNullOrEmpty(reference._valueData.TitleTagged) ? ZenlaNia.Resources.Strings.Duplicate : $"{ZenlaNia.Resources.Strings.Duplicate} {reference._valueData.TitleTagged}";
			reference._valueData.ShortTitle = null;
			// The duplicate's short title is cleared and switched to automatic even if the source
			// was manual.
			reference.ShortTitleUpdateType = UpdateType.Automatic;
			return reference;
		}

		public void GenerateBibTeXKey(bool validateCoreFields = false)
		{
			// Throws rather than returning when the BibTeX feature is off.
			if (!Project.Engine.Settings.BibTeXCitationKey.IsTeXEnabled)
			{
				throw new InvalidOperationException("Cannot generate the BibTeX key because Project.Engine.Settings.BibTeXCitationKey.IsTeXEnabled is false");
			}

			// With validation requested and a key that cannot be generated, returns silently and
			// leaves the existing key unchanged.
			if (validateCoreFields && !Project.BibTeXKeyAssistant.CanGenerateKey(this))
			{
				return;
			}
			SetBibTeXKey(Project.BibTeXKeyAssistant.GenerateKey(this, validateCoreFields), false);
		}

		public void GenerateCitationKey(bool validateCoreFields = false)
		{
			// Same guard and validation pattern as GenerateBibTeXKey, using the citation key
			// setting and assistant.
			if (!Project.Engine.Settings.BibTeXCitationKey.IsCitationKeyEnabled)
			{
				throw new InvalidOperationException("Cannot generate the citation key because Project.Engine.Settings.BibTeXCitationKey.IsCitationKeyEnabled is false");
			}

			if (validateCoreFields && !Project.CitationKeyAssistant.CanGenerateKey(this))
			{
				return;
			}
			SetCitationKey(Project.CitationKeyAssistant.GenerateKey(this), false);
		}

		internal static string GetCharIdentifier(int index)
		{
			// Indexes 0 to 25 map to the single letters 'a' to 'z', since 97 is 'a'.
			if (index <= 25)
			{
				return ((char)(97 + index)).ToString();
			}

			// convert index to a string and add to the base character
			var first = ((char)(97 + (int)Math.Floor(Convert.ToDecimal(index) / 25))).ToString();
			var second = ((char)(97 + (index % 25))).ToString();

			return $"{first}{second}";
		}

		public override IEnumerable<EntityLink> GetEntityLinksDeep()
		{
			// Combines this entity's links with those of its locations, quotations and tasks;
			// Distinct drops links reached more than once.
			return EntityLinks
				.Concat(Locations.SelectMany(location => location.GetEntityLinksDeep()))
				.Concat(Quotations.SelectMany(quotation => quotation.GetEntityLinksDeep()))
				.Concat(Tasks.SelectMany(task => task.GetEntityLinksDeep()))
				.Distinct();
		}

		/// <summary>
		/// Maps a localized preset name back to the enum member name with case-insensitive
		/// matching. It tries the current UI culture first, then every other installed culture.
		/// Null, empty or unmatched input is returned unchanged.
		/// </summary>
		public static string GetKnownSourceOfBibliographicInformationValueFromNameLocalized(string nameLocalized)
		{
			if (string.IsNullOrEmpty(nameLocalized))
			{
				return nameLocalized;
			}

			var currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			foreach (SourceOfBibliographicInformationPreset sourceOfBibliographicInformationPreset in Enum.GetValues(
				typeof(SourceOfBibliographicInformationPreset)))
			{
				var enumName = ZenlaNia.Resources.ResourceHelper.GetEnumName(
					sourceOfBibliographicInformationPreset, currentCulture);

				if (!string.IsNullOrEmpty(enumName) && nameLocalized.Equals(enumName, StringComparison.OrdinalIgnoreCase))
				{
					return sourceOfBibliographicInformationPreset.ToString();
				}
			}

			// the SourceOfBibliographicInformationPreset could have been translated into a different culture as well
			foreach (var culture in GarvetroEngine.InstalledUICultures)
			{
				if (culture == currentCulture)
				{
					// skip because we have already checked this culture
					continue;
				}

				foreach (SourceOfBibliographicInformationPreset sourceOfBibliographicInformationPreset in Enum.GetValues(
					typeof(SourceOfBibliographicInformationPreset)))
				{
					var enumName = ZenlaNia.Resources.ResourceHelper.GetEnumName(
						sourceOfBibliographicInformationPreset, culture);

					if (!string.IsNullOrEmpty(enumName) && nameLocalized.Equals(enumName, StringComparison.OrdinalIgnoreCase))
					{
						return sourceOfBibliographicInformationPreset.ToString();
					}
				}
			}

			// name was unknown, thus it was never localized and can be returned as a "known" value
			return nameLocalized;
		}

		public static string GetNameLocalizedFromKnownSourceOfBibliographicInformationValue(
			string knownSourceOfBibliographicInformationValue)
		{
			// TryParse also accepts numeric text; the IsDefined check by name then rejects it, so
			// "3" is returned unchanged rather than translated.
			if (!Enum.TryParse(knownSourceOfBibliographicInformationValue,
											   out SourceOfBibliographicInformationPreset result))
			{
				return knownSourceOfBibliographicInformationValue;
			}

			if (!Enum.IsDefined(typeof(SourceOfBibliographicInformationPreset), knownSourceOfBibliographicInformationValue))
			{
				return knownSourceOfBibliographicInformationValue;
			}

			// Reads the enum resource keyed by the preset name; ResourceManager.GetString yields
			// null when that key is missing.
			return ZenlaNia.Resources.Enums.ResourceManager.GetString(
				$"SourceOfBibliographicInformationPreset_{result}");
		}

		public IEnumerable<Person> GetPersons()
		{
			// Concatenates the six role collections in a fixed order; Distinct keeps a person who
			// has several roles only once, at the first occurrence.
			return Authors
				.Concat(Collaborators)
				.Concat(Editors)
				.Concat(Organizations)
				.Concat(OthersInvolved)
				.Concat(Translators)
				.Distinct();
		}

		public ParentedKeyedGarvetroEntityCollection<Person, Reference> GetPersons(PersonRole personRole)
		{
			switch (personRole)
			{
				case PersonRole.Author:
					return Authors;
				case PersonRole.Collaborator:
					return Collaborators;
				case PersonRole.Editor:
					return Editors;
				case PersonRole.Organization:
					return Organizations;
				case PersonRole.OthersInvolved:
					return OthersInvolved;
				case PersonRole.Translator:
					return Translators;
				default:
					// An unhandled role is traced and yields null, so callers must handle null.
					Telemetry.TrackTrace("PersonRole not handled", details:("PersonRole", personRole));
					return null;
			}
		}


		public object GetValue(ReferencePropertyId propertyId)
		{
			return ReferencePropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);
		}

		public bool HasCoreField(ReferenceTypeCoreFieldId coreFieldId)
		{
			// Checks the core fields of this reference's current type.
			return _referenceType.CoreFields.Contains(coreFieldId);
		}

		public bool HasFormatsForProperty(ReferencePropertyDescriptor property)
		{
			// The plain and formatted ids of each property give the same answer: RTF content for
			// abstract, evaluation and table of contents, and tags for the title fields; any other
			// property gives false.
			switch (property.PropertyId)
			{
				case ReferencePropertyId.Abstract:
				case ReferencePropertyId.AbstractRtf:
					return _abstract._valueData.TextRtf.HasRtfContent();

				case ReferencePropertyId.Evaluation:
				case ReferencePropertyId.EvaluationRtf:
					return _evaluation._valueData.TextRtf.HasRtfContent();

				case ReferencePropertyId.Subtitle:
				case ReferencePropertyId.SubtitleTagged:
					return _valueData.SubtitleTagged.HasTags();

				case ReferencePropertyId.TableOfContents:
				case ReferencePropertyId.TableOfContentsRtf:
					return _tableOfContents._valueData.TextRtf.HasRtfContent();

				case ReferencePropertyId.Title:
				case ReferencePropertyId.TitleTagged:
					return _valueData.TitleTagged.HasTags();

				case ReferencePropertyId.TitleSupplement:
				case ReferencePropertyId.TitleSupplementTagged:
					return _valueData.TitleSupplementTagged.HasTags();

				default:
					return false;
			}
		}

		public bool IsValueTagged(ReferencePropertyDescriptor property)
		{
			// Only the tagged ids can return true; a plain Title id gives false even when tagged
			// text exists.
			switch (property.PropertyId)
			{
				case ReferencePropertyId.SubtitleTagged:
					return !string.IsNullOrEmpty(_valueData.SubtitleTagged);

				case ReferencePropertyId.TitleTagged:
					return !string.IsNullOrEmpty(_valueData.TitleTagged);

				case ReferencePropertyId.TitleSupplementTagged:
					return !string.IsNullOrEmpty(_valueData.TitleSupplementTagged);

				default:
					return false;
			}
		}

		public void MergeReference(Reference reference, bool overrideData, List<ReferencePropertyId> omitData)
		{
			// Converts the list to an array and forwards to the array overload; the list must not
			// be null.
			MergeReference(reference, overrideData, omitData.ToArray());
		}

		#endregion Public Methods
	}
}
