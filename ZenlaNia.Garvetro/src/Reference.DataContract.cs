using Newtonsoft.Json;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Serialization;
using ZenlaNia.Collections;
//using ZenlaNia.Logging; (nothing of it is used here)
using ZenlaNia.WordProcessing;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro
{
	public sealed partial class Reference : GarvetroEntity, IProjectEntity<Reference>, IGarvetroEntity<Reference>, IGarvetroEntity, IResortAfterItemChange<Reference>, IComparable, IComparable<Reference>, INotifyPropertyChanged<Reference>, ICategorizable, IGroupable, ITaggable, IHasPageRange, IHasLinkedResource, IDetachable, IHasLinkedResourceInternal
	{
		#region DataContract

		#region Title

		/// <summary>
		/// A datacontract property that will be serialized for desktop and cloud operations.
		/// </summary>
		[DesktopCloudDataMember(Name = nameof(Title))]
		private string DataContractTitleDesktopCloud
		{
			get
			{
				return TitleTagged;
			}
			set
			{
				// Input is cleaned before the tag check, so what counts as formatted is decided on
				// the cleaned text.
				value = ReferencePropertyDescriptor.TitleTagged.Clean(value);
				if (value.HasTags())
				{
					var settings = new TaggedTextConversionSettings
					{
						TagFontFamily = false,
						TagFontSize = false,
						UseCssStyleTags = true
					};
					// Going through a document keeps the plain title derived from the same parse
					// as the re-serialized tagged text, so the two never disagree.
					var document = value.TaggedTextToDocument();
					_valueData.Title = document.DocumentToPlainText();
					_valueData.TitleTagged = document.ToTaggedText(settings);
				}
				else
				{
					// Untagged input is stored only as plain text; an empty tagged value means "no
					// formatting", which is what the getters then return.
					_valueData.Title = value;
					_valueData.TitleTagged = string.Empty;
				}
			}
		}

		/// <summary>
		/// A datacontract property that will be serialized for breeze operations.
		/// </summary>
		[BreezeDataMember(Name = nameof(Title))]
		private string DataContractTitleBreeze
		{
			get
			{
				var titleTagged = TitleTagged;
				if (titleTagged.HasTags())
				{
					// The breeze form is re-serialized without CSS style tags, unlike the stored
					// form written by the desktop/cloud setter.
					var settings = new TaggedTextConversionSettings
					{
						TagFontFamily = false,
						TagFontSize = false,
						UseCssStyleTags = false
					};
					return titleTagged.TaggedTextToDocument().ToTaggedText(settings);
				}
				else
				{
					return titleTagged;
				}
			}
			set
			{
				// HTML is reduced to text before cleaning, so markup is not kept as formatting in
				// the plain or tagged title.
				if (value.IsHtml())
				{
					value = value.HtmlToPlainTextNUglify(true, false);
				}
				value = ReferencePropertyDescriptor.TitleTagged.Clean(value);
				bool hasTags = value.HasTags();
				string title = hasTags ? value.TaggedTextToPlainText() : value;
				// Tagged text is stored as received, not re-serialized; only the plain title is
				// derived from it.
				if (!hasTags)
				{
					value = string.Empty;
				}
				_valueData.Title = title;
				_valueData.TitleTagged = value;
			}
		}

		#endregion

		#region TitleInOtherLanguages

		/// <summary>
		/// A datacontract property that will be serialized for desktop and cloud and breeze operations.
		/// </summary>
		[GarvetroDataMember()]
		private string DataContractTitleInOtherLanguages
		{
			get => _valueData.TitleInOtherLanguages;
			set
			{
				value = ReferencePropertyDescriptor.TitleInOtherLanguages.Clean(value);
				_valueData.TitleInOtherLanguages = value;
			}
		}

		#endregion

		#region TitleSupplement

		/// <summary>
		/// A datacontract property that will be serialized for desktop and cloud and breeze operations.
		/// </summary>
		[GarvetroDataMember()]
		private string DataContractTitleSupplement
		{
			get => TitleSupplementTagged;
			set
			{
				// Same rule as the title: the tagged field holds a value only when the input
				// carries tags.
				value = ReferencePropertyDescriptor.TitleSupplementTagged.Clean(value);
				bool hasTags = value.HasTags();
				string titleSupplement = hasTags ? value.TaggedTextToPlainText() : value;
				if (!hasTags)
				{
					value = string.Empty;
				}
				_valueData.TitleSupplement = titleSupplement;
				_valueData.TitleSupplementTagged = value;
			}
		}

		/// <summary>
		/// A datacontract property that will be serialized for desktop and cloud operations.
		/// </summary>
		[DesktopCloudDataMember(Name = nameof(TitleSupplement))]
		private string DataContractTitleSupplementDesktopCloud
		{
			get
			{
				return TitleSupplementTagged;
			}
			set
			{
				// Mirrors the title setter so that the supplement's plain and tagged values stay
				// in step.
				value = ReferencePropertyDescriptor.TitleSupplementTagged.Clean(value);
				if (value.HasTags())
				{
					var settings = new TaggedTextConversionSettings
					{
						TagFontFamily = false,
						TagFontSize = false,
						UseCssStyleTags = true
					};
					var document = value.TaggedTextToDocument();
					_valueData.TitleSupplement = document.DocumentToPlainText();
					_valueData.TitleSupplementTagged = document.ToTaggedText(settings);
				}
				else
				{
					_valueData.TitleSupplement = value;
					_valueData.TitleSupplementTagged = string.Empty;
				}
			}
		}

		/// <summary>
		/// A datacontract property that will be serialized for breeze operations.
		/// </summary>
		[BreezeDataMember(Name = nameof(TitleSupplement))]
		private string DataContractTitleSupplementBreeze
		{
			get
			{
				var titleSupplementTagged = TitleSupplementTagged;
				if (titleSupplementTagged.HasTags())
				{
					var settings = new TaggedTextConversionSettings
					{
						TagFontFamily = false,
						TagFontSize = false,
						UseCssStyleTags = false
					};
					return titleSupplementTagged.TaggedTextToDocument().ToTaggedText(settings);
				}
				else
				{
					return titleSupplementTagged;
				}
			}
			set
			{
				// HTML from web clients is flattened before cleaning, as for the title.
				if (value.IsHtml())
				{
					value = value.HtmlToPlainTextNUglify(true, false);
				}
				value = ReferencePropertyDescriptor.TitleSupplementTagged.Clean(value);
				bool hasTags = value.HasTags();
				string titleSupplement = hasTags ? value.TaggedTextToPlainText() : value;
				if (!hasTags)
				{
					value = string.Empty;
				}
				_valueData.TitleSupplement = titleSupplement;
				_valueData.TitleSupplementTagged = value;
			}
		}

		#endregion

		#region Translators

		/// <summary>
		/// A datacontract property that will be serialized for all operations except breeze.
		/// </summary>
		[GarvetroDataMember(Breeze = false)]
		private IEnumerable<Person> DataContractTranslators
		{
			get
			{
				return _translators;
			}
			set
			{
				// Notifications are suspended so that loading a whole list does not raise a change
				// for every translator.
				_translators.SuspendNotification();
				_translators.InitializeBulk(value);
				_translators.ResumeNotification(false, false);
			}
		}

		/// <summary>
		/// A datacontract property that will be serialized for desktop, cloud and breeze operations.
		/// </summary>
		[DesktopCloudDataMember(Name = nameof(Translators))]
		[BreezeDataMember(Name = "TranslatorsIds")]
		private string DataContractTranslatorIds
		{
			get
			{
				return _translators.GetJoinedIds();
			}
			set
			{
				// Ids are resolved against this project's persons, so the persons must already be
				// loaded before this value is set.
				_translators.InitializeBulkFromJoinedIds(value, this.Project.Persons.FindId);
			}
		}

		#endregion

		#region TranslatedTitle

		/// <summary>
		/// A datacontract property that will be serialized for desktop and cloud and breeze operations.
		/// </summary>
		[GarvetroDataMember()]
		private string DataContractTranslatedTitle
		{
			get => _valueData.TranslatedTitle;
			set
			{
				value = ReferencePropertyDescriptor.TranslatedTitle.Clean(value);
				_valueData.TranslatedTitle = value;
			}
		}

		#endregion

		#region UniformTitle

		/// <summary>
		/// A datacontract property that will be serialized for desktop and cloud and breeze operations.
		/// </summary>
		[GarvetroDataMember()]
		private string DataContractUniformTitle
		{
			get => _valueData.UniformTitle;
			set
			{
				value = ReferencePropertyDescriptor.UniformTitle.Clean(value);
				_valueData.UniformTitle = value;
			}
		}

		#endregion

		#region Volume

		/// <summary>
		/// A datacontract property that will be serialized for desktop and cloud and breeze operations.
		/// </summary>
		[GarvetroDataMember()]
		private string DataContractVolume
		{
			get => _valueData.Volume;
			set
			{
				value = ReferencePropertyDescriptor.Volume.Clean(value);
				_valueData.Volume = value;
			}
		}

		#endregion

		#region Year

		/// <summary>
		/// A datacontract property that will be serialized for desktop and cloud and breeze operations.
		/// </summary>
		[GarvetroDataMember()]
		private string DataContractYear
		{
			get => _valueData.Year;
			set
			{
				value = ReferencePropertyDescriptor.Year.Clean(value);
				_valueData.Year = value;
			}
		}

		/// <summary>
		/// Serialized for output only; the resolved year is computed, and incoming values have no
		/// setter to receive them.
		/// </summary>
		[GarvetroDataMember()]
		private string DataContractYearResolved
		{
			get
			{
				return YearResolved;
			}
		}

		#endregion
		#endregion
		/// <summary>
		/// Matches each run of digits, for example "3" and "2" in "3rd ed., vol. 2".
		/// </summary>
		private static Regex _editionNumberRegex = new Regex(@"\d+", RegexOptions.CultureInvariant);

		/// <summary>
		/// True only when a persistence manager exists and reports the child as modified.
		/// </summary>
		private bool IsChildModified(Reference child)
		{
			PersistenceManager persistenceManager = Project.PersistenceManager;
			if (persistenceManager == null)
			{
				return false;
			}
			// A missing entity state gives null here, which the comparison below treats as not
			// modified.
			bool? isModified = persistenceManager.GetEntityState(child)?.HasFlag(Breeze.ContextProvider.EntityState.Modified);
			return isModified == true;
		}

		/// <summary>
		/// The greedy first part makes VALUE the text after the last " // ": for "A // B // C" it
		/// is "C". Input without that separator does not match.
		/// </summary>
		private static Regex _mergeReferenceRegex = new Regex(@".+\s//\s(?<VALUE>.+)");
	}
}
