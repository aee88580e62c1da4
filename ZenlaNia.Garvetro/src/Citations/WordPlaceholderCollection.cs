/*
 * Keeps the citation placeholders of one Word publication in an observable list ordered by
 * IndexForSorting, and moves them between Word field codes and objects. Load reads each field's
 * base64 JSON, relinks entries to project references, registers those references with the
 * publication and then re-sorts. Save writes dirty placeholders back as field codes in batches
 * through a Word macro, while PreprareEmit collects complete citations that Emit passes to another
 * macro. Between SuspendEvents and ResumeEvents, change notifications are queued and later
 * replayed, or collapsed into one Reset. Removals always unlink the partner placeholder and
 * dispose the removed item, even while events are suspended.
 */
namespace ZenlaNia.Garvetro.Citations
{
	#region Using

	#region Systen

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Text;
	using System.Text.RegularExpressions;

	#endregion Systen

	#region Newtonsoft

	using Newtonsoft.Json;
	using Newtonsoft.Json.Serialization;

	#endregion

	#region ZenlaNia

	using ZenlaNia.Garvetro.Shared;
	using ZenlaNia.Garvetro.WordAddIn.Interop;

	#endregion

	#region Garvetro

	using ZenlaNia.ApplicationInsights;
	using ZenlaNia.Helpers;
	using ZenlaNia.Garvetro.Serialization;
	using Environment = ZenlaNia.Environment;

	#endregion Garvetro

	#endregion Using

	/// <summary>
	/// Observable list of the placeholders of one publication, kept ordered by IndexForSorting on
	/// insert and by RefreshSorting after bulk loads.
	/// </summary>
	public class WordPlaceholderCollection : ObservableCollection<WordPlaceholder>
	{
		#region Fields

		/// <summary>
		/// Holds notifications raised while events are suspended; OnCollectionChanged stops queuing
		/// once it holds more than ten, so it never holds more than eleven.
		/// </summary>
		private readonly Queue<NotifyCollectionChangedEventArgs> _notificationQueue = new Queue<NotifyCollectionChangedEventArgs>();

		#endregion Fields

		#region Constructors

		/// <summary>
		/// The publication given here is the one Add(WordPlaceholder) compares against, so
		/// placeholders from another publication are rejected.
		/// </summary>
		public WordPlaceholderCollection(WordPublication publication)
		{
			Publication = publication;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// While true, OnCollectionChanged queues notifications instead of raising them; only
		/// SuspendEvents and ResumeEvents change it.
		/// </summary>
		private bool EventsSuspended { get; set; }
		public WordPublication Publication { get; private set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Inserts at the sorted position rather than at the end, so the list stays ordered by
		/// IndexForSorting without a full re-sort.
		/// </summary>
		public void Add(WordPlaceholder placeholder)
		{
			if (placeholder == null) throw new ArgumentNullException("item");
			if (placeholder.WordPublication != Publication) throw new ArgumentException("This entry belongs to a different publication. You cannot insert it into this collection.");
			// Contains uses the element's equality, so re-adding the same instance fails here
			// before any index is computed.
			if (Contains(placeholder)) throw new ArgumentException("Cannot insert the same entry twice.");

			// FindInsertIndex returns a value from 0 to Count, so Insert places the item and
			// raises one Add notification.
			var index = FindInsertIndex(placeholder);
			if (index < 0)
				base.Add(placeholder);
			else
				Insert(index, placeholder);
		}

		/// <summary>
		/// Creates a new placeholder field at the range, tags it with a fresh GUID-based tag, links
		/// it to an optional partner placeholder and copies the parameters onto its entries, then
		/// adds it in sorted position. Returns null when the field could not be created and the
		/// bridge reported no exception.
		/// </summary>
		public WordPlaceholder Add(global::Microsoft.Office.Interop.Word.Range range, List<Reference> references, PlaceholderParameters placeholderParameters,string associateWithPlaceholderTag)
		{
			var field = DocumentUtility.AddGarvetroPlaceholderField(Publication.Document,
																									 range,
													"ADDIN GARVETRO.PLACEHOLDER ");
			// A null field together with a bridge exception means the macro failed, so the failure
			// is rethrown; a null field without an exception returns null below.
			if (field == null && global::ZenlaNia.Garvetro.WordAddIn.Interop.VBABridge.LastException != null)
				throw new global::System.Exception(global::ZenlaNia.Garvetro.WordAddIn.Interop.VBABridge.LastException.ToString());

			if (field == null)
				return null;
			
			var uId = Guid.NewGuid();
			// The story type is filled from the target range only when the field did not report
			// one.
			if (field.StoryType == default(global::Microsoft.Office.Interop.Word.WdStoryType))
				field.StoryType = range.StoryType;
			
			var tag = "GarvetroPlaceholder#" + uId.ToString();
			if (field.Result == null) throw new global::System.NullReferenceException("Field.Result is null");
			if (field.Result.ParentContentControl == null) throw new global::System.NullReferenceException("Field.Result.ParentContentControl is null");
			field.Result.Text = " "; 
			// The same tag is written to the content control and the field, so either one can be
			// matched back to this placeholder.
			field.Result.ParentContentControl.Tag = tag;
			field.Tag = tag;
			var placeholder = new WordPlaceholder(Publication, field);
			// Association is two-way: the new placeholder points to the partner's tag, and any
			// existing partner found by that tag is pointed back at the new tag.
			if (!string.IsNullOrEmpty(associateWithPlaceholderTag))
			{
				placeholder.AssociateWithPlaceholderTag = associateWithPlaceholderTag;
				var findTag = FindTag(associateWithPlaceholderTag);
				if (findTag != null)
				{
					findTag.AssociateWithPlaceholderTag = placeholder.Tag;
				}
			}
			placeholder.AssociateWithPlaceholderTag = associateWithPlaceholderTag;

			if (references != null)
				placeholder.Entries.AddRange(references, null, true);
			if (placeholderParameters != null)
			{
				// An empty prefix or suffix means the standard one is used; for example, Prefix
				// "see" with an empty Suffix gives UseStandardPrefix false and UseStandardSuffix
				// true.
				placeholderParameters.UseStandardSuffix = string.IsNullOrEmpty(placeholderParameters.Suffix);
				placeholderParameters.UseStandardPrefix = string.IsNullOrEmpty(placeholderParameters.Prefix);
				var x = 0;
				foreach (var entry in placeholder.Entries)
				{
					entry.BibOnly = placeholderParameters.BibOnly;
					entry.NoBib = placeholderParameters.NoBib;
					entry.NoPar = placeholderParameters.NoPar;
					entry.PageRange = placeholderParameters.PageRange;
					entry.Option1 = placeholderParameters.Option1;
					entry.Option2 = placeholderParameters.Option2;
					entry.Option3 = placeholderParameters.Option3;
					// The custom prefix goes only on the first entry and the custom suffix only on
					// the last, so with three references entry 0 gets the prefix and entry 2 gets
					// the suffix.
					if (x == 0)
					{
						entry.Prefix = placeholderParameters.Prefix;
						entry.UseStandardPrefix = placeholderParameters.UseStandardPrefix;
					}
					else
					{
						entry.UseStandardPrefix = true;
					}
					entry.PageRange = placeholderParameters.PageRange;
					entry.PersonOnly = placeholderParameters.PersonOnly;
					entry.RuleSetOverride = placeholderParameters.RuleSetOverride;
					if (x == references.Count - 1)
					{
						entry.Suffix = placeholderParameters.Suffix;
						entry.UseStandardSuffix = placeholderParameters.UseStandardSuffix;
					}
					else
					{
						entry.UseStandardSuffix = true;
					}
					// If either the prefix or the suffix is custom, every entry turns off both
					// standard flags; in the "see" example all three entries end with both flags
					// false.
					if (!placeholderParameters.UseStandardPrefix || !placeholderParameters.UseStandardSuffix)
					{
						entry.UseStandardSuffix = false;
						entry.UseStandardPrefix = false;
					}

					entry.QuotationType = placeholderParameters.QuotationType;
					entry.YearOnly = placeholderParameters.YearOnly;
					x++;
					placeholder.ValidatePlaceholderParamters(entry);
				}
				
			}

			// The placeholder is marked dirty so that the next Save writes its field code.
			placeholder.IsDirty = true;
			Add(placeholder);
			return placeholder;
		}

		/// <summary>
		/// Sends the prepared citations to the RebuildPlaceholders macro in one call; an empty list
		/// makes no macro call.
		/// </summary>
		internal void Emit(List<WordPlaceholderCitation> list)
		{
			if (list.Count == 0)
				return;
			var result = DocumentUtility.RunMacro<bool>(Publication.Document, WordMacro.RebuildPlaceholders, (object)list.ToArray());
			// A false result counts as a failure only when the bridge also recorded an exception;
			// otherwise it is ignored.
			if (!result && global::ZenlaNia.Garvetro.WordAddIn.Interop.VBABridge.LastException != null)
				throw new global::System.Exception(global::ZenlaNia.Garvetro.WordAddIn.Interop.VBABridge.LastException.ToString());
		}

		/// <summary>
		/// Returns the first placeholder whose tag is an exact ordinal match, or null when none
		/// matches.
		/// </summary>
		public WordPlaceholder FindTag(string tag)
		{
			return this.FirstOrDefault(item => item.Tag == tag);
		}

		/// <summary>
		/// Linear scan for the first item whose IndexForSorting is at least the new value, so a new
		/// item goes before equal ones; with values 3, 5, 9 and a new 5 the result is 1. Returns
		/// Count when every item is smaller.
		/// </summary>
		private int FindInsertIndex(WordPlaceholder placeholder)
		{
			var id = placeholder.IndexForSorting;

			for (int i = 0; i < Count; i++)
			{
				if (this[i].IndexForSorting >= id)
					return i;
			}

			return Count;
		}

		/// <summary>
		/// Searches placeholders in list order and their entries in order, returning the first
		/// entry with the reference id, or null.
		/// </summary>
		public PlaceholderEntry GetFirstPlaceholderEntryByReferenceId(Guid referenceId)
		{
			return this.SelectMany(placeholder => placeholder.Entries, (placeholder, entry) => new {placeholder, entry}).Where(a => a.entry.ReferenceId == referenceId).Select(a => a.entry).FirstOrDefault();
		}

		/// <summary>
		/// Returns the owning placeholder through the first matching entry's back-reference, or
		/// null when no entry matches.
		/// </summary>
		public WordPlaceholder GetPlaceholderFromKnowledgeItemId(Guid id)
		{
			var entry = this.SelectMany(i => i.Entries).FirstOrDefault(i => i.AssociateWithKnowledgeItemId == id);
			if (entry != null)
				return entry.WordPlaceholder;
			return null;
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// Removal cleanup runs before the suspension check, so partner links are cleared and
			// placeholders disposed even while notifications are only queued.
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				foreach (WordPlaceholder placeholder in e.OldItems)
				{
					if (!string.IsNullOrEmpty(placeholder.AssociateWithPlaceholderTag))
					{
						var findTag = FindTag(placeholder.AssociateWithPlaceholderTag);
						if (findTag != null)
							findTag.AssociateWithPlaceholderTag = null;
					}
					placeholder.Dispose();
				}
			}
			if (EventsSuspended)
			{
				// After more than ten queued notifications, later ones are dropped, and
				// ResumeEvents then raises a single Reset instead of replaying them.
				if (_notificationQueue.Count > 10)
					return;

				_notificationQueue.Enqueue(e);
				return;
			}

			base.OnCollectionChanged(e);
		}

		internal IEnumerable<WordPlaceholder> Load(WordFieldCollection list)
		{
			return Load(list.InnerList);
		}

		/// <summary>
		/// Builds placeholders from the fields in the order given and returns only the ones created
		/// by this call, although the reference pass below runs over the whole collection.
		/// </summary>
		internal IEnumerable<WordPlaceholder> Load(IEnumerable<WordField> fields)
		{
			var list = new List<WordPlaceholder>();
			
			var tagsLoaded = new HashSet<string>();

			ClonePool.Reset();
			foreach (var field in fields)
			{
				// Fields without a code are skipped entirely and get no placeholder.
				if (string.IsNullOrEmpty(field.Code))
				{
					Telemetry.TrackTrace("FieldCode is null: " + field.Tag);
					continue;
				}
				string source = null;

				try
				{
					// The stored code has the form "ADDIN GarvetroPlaceholder{<base64 JSON>}",
					// matching what Save writes; a field without that shape yields an empty source
					// and is loaded as an empty placeholder rather than dropped.
					source = Regex.Match(field.Code, @"ADDIN GarvetroPlaceholder\{(?<JSON>.+?)\}").Groups["JSON"].Value.DecodeFrom64();
				}
				catch (Exception ex)
				{
					Telemetry.TrackException(ex);
				}
					
				// The field code does not contain any parseable json formatted string?
				if (string.IsNullOrEmpty(source))
				{
					// A field whose code yields no JSON still gets an empty placeholder bound to
					// it, so the field stays tracked.
					var placeholder = new WordPlaceholder(Publication, field);
					Insert(Count, placeholder);
					list.Add(placeholder);
					Telemetry.TrackTrace("FieldCode-Match is empty: " + field.Tag);
					continue;
				}
				
				try
				{
					var settings = new JsonSerializerSettings
					{
						Error = WordPlaceholderContractExceptionHandler.Validate
					};
					// RetainOriginalId keeps the stored ids, so the entries' ReferenceId values
					// stay comparable with the project references.
					var placeholder = (WordPlaceholder)GarvetroJsonConvert.DeserializeObject<WordPlaceholder>(source, settings, GarvetroEntityCloneOption.RetainOriginalId, GarvetroSerializationContextType.WordAddIn);

					//To avoid the warnings in the error event handler
					foreach (var entry in placeholder.Entries)
					{
						entry.WordPlaceholder = placeholder;

						// Reference lookup goes by the entry's id or static id first, then by each
						// static id of the serialized reference, stopping at the first hit.
						var reference = Publication.LookupProject.References.FindIdOrStaticId(entry.ReferenceId);
						if (reference == null && entry.Reference != null)
						{
							foreach (var id in entry.Reference.StaticIds)
							{
								reference = Publication.LookupProject.References.FindIdOrStaticId(id);
								if (reference != null)
									break;
							}
						}

						if (reference != null)
						{
							entry.Reference = reference;
						}
						else if (entry.Reference != null)
						{
							// The serialized copy is attached to the project and initialised, then
							// matched by PubMedId, then DOI plus Title, then ISBN plus Title; each
							// later key is tried only when the earlier one found nothing. If all
							// fail, the entry keeps the serialized copy.
							entry.Reference.SetProject(Publication.Project);
							entry.Reference.BeginInitialize();
							entry.Reference.EndInitialize();

							var serializedReference = entry.Reference;
							IEnumerable<Reference> matchingReferences = null;

							if (!string.IsNullOrEmpty(serializedReference.PubMedId))
								matchingReferences = Publication.LookupProject.References.Where(r1 => r1.PubMedId == serializedReference.PubMedId);

							if (matchingReferences == null || !matchingReferences.Any())
							{
								if(!string.IsNullOrEmpty(serializedReference.Doi))
									matchingReferences = Publication.LookupProject.References.Where(r1 => r1.Doi == serializedReference.Doi && r1.Title == serializedReference.Title);
							}

							if (matchingReferences == null || !matchingReferences.Any())
							{
								if (!string.IsNullOrEmpty(serializedReference.Isbn))
									matchingReferences = Publication.LookupProject.References.Where(r1 => r1.Isbn == serializedReference.Isbn && r1.Title == serializedReference.Title);
							}

							if (matchingReferences != null && matchingReferences.Any())
							{
								entry.Reference = matchingReferences.First();
							}
						}
						else
						{
							// With no project match and no serialized data, the entry is flagged
							// as having a temporary reference.
							entry.HasTemporaryReference = true;
						}
					}

					placeholder.WordPublication = Publication;
					placeholder.WordField = field;
					// When two fields carry the same tag, the later one gets a new tag so that
					// tags stay unique within the collection.
					if (tagsLoaded.Contains(field.Tag))
					{
						placeholder.SetNewTag();
					}
					else
					{
						placeholder.Tag = field.Tag;
					}
					tagsLoaded.Add(placeholder.Tag);
					// Items are appended here and put in order once by RefreshSorting at the end
					// of the load.
					Insert(Count, placeholder);
					list.Add(placeholder);
				}

				catch (Exception ex)
				{
					// A deserialization failure leaves an empty placeholder bound to the field
					// instead of dropping it.
					var placeholder = new WordPlaceholder(Publication, field);
					Insert(Count, placeholder);
					list.Add(placeholder);
					Telemetry.TrackException(ex);
				}
			}

			// Collects one reference per distinct id across all entries; entries with a null
			// Reference contribute nothing.
			var references = new List<Reference>();
			// This query is lazy, so both loops below enumerate the current entries of every
			// placeholder in the collection.
			var entries = this.SelectMany(placeholder => placeholder.Entries, (placeholder, entry) => entry);
			foreach (var wordPlaceholderEntry in entries)
			{
				if (!references.Any(item => item.Id == wordPlaceholderEntry.ReferenceId))
				{
					if (wordPlaceholderEntry.Reference != null)
						references.Add(wordPlaceholderEntry.Reference);
				}
			}

			// Each entry is then rebound to the reference of the same id in the returned
			// collection and marked clean, so a load by itself leaves nothing to save.
			var loadedReferences = Publication.AddReferences(references);
			
			foreach (var wordPlaceholderEntry in entries)
			{
				wordPlaceholderEntry.Reference = loadedReferences.FindId(wordPlaceholderEntry.ReferenceId);
				wordPlaceholderEntry.IsDirty = false;
			}

			RefreshSorting();
			return list;
		}

		/// <summary>
		/// Serializes the chosen placeholders, or all of them when placeholders is null, and keeps
		/// only those reporting a complete result; iterating over a snapshot lets PrepareEmit
		/// change the collection safely.
		/// </summary>
		internal List<WordPlaceholderCitation> PreprareEmit(bool clearCachedTextUnits, IEnumerable<WordPlaceholder> placeholders)
		{
			var document = Publication.Document;
			var list = new List<WordPlaceholderCitation>();

			foreach (var placeholder in this.ToList())
			{
				if (placeholders == null || placeholders.Contains(placeholder))
				{
					// Clearing FormattedText drops each placeholder's cached text before it is
					// serialized.
					if (clearCachedTextUnits)
						placeholder.FormattedText = null;
					
					var serialized = placeholder.PrepareEmit(out var isComplete);
					if (isComplete == true)
						list.Add(serialized);
				}
			}

			return list;
		}

		/// <summary>
		/// Unsuspends this collection and then each placeholder; with raisePendingEvents false the
		/// queued notifications are discarded.
		/// </summary>
		public void ResumeEvents(bool raisePendingEvents = true)
		{
			EventsSuspended = false;

			if (raisePendingEvents == false)
			{
				_notificationQueue.Clear();
			}
			else if (_notificationQueue.Count > 10)
			{
				_notificationQueue.Clear();
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
			else
			{
				while (_notificationQueue.Count > 0)
					OnCollectionChanged(_notificationQueue.Dequeue());
			}

			foreach (var placeholder in this)
			{
				if (placeholder == null)
					throw new NullReferenceException("Placeholder in " + nameof(WordPlaceholderCollection) + " must not be NULL");
				placeholder.ResumeEvents(raisePendingEvents);
			}

			_notificationQueue.Clear();
		}

		/// <summary>
		/// Serializes dirty placeholders without reference data and with new ids into a bracketed
		/// text list; placeholders with missing entries or any unresolved reference are left out.
		/// </summary>
		public string SaveAsJson()
		{
			var settings = new JsonSerializerSettings();
			GarvetroJsonConfig.Configure(settings, GarvetroSerializationContextType.WordAddIn, StreamingContextStates.All, GarvetroEntityCloneOption.CreateNewId);

			var resolver = new WordPlaceholderContractResolver();

			settings.ContractResolver = resolver;
			resolver.IncludeReferenceData = false;



			var result = new StringBuilder("[");
			foreach (var placeholder in this.Where(i => i.IsDirty).ToList())
			{
				if (placeholder.Entries == null)
					continue;
				if (placeholder.Entries.Any(r => r.Reference == null))
					continue;
				// The version string is stamped on each placeholder just before serialization, so
				// it is included in the output.
				placeholder.WAIVersion = Environment.InformationalVersion.ToString(4);
				var json = JsonConvert.SerializeObject(placeholder, settings);
				result.AppendLine(json);
				result.Append(",");
			}
			result.Append("]");
			return result.ToString();
		}

		/// <summary>
		/// Writes each dirty placeholder's JSON as base64 into its field code, in the same format
		/// that Load parses. Only codes that changed, or all when ignoreDirtyState is set, are
		/// written; an unchanged dirty placeholder keeps IsDirty true.
		/// </summary>
		public void Save(bool ignoreDirtyState = false)
		{
			// Reference data is included unless the document carries an IncludeReferenceData
			// property set to false.
			var includeReferenceData = true;
			if (DocumentUtility.HasDocumentPropery(Publication.Document, DocumentPropertyType.IncludeReferenceData))
				includeReferenceData = DocumentUtility.GetDocumentProperty<bool>(Publication.Document, DocumentPropertyType.IncludeReferenceData);

			var settings = new JsonSerializerSettings();
			GarvetroJsonConfig.Configure(settings, GarvetroSerializationContextType.WordAddIn, StreamingContextStates.All, GarvetroEntityCloneOption.CreateNewId);

			var resolver = new WordPlaceholderContractResolver();
			settings.ContractResolver = resolver;

			settings.Error = WordPlaceholderContractExceptionHandler.Validate;


			List<WordField> fieldsChanged = new List<WordField>();
			List<string> codesChanged = new List<string>();


			foreach (var placeholder in this.Where(i => i.IsDirty).ToList())
			{
				if (placeholder.Entries == null)
					continue;
				if (placeholder.Entries.Any(r => r.Reference == null))
					continue;
				// Placeholders with no entries, null entries, or any entry without a reference are
				// not written.
				if (!placeholder.Entries.Any())
					continue;
				resolver.IncludeReferenceData = includeReferenceData;
				var code = placeholder.WordField.Code;
				placeholder.WAIVersion = Environment.InformationalVersion.ToString(4);
				var json = JsonConvert.SerializeObject(placeholder, settings);
				if (string.IsNullOrEmpty(json))
					throw new Exception("JsonConvert.SerializeObject failed");
				var length = json.Length;
				var formattedCode = "ADDIN GarvetroPlaceholder{" + json.EncodeToBase64() + "}";
				if ((formattedCode != code) || ignoreDirtyState)
				{
					placeholder.IsDirty = false;
					fieldsChanged.Add(placeholder.WordField);
					codesChanged.Add(formattedCode);
				}
				// Pending updates are flushed once more than 1000 are queued, i.e. at 1001;
				// SaveFields empties both lists, so batching continues from zero.
				if (fieldsChanged.Count > 1000)
				{
					SaveFields(fieldsChanged, codesChanged);
				}
			}
			SaveFields(fieldsChanged, codesChanged);

		}

		/// <summary>
		/// fields and codes are parallel lists matched by index; after the macro succeeds, each
		/// WordField.Code is updated so the next Save compares against the written code.
		/// </summary>
		private void SaveFields(List<WordField> fields, List<string> codes)
		{
			if (!fields.Any())
				return;
			var result = DocumentUtility.RunMacro<bool>(Publication.Document, WordMacro.UpdateFieldCode, fields.ToArray(),codes.ToArray());
			if (!result)
				throw new Exception(global::ZenlaNia.Garvetro.WordAddIn.Interop.VBABridge.LastException.ToString());
			for (int i = 0; i < fields.Count(); i++)
			{
				fields[i].Code = codes[i];
			}
			fields.Clear();
			codes.Clear();
		}

		/// <summary>
		/// Suspends this collection and every placeholder it holds at the time of the call.
		/// </summary>
		public void SuspendEvents()
		{
			EventsSuspended = true;

			foreach (var placeholder in this)
			{
				placeholder.SuspendEvents();
			}
		}

		/// <summary>
		/// Replaces a multi-entry placeholder with one new placeholder per entry at the same
		/// position, in entry order and separated by single spaces. Returns null for a null or
		/// single-entry placeholder.
		/// </summary>
		public List<WordPlaceholder> SplitWordPlaceholder(WordPlaceholder placeholder)
		{
			var list = new List<WordPlaceholder>();
			if (placeholder == null)
				return null;

			if (placeholder.Entries.Count == 1)
				return null;

			var field = placeholder.WordField;



			// Passing false removes the content control but keeps its contents in the document.
			field.Result.ParentContentControl.Delete(false);
			// The insertion point is one character before the field's code start, which keeps it
			// outside the field that is deleted below.
			object loc = field.Field.Code.Start - 1;


			global::Microsoft.Office.Interop.Word.Range range;
			if (field.Result.StoryType == global::Microsoft.Office.Interop.Word.WdStoryType.wdFootnotesStory)
			{
				// In a footnote the range comes from the first footnote of the field result,
				// collapsed to the result start, because a main-document position cannot address
				// footnote text.
				range = field.Result.Footnotes[1].Range;
				range.SetRange(field.Result.Start, field.Result.Start);
			}
			else
				range = Publication.Document.Range(ref loc, ref loc);

			field.Field.Delete();

			// Removing the placeholder goes through OnCollectionChanged, which unlinks its partner
			// and disposes it.
			Remove(placeholder);

			WordPlaceholder newPlaceholder = null;
			for (var i = 0; i < placeholder.Entries.Count; i++)
			{
				var entry = placeholder.Entries[i];

				// Each new placeholder carries one reference and that entry's own parameters, with
				// no partner association.
				newPlaceholder = Add(range, new List<Reference>() { entry.Reference }, entry.GetPlaceholderParameters(), null);
				list.Add(newPlaceholder);
				// The next insertion point is placed just past the new content control; a space is
				// added after every placeholder but the last, so three entries give three
				// placeholders with two separating spaces.
				range = newPlaceholder.WordField.Result.ParentContentControl.Range;
				range.Collapse(global::Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseEnd);
				range.SetRange(range.End + 1, range.End + 1);
				if(i < placeholder.Entries.Count - 1 )
				 	range.InsertAfter(" ");
				range.Collapse(global::Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseEnd);

			}

			return list;
		}

		/// <summary>
		/// Calls SetLock on every placeholder in the collection.
		/// </summary>
		internal void ResetLocks()
		{
			foreach (WordPlaceholder placeholder in this)
			{
				placeholder.SetLock();
			}
		}

		/// <summary>
		/// Sorts a copy by IndexForSorting and then moves items into place, so observers get Move
		/// notifications instead of a Reset; for values 5, 2, 9 the item with 2 moves from index 1
		/// to 0 and the others stay. List.Sort is not stable, so the order of equal keys is not
		/// fixed.
		/// </summary>
		internal void RefreshSorting()
		{
			var clone = new List<WordPlaceholder>(this);

			clone.Sort((a, b) => a.IndexForSorting.CompareTo(b.IndexForSorting));

			for (int i = 0; i < clone.Count; i++)
			{
				var index = IndexOf(clone[i]);

				if (index != i)
					Move(index, i);
			}
		}
		#endregion Methods
	}
}
