/*
 * Represents an import group owned by a project: its type, notes, source and reserved XML live in
 * an ImportGroupData value object, beside a collection of references. Property setters clean the
 * input, skip values that are ordinally equal to the stored one, write to the data object and then
 * raise a change that first records modification info and then notifies subscribers through
 * Environment.SendEvent. BeginInitialize lazily creates the references collection; most
 * constructors call it, and deserialization calls it before members are assigned. Edits are
 * applied by copying an edit item's data and raising one change per differing property, and groups
 * sort newest first.
 */
using ZenlaNia.Garvetro.Collections;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Serialization;
using ZenlaNia.Collections;
using ZenlaNia.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;

namespace ZenlaNia.Garvetro
{
    [DataContract]
    public sealed class ImportGroup : GarvetroEntity, IProjectEntity<ImportGroup>, IGarvetroEntity<ImportGroup>, IGarvetroEntity, IComparable, IComparable<ImportGroup>, INotifyPropertyChanged<ImportGroup>, IResortAfterItemChange<ImportGroup>, IDetachable
    {
        #region Fields (4) 

        /// <summary>
        /// Holds all scalar state; ReplaceContentByEditItem swaps in a whole new instance, so code
        /// must read through this field rather than keep its own reference to the data object.
        /// </summary>
        internal ImportGroupData _valueData;
        /// <summary>
        /// Stays null until BeginInitialize runs, which is why the DataContractReferences getter
        /// reads it with a null-conditional.
        /// </summary>
        internal ImportGroupReferenceCollection _references;
        /// <summary>
        /// Parsed cache of the reserved XML string, built on first access and kept out of
        /// serialization.
        /// </summary>
        [NonSerialized]
        internal XmlDocument _reservedData;

        internal List<Guid> _dataContractReferencesIds;

        #endregion Fields 

        #region Events (1) 

        /// <summary>
        /// Placing the attribute on the backing field keeps subscriber delegates out of serialized
        /// state.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler<ImportGroup> PropertyChanged;

        #endregion Events 

        /// <summary>
        /// When track is true, modification info and change tracking are recorded before the
        /// suspension check, so suspending notifications still leaves the change tracked.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs<ImportGroup> e, bool track)
        {
            if (track)
            {
                this.UpdateModificationInfo(true);
                this.TrackModification(e);
            }

            if (IsPropertyChangeNotificationSuspended) return;

            // Both the typed public event and the untyped IGarvetroEntity event are raised, each
            // through Environment.SendEvent.
            if (PropertyChanged != null)
                Environment.SendEvent(d => { PropertyChanged(this, e); });

            if (_entityPropertyChanged != null)
                Environment.SendEvent((d) => _entityPropertyChanged(this, e));
        }

        /// <summary>
        /// The setters use this overload: no triggering collection or property event, and tracking
        /// is on.
        /// </summary>
        private void OnPropertyChanged(ImportGroupPropertyDescriptor property, object oldValue)
        {
            this.OnPropertyChanged(property, oldValue, null, null, true);
        }

        /// <summary>
        /// The trigger arguments travel with the event so listeners can tell which collection or
        /// nested property change caused it.
        /// </summary>
        private void OnPropertyChanged(ImportGroupPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger, IPropertyChangedEventArgs propertyChangedTrigger, bool track)
        {
            OnPropertyChanged(new PropertyChangedEventArgs<ImportGroup>(property, oldValue, collectionChangedTrigger, propertyChangedTrigger), track);
        }

        #region Constructors (4) 

        /// <summary>
        /// ImportGroupType has no public setter, so callers outside serialization can only fix the
        /// type here.
        /// </summary>
        public ImportGroup(Project project, ImportGroupType importGroupType)
            : base(project)
        {
            this._valueData = new ImportGroupData(this);
            this._valueData.ImportGroupType = importGroupType;

            this.BeginInitialize();
        }

        internal ImportGroup(Project project, Guid id, bool createNewId)
            : base(project, id, createNewId)
        {
            this._valueData = new ImportGroupData(this);

            this.BeginInitialize();
        }

        /// <summary>
        /// Unlike the other constructors, this does not call BeginInitialize; _references is left
        /// for OnDeserializing to create.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        internal ImportGroup(Project project, Guid id)
            : base(project, id, false)
        {
            this._valueData = new ImportGroupData(this);
        }

        /// <summary>
        /// Passes the template's id to the base, where options.CreateNewId decides whether a fresh
        /// id is used; the data is cloned with this instance as owner, and the references are
        /// cloned against the target project.
        /// </summary>
        internal ImportGroup(Project project, ImportGroup template, GarvetroEntityCloneOptions options)
            : base(project, template.Id, options.CreateNewId)
        {
            this._valueData = template._valueData.Clone(this);

            this.BeginInitialize();

            if (template._references != null && template._references.Any())
            {
                _references.AddItemRange(template._references.CloneCollection(project, options));
            }

            // Creation and modification info is copied unless both flags are true; for example,
            // CreateNewId true with UpdateCreationAndModificationInfo false still copies the
            // template's dates.
            if (!options.CreateNewId || !options.UpdateCreationAndModificationInfo)
                this.CloneCreationAndModificationInfo(template);
        }

        #endregion Constructors 

        internal void BeginInitialize()
        {
            // EnsureInitialized creates the collection only when the field is null, so a
            // constructor followed by OnDeserializing keeps a single collection.
            LazyInitializer.EnsureInitialized(ref _references, () => new ImportGroupReferenceCollection(this));
        }

        #region Properties (5) 

        /// <summary>
        /// Custom groups show the source, or the word Custom, followed by the creation time in
        /// general short format; other types show the localized enum name, with the source in
        /// parentheses when one is set.
        /// </summary>
        public override string FullName
        {
            get
            {
                if (ImportGroupType == ImportGroupType.Custom)
                {
                    if (string.IsNullOrEmpty(_valueData.Source))
                    {
                        return string.Format("Custom " + CreatedOn.ToString("g"));
                    }
                    else
                    {
                        return string.Format("{0} {1}", this.Source, CreatedOn.ToString("g"));

                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(_valueData.Source))
                    {

                        return string.Format("{0} {1}", ResourceHelper.GetEnumName(this.ImportGroupType), this.CreatedOn.ToString("g"));
                    }
                    else
                    {
                        return string.Format("{0} ({1}) {2}", ResourceHelper.GetEnumName(this.ImportGroupType), this.Source, this.CreatedOn.ToString("g"));
                    }
                }

            }

        }

        public ImportGroupType ImportGroupType
        {
            get { return this._valueData.ImportGroupType; }
        }

        public override bool IsBound
        {
            get
            {
                return this.Project.ImportGroups.Contains(this);
            }
        }

        public string Notes
        {
            get
            {
                return this._valueData.Notes;
            }
            set
            {
                // Cleaning happens before the comparison, so a value that cleans to the stored
                // text raises no event.
                value = ImportGroupPropertyDescriptor.Notes.Clean(value);

                if (string.CompareOrdinal(value, this._valueData.Notes) == 0)
                    return;

                var oldValue = this._valueData.Notes;
                this._valueData.Notes = value;

                this.OnPropertyChanged(ImportGroupPropertyDescriptor.Notes, oldValue);
            }
        }

        public ImportGroupReferenceCollection References
        {
            get { return this._references; }
        }

        internal XmlDocument ReservedData
        {
            get
            {
                // The parsed document is reused once built; an empty stored string yields null.
                if (this._reservedData != null) return this._reservedData;
                var data = this._valueData.ReservedData;
                if (string.IsNullOrEmpty(data)) return null;

                try
                {
                    this._reservedData = new XmlDocument();
                    XmlReaderUtility.LoadFromString(this._reservedData, data);
                    return this._reservedData;
                }
                catch (Exception ex)
                {
                    // A parse failure is tracked rather than thrown, and this call returns null.
                    ex.TrackException();
                }

                return null;
            }
        }

        public string Source
        {
            get
            {
                return this._valueData.Source;
            }
            set
            {
                value = ImportGroupPropertyDescriptor.Source.Clean(value);

                if (string.CompareOrdinal(value, this._valueData.Source) == 0)
                    return;

                var oldValue = this._valueData.Source;
                this._valueData.Source = value;

                this.OnPropertyChanged(ImportGroupPropertyDescriptor.Source, oldValue);
            }
        }

        #endregion Properties 

        #region Methods

        public int CompareTo(ImportGroup other)
        {
            // The most recent (created) import group comes first
            return ImportGroupPropertyDescriptor.CreatedOn.Compare(this, other) * -1;
        }

        public override IEnumerable<EntityLink> GetEntityLinksDeep()
        {
            // Combines the group's own links with every reference's deep links; Distinct removes
            // duplicates that several references share.
            return EntityLinks.Concat(References.SelectMany(reference => reference.GetEntityLinksDeep(), (reference, entityLink) => entityLink)).Distinct();
        }

        public object GetValue(ImportGroupPropertyId propertyId)
        {
            return ImportGroupPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);
        }

        /// <summary>
        /// Clearing both delegates detaches every subscriber from the typed and the interface
        /// event.
        /// </summary>
        internal override void ReleaseEvents()
        {
            this.PropertyChanged = null;
            this._entityPropertyChanged = null;
        }

        public void ReplaceContentByEditItem(ImportGroup editItem, out bool change)
        {
            change = false;

            // The diff is materialized before _valueData is replaced, because afterwards the two
            // data objects would compare equal.
            var changedProperties = this._valueData.GetChanges(editItem._valueData).ToList();
            change = changedProperties.Any();

            if (change)
            {
                this._valueData = editItem._valueData.Clone(this);
                foreach (var changedProperty in changedProperties)
                {
                    // The old value is not preserved here, so listeners receive null as the
                    // previous value; the references collection is left untouched.
                    this.OnPropertyChanged(changedProperty, null);
                }
            }
        }

        public void SetValue(ImportGroupPropertyId propertyId, object value)
        {
            ImportGroupPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);
        }

        // Explicit Interface Methods

        #region IProjectEntity<ImportGroup> Members

        GarvetroEntityCollection<ImportGroup> IProjectEntity<ImportGroup>.ProjectCollection
        {
            get { return this.Project.ImportGroups; }
        }

        #endregion

        #region IResortAfterItemChange<ImportGroup> Members

        bool IResortAfterItemChange<ImportGroup>.SuppressResort(PropertyChangedEventArgs<ImportGroup> e)
        {
            // Ordering depends only on the creation date, so changes to entity links never force a
            // resort.
            if (!(e.Property is ImportGroupPropertyDescriptor propertyEntity))
                return false;

            if (propertyEntity.PropertyId == ImportGroupPropertyId.EntityLinks)
                return true;

            return false;
        }
        #endregion

        void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
        {
            // track is false, so a link change notifies listeners but does not update modification
            // info or record a tracked modification.
            this.OnPropertyChanged(ImportGroupPropertyDescriptor.EntityLinks, null, trigger, null, false);
        }

        int IComparable.CompareTo(object obj)
        {
            if (obj is ImportGroup entity) return CompareTo(entity);
            // For anything other than an ImportGroup, both sides fall back to
            // GarvetroEntity.GetEntityCompareValue; a non-entity object reaches it as null.
            var otherEntity = obj as IGarvetroEntity;
            return GarvetroEntity.GetEntityCompareValue(this).CompareTo(GarvetroEntity.GetEntityCompareValue(otherEntity));
        }

        bool IDetachable.IsDetached()
        {
            // True as soon as one reference is detached; an empty collection gives false.
            return References.Cast<IDetachable>().Any(i => i.IsDetached());
        }

        #endregion Methods

        #region Events (1) 

        /// <summary>
        /// The untyped event is reachable only through the explicit IGarvetroEntity implementation
        /// below.
        /// </summary>
        private event EventHandler _entityPropertyChanged;

        event EventHandler IGarvetroEntity.PropertyChanged
        {
            add { _entityPropertyChanged += value; }
            remove { _entityPropertyChanged -= value; }
        }

        #endregion Events 

        #region Serialization

        #region GarvetroDataContractFormatter

        [GarvetroDataMember]
        private ImportGroupType DataContractImportGroupType { get { return _valueData.ImportGroupType; } set { _valueData.ImportGroupType = value; } }

        [BreezeDataMember(Name = "ImportGroupType")]
        private string DataContractImportGroupTypeBreeze
        {
            // The default enum value is written as a null string, so it is omitted instead of
            // being serialized by name.
            get { return _valueData.ImportGroupType == default ? default : _valueData.ImportGroupType.ToString(); }
            set
            {
                // An empty input leaves the current type unchanged; text that Enum.TryParse
                // rejects throws ArgumentException.
                if (string.IsNullOrEmpty(value)) return;
                if (Enum.TryParse(value, out ImportGroupType importGroupType) == false)
                    throw new ArgumentException("Illegal value for ImportGroup.ImportGroupType: {0}".FormatString(value));
                _valueData.ImportGroupType = importGroupType;
            }
        }
        [GarvetroDataMember]
        private string DataContractNotes { get { return _valueData.Notes; } set { value = ImportGroupPropertyDescriptor.Notes.Clean(value); _valueData.Notes = value; } }
        /// <summary>
        /// References are exchanged as joined ids; the setter resolves them through
        /// Project.References.FindId, so the project's references must already be loaded and
        /// _references must exist.
        /// </summary>
        [BreezeDataMember(Name = "ReferenceIds"), DesktopCloudDataMember]
        private string DataContractReferences
        {
            get
            {
                return this._references?.GetJoinedIds();
            }
            set
            {
                this._references.InitializeBulkFromJoinedIds(value, this.Project.References.FindId);
            }
        }

        /// <summary>
        /// Deserializers may skip the constructors, so the collection is created here before member
        /// setters such as DataContractReferences run.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.BeginInitialize();
        }
        #endregion

        #endregion
    }
}
