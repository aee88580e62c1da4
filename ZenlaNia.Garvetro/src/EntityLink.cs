/*
 * Represents a link between two entities of one project: a source and a target end, page strings
 * for each end, an indication, notes and a relation type. The plain values live in an
 * EntityLinkData object, and the ends live in _source and _target. Each setter cleans its value,
 * skips it if nothing changed, records the change and raises PropertyChanged. Changing an end also
 * updates the project's EntityLinks collection and subscribes the link to that end's
 * PropertyChanged, so the end's own changes are passed on as Source or Target changes.
 * Deserialized or multi-user data can carry the ends only as a type name and an id; EndInitialize
 * and FindEntity turn these back into entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// A link counts as detached (IDetachable) when either end is missing or reports itself
	/// detached.
	/// </summary>
	[DataContract]
	public sealed class EntityLink : GarvetroEntity, IProjectEntity<EntityLink>, IResortAfterItemChange<EntityLink>, IDetachable
	{
		/// <summary>
		/// These are known Indication values; the Indication setter only cleans its value and does
		/// not limit it to these constants.
		/// </summary>
		public const string CommentOnQuotationIndication = "CommentOnQuotation";

		public const string PdfAbstractIndication = "PdfAbstract";

		public const string PdfKnowledgeItemIndication = "PdfKnowledgeItem";

		public const string PdfTableOfContentsIndication = "PdfTableOfContents";

		public const string PdfTaskItemIndication = "PdfTaskItem";
		public const string SourceAnnotLinkIndication = "SourceAnnotLink";
		public const string ReferenceLinkIndication = "ReferenceLink";

		/// <summary>
		/// Every constructor creates or clones this with the link as owner.
		/// ReplaceContentByEditItem replaces it as a whole.
		/// </summary>
		internal EntityLinkData _valueData;
		/// <summary>
		/// Either end may be null. While an end is set and observed, the link is subscribed to that
		/// end's PropertyChanged.
		/// </summary>
		internal IGarvetroEntity _source;
		internal IGarvetroEntity _target;

		[field: NonSerialized] public event PropertyChangedEventHandler<EntityLink> PropertyChanged;

		/// <summary>
		/// Tracking (modification info and change tracking) runs even while notifications are
		/// suspended; suspension only skips raising events. Changes passed on from an end use track
		/// false, so editing a linked entity does not mark the link as modified.
		/// </summary>
		void OnPropertyChanged(PropertyChangedEventArgs<EntityLink> e, bool track)
		{
			if (track)
			{
				UpdateModificationInfo(true);
				TrackModification(e);
			}

			if (IsPropertyChangeNotificationSuspended)
				return;

			// Both the typed event and the untyped IGarvetroEntity event are raised, each through
			// Environment.SendEvent.
			if (PropertyChanged != null)
				Environment.SendEvent(delegate(object d) { PropertyChanged(this, e); });

			if (_iGarvetroEntityPropertyChangedEvent != null)
				Environment.SendEvent(delegate(object d) { _iGarvetroEntityPropertyChangedEvent(this, e); });
		}

		/// <summary>
		/// Setters use this overload: no triggers, always tracked.
		/// </summary>
		void OnPropertyChanged(EntityLinkPropertyDescriptor property, object oldValue)
		{
			OnPropertyChanged(property, oldValue, null, null, true);
		}

		/// <summary>
		/// Wraps the descriptor, old value and any triggering collection or property change into
		/// one event args object, so listeners can see which change of an end caused a Source or
		/// Target change.
		/// </summary>
		void OnPropertyChanged(EntityLinkPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger, IPropertyChangedEventArgs propertyChangedTrigger, bool track)
		{
			OnPropertyChanged(new PropertyChangedEventArgs<EntityLink>(property, oldValue, collectionChangedTrigger, propertyChangedTrigger), track);
		}

		public EntityLink(Project project) : base(project)
		{
			_valueData = new EntityLinkData(this);
		}

		/// <summary>
		/// createNewId is passed to the base; the JSON constructor below passes false, so a
		/// deserialized link keeps its id.
		/// </summary>
		internal EntityLink(Project project, Guid id, bool createNewId) : base(project, id, createNewId)
		{
			_valueData = new EntityLinkData(this);
		}

		[Newtonsoft.Json.JsonConstructor]
		internal EntityLink(Project project, Guid id) : this(project, id, false)
		{
		}

		/// <summary>
		/// Clones the value data and both ends through ClonePool into the given project. Creation
		/// and modification info is copied unless a new id is created and that info is to be
		/// updated.
		/// </summary>
		internal EntityLink(Project project, EntityLink template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
		{
			_valueData = template._valueData.Clone(this);
			_source = template.Source == null ? null : (IGarvetroEntity)ClonePool.Instance.Clone((GarvetroEntity)template.Source, project, options, false);
			_target = template.Target == null ? null : (IGarvetroEntity)ClonePool.Instance.Clone((GarvetroEntity)template.Target, project, options, false);

			// If neither end could be cloned but the template still has unresolved ids for both
			// ends, the ends are looked up by id in the target project. Empty or missing ids skip
			// this lookup.
			if ((_source == null) && (_target == null) && template._dataContractSourceId.HasValue && template._dataContractSourceId != Guid.Empty && template._dataContractTargetId.HasValue && template._dataContractTargetId != Guid.Empty)
			{
				_source = Project.FindId(template._dataContractSourceId.Value);
				_target = Project.FindId(template._dataContractTargetId.Value);
			}

			if (!options.CreateNewId || !options.UpdateCreationAndModificationInfo)
				CloneCreationAndModificationInfo(template);

			// EndInitialize resolves any end still pending by type name and starts observing both
			// ends.
			EndInitialize();
		}

		/// <summary>
		/// Resolves an end only if it is still null and both its pending id and its type name are
		/// set. On success, it clears the pending data and registers the end with the project's
		/// link collection. If the lookup returns null, the pending data stays, so a later call can
		/// retry. An unknown type name makes FindEntity throw.
		/// </summary>
		internal void EndInitialize()
		{
			if ((_source == null) && _dataContractSourceId.HasValue && !string.IsNullOrEmpty(_dataContractSourceTypeName))
			{
				_source = FindEntity(Project, _dataContractSourceTypeName, _dataContractSourceId.Value);

				if (_source != null)
				{
					_dataContractSourceId = null;
					_dataContractSourceTypeName = null;

					Project.EntityLinks.ChangeSource(_source, this);
				}
			}

			if ((_target == null) && _dataContractTargetId.HasValue && !string.IsNullOrEmpty(_dataContractTargetTypeName))
			{
				_target = FindEntity(Project, _dataContractTargetTypeName, _dataContractTargetId.Value);

				if (_target != null)
				{
					_dataContractTargetId = null;
					_dataContractTargetTypeName = null;

					Project.EntityLinks.ChangeTarget(_target, this);
				}
			}

			// The _observingSource and _observingTarget flags make repeated calls harmless: a
			// second EndInitialize does not subscribe twice.
			if (_source != null)
				ObserveSource(true);

			if (_target != null)
				ObserveTarget(true);
		}

		public IGarvetroEntity Source
		{
			get { return _source; }
			set
			{
				if (ReferenceEquals(value, _source))
					return;

				if (value is EntityLink)
					throw new ArgumentException("Linking EntityLinks is not allowed.");

				// The collection is told about the new end first, while _source still holds the
				// old one, and before the bound-and-project check below.
				ChangeSource(value);

				var oldValue = _source;

				// The link unsubscribes before clearing the field, because ObserveSource works on
				// whatever _source holds.
				if (value == null)
				{
					ObserveSource(false);
					_source = null;
				}
				else
				{
					if (!value.IsBound || !ReferenceEquals(value.Project, Project))
						throw new ArgumentException("Value must be a bound entity in the same project as this EntityLink.");

					// The link stops observing the old end before replacing it; otherwise its
					// handler would stay attached to the old entity.
					if (_source != null)
						ObserveSource(false);

					_source = value;
					ObserveSource(true);
				}

				OnPropertyChanged(EntityLinkPropertyDescriptor.Source, oldValue);
			}
		}

		/// <summary>The linking end (<see cref="Source"/>), as the link lists name it.</summary>
		public IGarvetroEntity ActiveEntity => Source;

		/// <summary>The pages of the linking end (<see cref="SourceData"/>; stored as ActiveEntityPages).</summary>
		public string ActiveEntityPages => SourceData;

		/// <summary>The linked end (<see cref="Target"/>), as the link lists name it.</summary>
		public IGarvetroEntity PassiveEntity => Target;

		/// <summary>The pages of the linked end (<see cref="TargetData"/>; stored as PassiveEntityPages).</summary>
		public string PassiveEntityPages => TargetData;

		/// <summary>
		/// The value is cleaned by the descriptor before the ordinal comparison, so an input that
		/// differs only in what Clean removes raises no change. A change of letter case does raise
		/// one.
		/// </summary>
		public string SourceData
		{
			get { return _valueData.SourceData; }
			set
			{
				value = EntityLinkPropertyDescriptor.SourceData.Clean(value);

				if (value.Equals(_valueData.SourceData, StringComparison.Ordinal))
					return;

				var oldValue = _valueData.SourceData;
				_valueData.SourceData = value;

				OnPropertyChanged(EntityLinkPropertyDescriptor.SourceData, oldValue);
			}
		}

		/// <summary>
		/// For example, a source "A" and a target "B" give "A – B". A link with only a target gives
		/// "B", and a link with no ends gives an empty string.
		/// </summary>
		public override string FullName
		{
			get
			{
				if (_source == null)
				{
					if (_target == null)
						return string.Empty;

					return _target.ToString();
				}

				if (_target == null)
					return _source.ToString();

				return _source + " – " + _target;
			}
		}

		/// <summary>
		/// A link is bound only while the project's EntityLinks collection contains it; a newly
		/// constructed link is unbound until it is added.
		/// </summary>
		public override bool IsBound
		{
			get { return Project.EntityLinks.Contains(this); }
		}

		/// <summary>
		/// Follows the same clean, compare, store and notify pattern as SourceData.
		/// </summary>
		public string Indication
		{
			get { return _valueData.Indication; }
			set
			{
				value = EntityLinkPropertyDescriptor.Indication.Clean(value);

				if (value.Equals(_valueData.Indication, StringComparison.Ordinal))
					return;

				var oldValue = _valueData.Indication;
				_valueData.Indication = value;

				OnPropertyChanged(EntityLinkPropertyDescriptor.Indication, oldValue);
			}
		}

		public string Notes
		{
			get { return _valueData.Notes; }
			set
			{
				value = EntityLinkPropertyDescriptor.Notes.Clean(value);

				if (value.Equals(_valueData.Notes, StringComparison.Ordinal))
					return;

				var oldValue = _valueData.Notes;
				_valueData.Notes = value;

				OnPropertyChanged(EntityLinkPropertyDescriptor.Notes, oldValue);
			}
		}

		/// <summary>
		/// Mirrors Source, with ChangeTarget and ObserveTarget.
		/// </summary>
		public IGarvetroEntity Target
		{
			get { return _target; }
			set
			{
				if (ReferenceEquals(value, _target))
					return;

				if (value is EntityLink)
					throw new ArgumentException("Linking EntityLinks is not allowed.");

				ChangeTarget(value);

				var oldValue = _target;

				if (value == null)
				{
					ObserveTarget(false);
					_target = null;
				}
				else
				{
					if (!value.IsBound || !ReferenceEquals(value.Project, Project))
						throw new ArgumentException("Value must be a bound entity in the same project as this EntityLink.");

					if (_target != null)
						ObserveTarget(false);

					_target = value;
					ObserveTarget(true);
				}

				OnPropertyChanged(EntityLinkPropertyDescriptor.Target, oldValue);
			}
		}

		public string TargetData
		{
			get { return _valueData.TargetData; }
			set
			{
				value = EntityLinkPropertyDescriptor.TargetData.Clean(value);

				if (value.Equals(_valueData.TargetData, StringComparison.Ordinal))
					return;

				var oldValue = _valueData.TargetData;
				_valueData.TargetData = value;

				OnPropertyChanged(EntityLinkPropertyDescriptor.TargetData, oldValue);
			}
		}

		/// <summary>
		/// Enum.IsDefined rejects casts of undefined numbers, for example
		/// (EntityLinkRelationType)999, before anything changes.
		/// </summary>
		public EntityLinkRelationType RelationType
		{
			get { return _valueData.RelationType; }
			set
			{
				if (!Enum.IsDefined(typeof(EntityLinkRelationType), value))
					throw new ArgumentOutOfRangeException();

				if (value == _valueData.RelationType)
					return;

				var oldValue = _valueData.RelationType;
				_valueData.RelationType = value;

				OnPropertyChanged(EntityLinkPropertyDescriptor.RelationType, oldValue);
			}
		}

		/// <summary>
		/// This cache of the parsed reserved XML is not serialized; it is rebuilt on demand from
		/// _valueData.ReservedData.
		/// </summary>
		[NonSerialized] internal XmlDocument _reservedData;

		/// <summary>
		/// Returns null when the stored text is null or empty, or when parsing throws; a parse
		/// failure is reported through TrackException.
		/// </summary>
		internal XmlDocument ReservedData
		{
			get
			{
				if (_reservedData != null)
					return _reservedData;

				var reservedDataXmlText = _valueData.ReservedData;

				if (string.IsNullOrEmpty(reservedDataXmlText))
					return null;

				try
				{
					_reservedData = new XmlDocument();
					_reservedData.LoadFromString(reservedDataXmlText);

					return _reservedData;
				}
				catch (Exception ex)
				{
					ex.TrackException();
					return null;
				}
			}
		}

		/// <summary>
		/// These flags ensure each end has at most one subscription, and they make ObserveSource
		/// and ObserveTarget no-ops when the requested state already holds.
		/// </summary>
		[NonSerialized] bool _observingSource;
		[NonSerialized] bool _observingTarget;

		/// <summary>
		/// Keeps the project's link collection up to date with which entity this link starts from.
		/// </summary>
		void ChangeSource(IGarvetroEntity newSource)
		{
			Project.EntityLinks.ChangeSource(newSource, this);
		}

		void ChangeTarget(IGarvetroEntity newTarget)
		{
			Project.EntityLinks.ChangeTarget(newTarget, this);
		}

		/// <summary>
		/// Sort order: source, then source pages, then target, then target pages, then relation
		/// type. Pages compare as culture-aware text, so "12" sorts before "3".
		/// </summary>
		public int CompareTo(EntityLink other)
		{
			if (other == null)
				return 1;

			int compare = 0;

			// When either source is null, the result is decided here from the sources and targets
			// alone, unless both links lack both ends.
			if (_source == null)
			{
				if (other._source == null)
				{
					if (_target == null)
					{
						if (other._target != null)
							return -other._target.CompareTo(_target);
					}
					else
						return _target.CompareTo(other._target);
				}
				else
					return -other._source.CompareTo(_source);
			}

			// With _source null, this line is reached only when both links lack both ends; compare
			// stays 0 and the page strings decide.
			compare = _source == null ? 0 : _source.CompareTo(other._source);

			if (compare != 0)
				return compare;

			compare = StringComparer.CurrentCulture.Compare(_valueData.SourceData, other._valueData.SourceData);

			if (compare != 0)
				return compare;

			// When the sources tie, a missing target on this side defers to the other target's
			// CompareTo against null, with the sign negated.
			if (_target == null)
			{
				if (other._target != null)
					return -other._target.CompareTo(_target);
			}
			else
			{
				compare = _target.CompareTo(other._target);

				if (compare != 0)
					return compare;
			}

			compare = StringComparer.CurrentCulture.Compare(_valueData.TargetData, other._valueData.TargetData);

			if (compare != 0)
				return compare;

			compare = _valueData.RelationType.CompareTo(other._valueData.RelationType);

			if (compare != 0)
				return compare;

			return 0;
		}

		/// <summary>
		/// Maps the type names written by DataContractSourceTypeName and DataContractTargetTypeName
		/// to project collections. "ReferenceAbstract", "ReferenceEvaluation" and
		/// "ReferenceTableOfContents" return that part of the reference with the given id, or null
		/// if there is no such reference. Any other name throws NotImplementedException.
		/// </summary>
		internal static IGarvetroEntity FindEntity(Project project, string entityName, Guid id)
		{
			switch (entityName)
			{
				case "Annotation":
					return project.AllAnnotations.FindId(id);
				case "Category":
					return project.AllCategories.FindId(id);
				case nameof(EntityLink):
					return project.EntityLinks.FindId(id);
				case "Keyword":
					return project.Keywords.FindId(id);
				case "KnowledgeItem":
					return project.AllKnowledgeItems.FindId(id);
				case "Library":
					return project.Libraries.FindId(id);
				case "Location":
					return project.AllLocations.FindId(id);
				case "Periodical":
					return project.Periodicals.FindId(id);
				case "Person":
					return project.Persons.FindId(id);
				case "Publisher":
					return project.Publishers.FindId(id);
				case "SeriesTitle":
					return project.SeriesTitles.FindId(id);

				case "Reference":
					return project.References.FindId(id);
				case "ReferenceAbstract":
					return project.References.FindId(id)?.Abstract;
				case "ReferenceEvaluation":
					return project.References.FindId(id)?.Evaluation;
				case "ReferenceTableOfContents":
					return project.References.FindId(id)?.TableOfContents;

				case "TaskItem":
					return project.AllTaskItems.FindId(id);

				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Both GetValue and SetValue look up the descriptor by id and let it read or write the
		/// value.
		/// </summary>
		public object GetValue(EntityLinkPropertyId propertyId)
		{
			return EntityLinkPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);
		}

		/// <summary>
		/// Subscribes to or unsubscribes from whatever _source holds at that moment. Callers
		/// therefore stop observing before changing _source and start observing only after setting
		/// it.
		/// </summary>
		void ObserveSource(bool start)
		{
			if (start)
			{
				if (_observingSource)
					return;

				_observingSource = true;
				_source.PropertyChanged += source_PropertyChanged;
			}
			else
			{
				if (!_observingSource)
					return;

				_observingSource = false;
				_source.PropertyChanged -= source_PropertyChanged;
			}
		}

		void ObserveTarget(bool start)
		{
			if (start)
			{
				if (_observingTarget)
					return;

				_observingTarget = true;
				_target.PropertyChanged += target_PropertyChanged;
			}
			else
			{
				if (!_observingTarget)
					return;

				_observingTarget = false;
				_target.PropertyChanged -= target_PropertyChanged;
			}
		}

		/// <summary>
		/// Drops all listeners of the typed event and detaches from both ends.
		/// </summary>
		internal override void ReleaseEvents()
		{
			PropertyChanged = null;

			if (_source != null)
				ObserveSource(false);

			if (_target != null)
				ObserveTarget(false);
		}

		/// <summary>
		/// Public form of the replace operation, using the Standard option.
		/// </summary>
		public void ReplaceContentByEditItem(EntityLink editItem, out bool change)
		{
			change = ReplaceContentByEditItem(editItem, ReplaceContentByEditItemOption.Standard);
		}

		/// <summary>
		/// Copies the edit item's value data as a whole if GetChanges finds any difference. Ends
		/// are compared by id and replaced through the Source and Target setters, except under
		/// SyncBibliographicInformation. The return value reflects only value-data changes, so a
		/// change of ends alone returns false, even though events are still raised.
		/// </summary>
		internal bool ReplaceContentByEditItem(EntityLink editItem, ReplaceContentByEditItemOption replaceContentOption)
		{
			var propertyDescriptors = _valueData.GetChanges(editItem._valueData).ToList();

			var change = propertyDescriptors.Any();

			if (change)
				_valueData = editItem._valueData.Clone(this);

			if ((replaceContentOption != ReplaceContentByEditItemOption.SyncBibliographicInformation) && !IdEqualityComparer.Default.Equals(_source, editItem._source))
			{
				ReplaceContentByEditItemUtility.ReplaceContentByEditItem(this, editItem, item => item._source, (item, subItem) => item.Source = subItem, replaceContentOption);
				propertyDescriptors.Add(EntityLinkPropertyDescriptor.Source);
			}

			if ((replaceContentOption != ReplaceContentByEditItemOption.SyncBibliographicInformation) && !IdEqualityComparer.Default.Equals(_target, editItem._target))
			{
				ReplaceContentByEditItemUtility.ReplaceContentByEditItem(this, editItem, item => item._target, (item, subItem) => item.Target = subItem, replaceContentOption);
				propertyDescriptors.Add(EntityLinkPropertyDescriptor.Target);
			}

			// Events are raised only after all replacements are done, each with a null old value,
			// and each is tracked.
			foreach (var property in propertyDescriptors)
				OnPropertyChanged(property, null);

			return change;
		}

		public void SetValue(EntityLinkPropertyId propertyId, object value)
		{
			EntityLinkPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);
		}

		/// <summary>
		/// Applies property values from another user. The ends arrive as text of the form type
		/// name, colon, guid, for example "Keyword:" followed by a guid. They are resolved with
		/// FindEntity and assigned through the setters, so collection updates and events happen as
		/// for a local edit.
		/// </summary>
		internal void UpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<EntityLink>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var descriptor = (EntityLinkPropertyDescriptor)propertyValue.Property;

				switch (descriptor.PropertyId)
				{
					case EntityLinkPropertyId.Source:
					{
						var data = propertyValue.Value.ToString();
						// Text without a colon gives an index of -1, and Substring then throws
						// ArgumentOutOfRangeException.
						var index = data.IndexOf(':');
						var typeName = data.Substring(0, index);
						var id = new Guid(data.Substring(index + 1));
						Source = FindEntity(Project, typeName, id);
						break;
					}

					case EntityLinkPropertyId.Target:
					{
						var data = propertyValue.Value.ToString();
						var index = data.IndexOf(':');
						var typeName = data.Substring(0, index);
						var id = new Guid(data.Substring(index + 1));
						Target = FindEntity(Project, typeName, id);
						break;
					}

					// Id values are never applied.
					case EntityLinkPropertyId.Id:
						break;

					default:
						// Properties backed by a table field are converted by SetValueFromDb,
						// which bypasses the setter. The old value is therefore read first and the
						// change event is raised here.
						var correspondingTableField = descriptor.CorrespondingTableFieldDescriptor;

						if (correspondingTableField == null)
						{
							descriptor.SetValue(this, propertyValue.Value);
							break;
						}

						var oldValue = GetValue(descriptor.PropertyId);
						correspondingTableField.SetValueFromDb(this, propertyValue.Value);
						OnPropertyChanged(descriptor, oldValue);

						break;
				}
			}
		}

		/// <summary>
		/// Reports, without applying anything, whether each incoming value would change the link.
		/// As a lazy iterator, nothing runs and no parse error surfaces until the result is
		/// enumerated.
		/// </summary>
		internal IEnumerable<(Persistence.PropertyValuePair<EntityLink> PropertyValuePair, bool WillUpdate)> WillUpdateMultiUserChanges(IEnumerable<Persistence.PropertyValuePair<EntityLink>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var descriptor = (EntityLinkPropertyDescriptor)propertyValue.Property;

				if (descriptor == EntityLinkPropertyDescriptor.Id)
					continue;

				switch (descriptor.PropertyId)
				{
					case EntityLinkPropertyId.Source:
					{
						var data = propertyValue.Value.ToString();
						var index = data.IndexOf(':');
						var typeName = data.Substring(0, index);
						var id = new Guid(data.Substring(index + 1));
						// Despite its name, oldValue holds the entity decoded from the incoming
						// text, and WillUpdate is asked about that entity.
						var oldValue = FindEntity(Project, typeName, id);

						yield return (propertyValue, EntityLinkPropertyDescriptor.Source.WillUpdate(this, oldValue));
						break;
					}

					case EntityLinkPropertyId.Target:
					{
						var data = propertyValue.Value.ToString();
						var index = data.IndexOf(':');
						var typeName = data.Substring(0, index);
						var id = new Guid(data.Substring(index + 1));
						var oldValue = FindEntity(Project, typeName, id);

						yield return (propertyValue, EntityLinkPropertyDescriptor.Target.WillUpdate(this, oldValue));
						break;
					}

					default:
						var correspondingTableField = (EntityLinkTableFieldDescriptor)descriptor.CorrespondingTableFieldDescriptor;

						if (correspondingTableField == null)
							yield return (propertyValue, descriptor.WillUpdate(this, propertyValue.Value));
						else
							yield return (propertyValue, correspondingTableField.WillUpdate(this, propertyValue.Value));

						break;
				}
			}
		}

		/// <summary>
		/// Passes on an end's change as an untracked Source change that carries the end's event
		/// args as its trigger. Event args that are not property-change args become a plain,
		/// tracked Source change.
		/// </summary>
		void source_PropertyChanged(object sender, EventArgs e)
		{
			var propertyChangedEventArgs = e as IPropertyChangedEventArgs;

			if (propertyChangedEventArgs == null)
			{
				OnPropertyChanged(EntityLinkPropertyDescriptor.Source, null);
				return;
			}

			if (ReferenceEquals(sender, Source) && propertyChangedEventArgs.Property != null)
			{
				// Changes to a property whose enum name is "EntityLinks" are dropped. The names
				// are compared as strings, so the filter applies to any such property enum of the
				// end.
				if (propertyChangedEventArgs.Property.PropertyEnum.ToString().Equals(ReferencePropertyId.EntityLinks.ToString()))
					return;
			}

			OnPropertyChanged(EntityLinkPropertyDescriptor.Source, null, null, propertyChangedEventArgs, track: false);
		}

		void target_PropertyChanged(object sender, EventArgs e)
		{
			var propertyChangedEventArgs = e as IPropertyChangedEventArgs;

			if (propertyChangedEventArgs == null)
			{
				OnPropertyChanged(EntityLinkPropertyDescriptor.Target, null);
				return;
			}

			if (ReferenceEquals(sender, Target) && propertyChangedEventArgs.Property != null)
			{
				if (propertyChangedEventArgs.Property.PropertyEnum.ToString().Equals(ReferencePropertyId.EntityLinks.ToString()))
					return;
			}

			OnPropertyChanged(EntityLinkPropertyDescriptor.Target, null, null, propertyChangedEventArgs, track: false);
		}

		/// <summary>
		/// Backing store for the untyped IGarvetroEntity.PropertyChanged event; OnPropertyChanged
		/// raises it after the typed event.
		/// </summary>
		event EventHandler _iGarvetroEntityPropertyChangedEvent;

		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _iGarvetroEntityPropertyChangedEvent += value; }
			remove { _iGarvetroEntityPropertyChangedEvent -= value; }
		}

		/// <summary>
		/// Links cannot be linked (the setters reject EntityLink ends), so this interface member
		/// throws.
		/// </summary>
		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Other links are compared with the link ordering; any other entity is compared by
		/// GetEntityCompareValue, so mixed lists can still be sorted.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			var other = obj as EntityLink;

			if (other != null)
				return CompareTo(other);

			var otherEntity = obj as IGarvetroEntity;
			return GetEntityCompareValue(this).CompareTo(GetEntityCompareValue(otherEntity));
		}

		/// <summary>
		/// Ends that do not implement IDetachable count as attached.
		/// </summary>
		bool IDetachable.IsDetached()
		{
			if (Source == null || Target == null)
				return true;

			return (Source as IDetachable)?.IsDetached() == true || (Target as IDetachable)?.IsDetached() == true;
		}

		GarvetroEntityCollection<EntityLink> IProjectEntity<EntityLink>.ProjectCollection
		{
			get { return Project.EntityLinks; }
		}

		/// <summary>
		/// Only changes to the EntityLinks property skip re-sorting; every other change, including
		/// those of other descriptor types, allows it.
		/// </summary>
		bool IResortAfterItemChange<EntityLink>.SuppressResort(PropertyChangedEventArgs<EntityLink> e)
		{
			var p = e.Property as EntityLinkPropertyDescriptor;

			if (p == null)
				return false;

			if (p.PropertyId == EntityLinkPropertyId.EntityLinks)
				return true;
			
			return false;
		}

		/// <summary>
		/// The data-contract setters write directly into _valueData, with no change check, tracking
		/// or events; they are used while loading data.
		/// </summary>
		[GarvetroDataMember]
		string DataContractIndication
		{
			get { return _valueData.Indication; }
			set
			{
				value = EntityLinkPropertyDescriptor.Indication.Clean(value);
				_valueData.Indication = value;
			}
		}

		[GarvetroDataMember]
		string DataContractNotes
		{
			get { return _valueData.Notes; }
			set
			{
				value = EntityLinkPropertyDescriptor.Notes.Clean(value);
				_valueData.Notes = value;
			}
		}

		[GarvetroDataMember]
		EntityLinkRelationType DataContractRelationType
		{
			get { return _valueData.RelationType; }
			set { _valueData.RelationType = value; }
		}

		/// <summary>
		/// Breeze carries the relation type as its enum name. An empty string keeps the current
		/// value, and a name that does not parse throws ArgumentException.
		/// </summary>
		[BreezeDataMember(Name = nameof(RelationType))]
		string DataContractRelationTypeBreeze
		{
			get { return _valueData.RelationType.ToString(); }
			set
			{
				if (string.IsNullOrEmpty(value))
					return;

				EntityLinkRelationType enumValue;

				if (!Enum.TryParse(value, out enumValue))
					throw new ArgumentException(StringUtility.FormatString("Illegal value for EntityLink.{0}: {1}", nameof(RelationType), value));

				_valueData.RelationType = enumValue;
			}
		}

		/// <summary>
		/// Formats that carry whole entity objects set the end directly, with no collection update
		/// or observation until EndInitialize.
		/// </summary>
		[GarvetroDataMember(Breeze = false, WordAddIn = false, OnlineSearch = false, Entities = false)]
		IGarvetroEntity DataContractSource
		{
			get { return _source; }
			set { _source = value; }
		}

		/// <summary>
		/// Pending source id from formats that carry only ids; Guid.Empty is stored as null. The
		/// getter returns the current source's id, not this pending value.
		/// </summary>
		internal Guid? _dataContractSourceId;

		[DesktopCloudDataMember(Name = nameof(Source)), BreezeDataMember, EntitiesDataMember]
		Guid? DataContractSourceId
		{
			get
			{
				return _source?.Id;
			}

			set { _dataContractSourceId = value == Guid.Empty ? (Guid?)null : value; }
		}

		[GarvetroDataMember]
		string DataContractSourceData
		{
			get { return _valueData.SourceData; }
			set
			{
				value = EntityLinkPropertyDescriptor.SourceData.Clean(value);
				_valueData.SourceData = value;
			}
		}

		internal string _dataContractSourceTypeName;

		/// <summary>
		/// Writes "Reference" for knowledge items that mirror a reference's abstract, evaluation or
		/// table of contents; otherwise it writes the runtime class name. The setter only stores
		/// the name for EndInitialize.
		/// </summary>
		[BreezeDataMember, DesktopCloudDataMember, EntitiesDataMember]
		string DataContractSourceTypeName
		{
			get
			{
				if (_source == null)
					return null;
				
				KnowledgeItem knowledgeItem = _source as KnowledgeItem;

				if (knowledgeItem != null)
				{
					switch (knowledgeItem._valueData.MirrorsReferencePropertyId)
					{
						case ReferencePropertyId.Abstract:
						case ReferencePropertyId.Evaluation:
						case ReferencePropertyId.TableOfContents:
							return nameof(Reference);
					}

				}

				return _source.GetType().Name;
			}

			set { _dataContractSourceTypeName = value; }
		}

		[GarvetroDataMember(Breeze = false, WordAddIn = false, OnlineSearch = false, Entities = false)]
		IGarvetroEntity DataContractTarget
		{
			get { return _target; }
			set { _target = value; }
		}

		internal Guid? _dataContractTargetId;

		/// <summary>
		/// The same as the source id, except that Breeze names this member "TargetId".
		/// </summary>
		[DesktopCloudDataMember(Name = nameof(Target)), BreezeDataMember(Name = "TargetId"), EntitiesDataMember]
		Guid? DataContractTargetId
		{
			get
			{
				return _target?.Id;
			}
			set { _dataContractTargetId = value == Guid.Empty ? null : value; }
		}

		[GarvetroDataMember]
		string DataContractTargetData
		{
			get { return _valueData.TargetData; }
			set
			{
				value = EntityLinkPropertyDescriptor.TargetData.Clean(value);
				_valueData.TargetData = value;
			}
		}

		internal string _dataContractTargetTypeName;

		[BreezeDataMember, DesktopCloudDataMember, EntitiesDataMember]
		string DataContractTargetTypeName
		{
			get
			{
				if (_target == null)
					return null;

				KnowledgeItem knowledgeItem = _target as KnowledgeItem;

				if (knowledgeItem != null)
				{
					switch (knowledgeItem._valueData.MirrorsReferencePropertyId)
					{
						case ReferencePropertyId.Abstract:
						case ReferencePropertyId.Evaluation:
						case ReferencePropertyId.TableOfContents:
							return nameof(Reference);
					}

				}

				return _target?.GetType().Name;
			}

			set { _dataContractTargetTypeName = value; }
		}

		/// <summary>
		/// Resolves the ends once deserialization ends. Exceptions, such as an unknown type name,
		/// are reported and swallowed, which leaves the link with its pending ids.
		/// </summary>
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			try
			{
				EndInitialize();
			}
			catch (Exception ex)
			{
				ex.TrackException();
			}
		}
	}
}
