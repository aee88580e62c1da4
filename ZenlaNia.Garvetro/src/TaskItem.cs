using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Serialization;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Collections;
using ZenlaNia.Resources;
using Enums = ZenlaNia.Resources.Enums;

namespace ZenlaNia.Garvetro
{
	[DataContract]
	public sealed partial class TaskItem : GarvetroEntity, IProjectEntity<TaskItem>, IGarvetroEntity<TaskItem>, IGarvetroEntity, IComparable, IComparable<TaskItem>, INotifyPropertyChanged<TaskItem>, IResortAfterItemChange<TaskItem>, IReferenceSubEntity<TaskItem>, IReferenceSubEntity, IDetachable
	{
		internal TaskItemData _valueData;
		internal Reference _reference;
		[NonSerialized]
		internal XmlDocument _reservedData = null;

		internal Guid? _dataContractReferenceId;

		event EventHandler IGarvetroEntity.PropertyChanged
		{
			add { _entityPropertyChanged += value; }
			remove { _entityPropertyChanged -= value; }
		}

		[field: NonSerialized]
		public event PropertyChangedEventHandler<TaskItem> PropertyChanged;

		#region Constructors

		public TaskItem(Project project) : this(project, null, string.Empty) { }
		public TaskItem(Project project, string name) : this(project, null, name) { }

		public TaskItem(Reference parentReference) : this(parentReference.Project, parentReference, string.Empty) { }
		public TaskItem(Reference parentReference, string name) : this(parentReference.Project, parentReference, name) { }
		public TaskItem(Reference parentReference, KnownTaskName name) : this(parentReference.Project, parentReference, name.ToString()) { }

		private TaskItem(Project project, Reference parentReference, string name) : base(project)
		{
			_valueData = new TaskItemData(this);

			name = TaskItemPropertyDescriptor.Name.Clean(name);

			// The stored name is the uniform form: a built-in name typed in any installed language
			// is saved as the enum name. This lets every user see it in their own language.
			_valueData.Name = GetUniformTaskNameFromNameLocalized(name);

			_reference = parentReference;
		}

		/// <summary>
		/// Creates an empty task item with an id.
		/// </summary>
		/// <param name="createNewId">True: Create a new id.</param>
		internal TaskItem(Project project, Guid id, bool createNewId) : base(project, id, createNewId)
		{
			_valueData = new TaskItemData(this);
		}

		/// <summary>
		/// Create a task object with the specified id. Don't use this constructor unless you know what you are doing.
		/// Normally you should use TaskItem(Project project) for unsaved and TaskItem (Project project, long id) for saved task objects.
		/// </summary>
		[Newtonsoft.Json.JsonConstructor]
		internal TaskItem(Project project, Guid id) : base(project, id, false)
		{
			_valueData = new TaskItemData(this);
		}

		internal TaskItem(Reference parentReference, TaskItem template, GarvetroEntityCloneOptions options) : this(parentReference.Project, template, options)
		{
			// The parent reference is set after the chained constructor, which copies only the
			// values.
			this._reference = parentReference;
		}

		internal TaskItem(Project project, TaskItem template, GarvetroEntityCloneOptions options) : base(project, template.Id, options.CreateNewId)
		{
			_valueData = template._valueData.Clone(this);

			// Unless asked to update them, the clone keeps the template's creation and
			// modification info.
			if (options.UpdateCreationAndModificationInfo == false) CloneCreationAndModificationInfo(template);
		}

		#endregion

		/// <summary>
		/// The date and time when the task was assigned to the person or user group stored in the AssignedTo property.
		/// </summary>
		public DateTime AssignedOn
		{
			get
			{
				// With no stored assignment date, the task's creation date stands in. Setting the
				// property stores an explicit value from then on.
				if (_valueData.AssignedOn.HasValue)
				{
					if (this.Project?.DesktopProjectConfiguration?.WasUtcWhenLoaded == true)
					{
						return _valueData.AssignedOn.Value.ToLocalTime();
					}
					return _valueData.AssignedOn.Value;
				}
				else
					return CreatedOn;
			}
			set
			{

				// In projects loaded as UTC, times are stored in UTC and shown in local time. The
				// value is converted first, so the equality check below compares stored forms and
				// an unchanged time raises no event.
				if (this.Project?.DesktopProjectConfiguration?.WasUtcWhenLoaded == true)
				{
					value = value.ToUniversalTime();
				}

				if (_valueData.AssignedOn == value)
					return;

				var oldValue = _valueData.AssignedOn;

				_valueData.AssignedOn = value;
				OnPropertyChanged(TaskItemPropertyDescriptor.AssignedOn, oldValue);
			}
		}

		/// <summary>
		/// Gets or sets the name of the user to whom the task is assigned. This is usually a person (GarvetroUser). The project name
		/// is also possible: In this case the task is assigned to the project.
		/// </summary>
		public string AssignedTo
		{
			get
			{
				// An empty or null stored assignee falls back to the creator, so AssignedTo is
				// never empty for a created item.
				if (!String.IsNullOrEmpty(_valueData.AssignedTo))
					return _valueData.AssignedTo;
				else
					return CreatedBy;
			}
			set
			{
				if (value == _valueData.AssignedTo) return;

				var oldValue = _valueData.AssignedTo;
				_valueData.AssignedTo = value;

				OnPropertyChanged(TaskItemPropertyDescriptor.AssignedTo, oldValue);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates when a task is due.
		/// </summary>
		/// <value>
		/// A <see cref="Nullable{DateTime}"/> value that indicates when a task is due.
		/// </value>
		public DateTime? DueDate
		{
			get
			{
				if (_valueData.DueDate == null)
					return null;
				else if (this.Project?.DesktopProjectConfiguration?.WasUtcWhenLoaded == true)
				{
					return _valueData.DueDate.Value.ToLocalTime();
				}
				else
					return _valueData.DueDate;
			}
			set
			{
				if (value != null && this.Project?.DesktopProjectConfiguration?.WasUtcWhenLoaded == true)
				{
					// The date is trimmed to the day before converting to UTC. The stored value is
					// therefore local midnight expressed in UTC, and the getter turns it back into
					// that local midnight.
					var d = DateTimeUtility.TrimToDay((DateTime)value);
					value = d.ToUniversalTime();
				}
				else if (value != null)
				{
					value = DateTimeUtility.TrimToDay((DateTime)value);
				}

				if (value == _valueData.DueDate)
					return;

				var oldValue = _valueData.DueDate;
				_valueData.DueDate = value;

				OnPropertyChanged(TaskItemPropertyDescriptor.DueDate, oldValue);
			}
		}

		public override string FullName
		{
			get
			{
				var task = GetAssignedAsync();
				Task.WaitAll(task);
				if (this._valueData.DueDate.HasValue)
				{
					// Spaces in the assignee name become non-breaking, so the name stays on one
					// line in the display text.
					return String.Format(Strings.TaskItemDisplayName,
						Name,
						task.Result.FullName.Replace(' ', '\u00A0').Trim(),
						DueDate.Value.ToString("d")

						);
				}
				else
					return Name + " (@" + task.Result.FullName.Replace(' ', '\u00A0').Trim() + ")";
			}
		}

		/// <summary>
		/// Gets or sets the importance of a task.
		/// </summary>
		/// <value>
		/// A value that indicates the importance of a task.
		/// </value>
		public TaskImportance Importance
		{
			get { return _valueData.Importance; }
			set
			{
				if (value == _valueData.Importance)
					return;

				var oldValue = _valueData.Importance;
				_valueData.Importance = value;

				OnPropertyChanged(TaskItemPropertyDescriptor.Importance, oldValue);
			}
		}

		public override bool IsBound
		{
			get { return this.Project.AllTaskItems.Contains(this); }
		}

		/// <summary>
		/// Gets or sets the task-name.
		/// </summary>
		public string Name
		{
			get
			{
				return  GetNameLocalizedFromUniformTaskName(_valueData.Name);
			}
			set
			{
				value = TaskItemPropertyDescriptor.Name.Clean(value);
				// The first check compares the cleaned input with the stored uniform name. The
				// second, after conversion, catches a localized spelling of the name already
				// stored, so neither case raises a change event.
				if (String.CompareOrdinal(value, _valueData.Name) == 0) return;

				// Only tasks already in the project must have a name; an unbound task may still
				// carry an empty one.
				Validate(value);
				value = GetUniformTaskNameFromNameLocalized(value);

				if (String.CompareOrdinal(value, _valueData.Name) == 0) return;

				var oldValue = _valueData.Name;
				_valueData.Name = value;
				OnPropertyChanged(TaskItemPropertyDescriptor.Name, oldValue);
			}
		}

		/// <summary>
		/// Gets or sets additional notes for the task.
		/// </summary>
		public string Notes
		{
			get
			{
				return _valueData.Notes;
			}
			set
			{
				value = TaskItemPropertyDescriptor.Notes.Clean(value);
				if (String.CompareOrdinal(value, _valueData.Notes) == 0) return;

				var oldValue = _valueData.Notes;
				_valueData.Notes = value;

				OnPropertyChanged(TaskItemPropertyDescriptor.Notes, oldValue);
			}
		}

		/// <summary>
		/// Returns the reference the task belongs to.
		/// </summary>
		public Reference Reference
		{
			get { return _reference; }
		}

		internal XmlDocument ReservedData
		{
			get
			{
				// The parsed document is cached after the first successful read. An empty stored
				// string yields null.
				if (_reservedData != null) return _reservedData;

				string data = _valueData.ReservedData;

				//No reserved data found.
				if (String.IsNullOrEmpty(data)) return null;

				try
				{
					_reservedData = new XmlDocument();

					XmlReaderUtility.LoadFromString(_reservedData, data);
					return _reservedData;
				}
				catch (Exception ex) { ex.Track(); return null; }
			}
		}

		/// <summary>
		/// Gets or sets the state information of a task.
		/// </summary>
		/// <value>
		/// A state value indicates the state of a task.
		/// </value>
		public TaskState State
		{
			get { return _valueData.State; }
			set
			{
				if (value == _valueData.State)
					return;

				var oldValue = _valueData.State;
				_valueData.State = value;

				OnPropertyChanged(TaskItemPropertyDescriptor.State, oldValue);
			}
		}

		/// <summary>
		/// Compares this instance with another task.
		/// </summary>
		/// <param name="value">An object to compare this instance with.</param>
		/// <returns>A value that indicates the relative order of the objects being compared.</returns>
		public int CompareTo(TaskItem value)
		{
			// Any task sorts after null. Ties fall through due date, then importance, then name,
			// and finally creation date.
			if (value == null) return 1;

			//Compare due date
			int result = TaskItemPropertyDescriptor.DueDate.Compare(this, value);
			if (result != 0) return result;

			//Compare importance
			result = TaskItemPropertyDescriptor.Importance.Compare(this, value);
			if (result != 0) return result;

			//Compare name
			result = TaskItemPropertyDescriptor.Name.Compare(this, value);
			if (result != 0) return result;


			return TaskItemPropertyDescriptor.CreatedOn.Compare(this, value);
		}

		internal static string ConvertLegacyTaskTypeId(string id)
		{
			// Legacy task type ids map to known task names. An empty or unrecognized id becomes
			// "Other", and two different ids both map to Photocopy.
			if (String.IsNullOrEmpty(id)) return Enums.KnownTaskName_Other;

			switch (id)
			{
				case "3E7297BA-7D68-4581-B2F2-D41497799C19":
					return KnownTaskName.GoThroughBibliography.ToString();
				case "C77A817D-5632-4f1e-8497-2F86D93CD099":
					return KnownTaskName.Return.ToString();
				case "F5F86C47-EB40-470a-8F7A-9D9851DF0CFB":
					return KnownTaskName.BuyOrOrder.ToString();
				case "959EB82B-D697-44a9-B28B-F2270121AFFE":
					return KnownTaskName.Photocopy.ToString();
				case "9F87FEBB-281D-46ac-B508-34118FE493DF":
					return KnownTaskName.ExcerptQuotations.ToString();
				case "23590745-208D-4713-BA5E-41FDB7FCAA01":
					return Enums.KnownTaskName_EnterLocations;
				case "8AC77CFB-11C7-4d1d-83CA-602784C2DB47":
					return KnownTaskName.ExamineAndAssess.ToString();
				case "F5F86C47-EB40-470a-8F7A-9D9851DF0CFA":
					return KnownTaskName.Read.ToString();
				case "A479F903-6CF2-4d01-8330-D18F6E9E2484":
					return Enums.KnownTaskName_Recall;
				case "307168A9-9E1D-4a1b-9504-B4D0CB4AE26B":
					return KnownTaskName.Photocopy.ToString();
				case "BA366B75-B540-46b3-AFFC-5B5FD8A07107":
					return KnownTaskName.Borrow.ToString();
				case "191DFF57-D510-46eb-95FD-EA8316C43068":
					return KnownTaskName.VerifyBibliographicInformation.ToString();
				case "C01FA475-3EF6-4a18-BF13-A12BFA612620":
					return Enums.KnownTaskName_WriteOrEditAbstract;
				default:
					return Enums.KnownTaskName_Other;
			}
		}

		/// <summary>
		/// Gets the <see cref="ContactInfo"/> of the user to which this task is assigned.
		/// </summary>
		public ContactInfo GetAssigned()
		{
			return this.Project.Contacts.Get(AssignedTo);
		}
		
		/// <summary>
		///Gets the <see cref="ContactInfo"/> of the user to which this task is assigned.
		/// </summary>
		public async Task<ContactInfo> GetAssignedAsync()
		{
			return await Task.FromResult(this.Project.Contacts.Get(AssignedTo));
		}

		/// <summary>
		/// Gets a one-line string containing the display name and the last modified date.
		/// </summary>
		public string GetAssignedText()
		{
			return this.Project.Engine.Settings.General.GetCreationOrModificationText(GetAssigned().FullName, AssignedOn);
		}

		/// <inheritdoc cref="GetAssignedText"/>
		public async Task<string> GetAssignedTextAsync()
		{
			GeneralSettings generalProjectSettings = this.Project.Engine.Settings.General;
			ContactInfo assignedContactInfo = await this.GetAssignedAsync();
			return generalProjectSettings.GetCreationOrModificationText(assignedContactInfo.FullName, this.AssignedOn);
		}

		public async Task<string> GetFullNameAsync()
		{
			if (this._valueData.DueDate.HasValue)
				return String.Format(Strings.TaskItemDisplayName,
						Name,
						(await GetAssignedAsync()).FullName.Replace(' ', '\u00A0').Trim(),
						DueDate.Value.ToString("d")
						);
			else
				return Name + " (@" + (await GetAssignedAsync()).FullName.Replace(' ', '\u00A0').Trim() + ")";
		}

		public string GetUniformName()
		{
			return _valueData.Name;
		}

		public static string GetUniformTaskNameFromNameLocalized(string nameLocalized)
		{
			if (String.IsNullOrEmpty(nameLocalized)) return nameLocalized;

			CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
			foreach (KnownTaskName knownTaskName in Enum.GetValues(typeof(KnownTaskName)))
			{
				string knownTaskNameLocalized = ResourceHelper.GetEnumName(knownTaskName, currentUICulture);

				// The current UI culture is tried first, then every other installed culture,
				// ignoring case. The first match wins, so a word that names different known tasks
				// in two languages resolves by the current culture.
				if (!String.IsNullOrEmpty(knownTaskNameLocalized) && nameLocalized.Equals(knownTaskNameLocalized, StringComparison.OrdinalIgnoreCase))
					return knownTaskName.ToString();
			}

			foreach (CultureInfo culture in GarvetroEngine.InstalledUICultures)
			{
				if (culture != currentUICulture)
				{
					foreach (KnownTaskName knownTaskName in Enum.GetValues(typeof(KnownTaskName)))
					{
						string knownTaskNameLocalized = ResourceHelper.GetEnumName(knownTaskName, culture);
						if (!String.IsNullOrEmpty(knownTaskNameLocalized) && nameLocalized.Equals(knownTaskNameLocalized, StringComparison.OrdinalIgnoreCase))
							return knownTaskName.ToString();
					}
				}
			}

			// Text matching no known name in any culture is kept as a custom task name.
			return nameLocalized;
		}
        /// <summary>
        /// converts uniform task name back into the name in the users language. If its not localized, its returned as is  
        /// </summary>
        public static string GetNameLocalizedFromUniformTaskName(string knownTaskName)
		{
			//if value is empty, do nothing and return it as is
			if (String.IsNullOrEmpty(knownTaskName))
			{
				return knownTaskName;
			}
			//Check, if value is enum 
			KnownTaskName knownTask;
			// Any stored name that parses as a KnownTaskName is treated as built-in and shown
			// through the resources. Other names are returned unchanged.
			bool IsSuccesfullyParsed = Enum.TryParse(knownTaskName, out knownTask);
			//if value is no enum, its a custom task, return plain
			if (!IsSuccesfullyParsed)
			{
				return knownTaskName;
			}
			//if its an enum, compare it to the culture and return the correct one in the users language
			string resourceString = $"KnownTaskName_{knownTask}";
			//if a resource with wrong name is passed to the resourcemanager, null is retured without an exception, which is wanted in this situation
			return Enums.ResourceManager.GetString(resourceString) ?? knownTaskName;
		}

		/// <summary>
		/// Gets the value of a property.
		/// </summary>
		/// <param name="propertyId">The property to get</param>
		public object GetValue(TaskItemPropertyId propertyId)
		{
			return TaskItemPropertyDescriptor.GetPropertyDescriptor(propertyId).GetValue(this);
		}

		public bool IsDue()
		{
			if (_valueData.State == TaskState.Done) return false;
			// A task is due when its due date falls between today and seven days ahead, both
			// inclusive. With today being the 10th, due dates from the 10th to the 17th count, and
			// the 18th does not. A null due date makes both comparisons false, so a task without a
			// due date is never due, and a done task never is either.
			return DueDate >= DateTime.Today && DueDate < DateTime.Today.AddDays(8);
		}

		public bool IsKnownTask()
		{
			foreach (object value in Enum.GetValues(typeof(KnownTaskName)))
			{
				// Ordinal and case-sensitive, so only the exact uniform enum name counts as a
				// known task.
				if (value.ToString().Equals(_valueData.Name, StringComparison.Ordinal)) return true;
			}
			return false;
		}

		public bool IsOverdue()
		{
			if (_valueData.State == TaskState.Done) return false;
			// A null due date compares as false, so a task without a due date is never overdue. A
			// done task is never overdue, however old its due date.
			return DueDate < DateTime.Today;
		}

		internal override void ReleaseEvents()
		{
			// Drops all subscribers of both events.
			PropertyChanged = null;
			_entityPropertyChanged = null;
		}

		/// <summary>
		/// This method is required to update tasks that are shown in the GUI. The GUI
		/// usually holds a reference to the original task, but the original task's
		/// _valueData field must be replaced by the new set of values.
		/// </summary>
		/// <param name="editItem">A task that contains the new set of values.</param>
		/// <param name="change">Indicates whether the task values have changed by the update.</param>
		public void ReplaceContentByEditItem(TaskItem editItem, out bool change)
		{
			change = false;

			// Validation runs before anything is replaced, so a rejected name leaves this task
			// untouched.
			Validate(editItem._valueData.Name);

			//Make sure one of the fields must be changed.
			var changes = new List<TaskItemPropertyDescriptor>(_valueData.GetChanges(editItem._valueData));

			change = changes.Any();
			if (change)
			{
				// The whole value set is replaced by a clone owned by this task, so the GUI keeps
				// its reference to the same object. Events carry no old value, because the old
				// data is gone.
				this._valueData = editItem._valueData.Clone(this);
				//Report the changes via the PropertyChanged event.
				foreach (TaskItemPropertyDescriptor property in changes)
				{
					OnPropertyChanged(property, null);
				}
			}
		}

		/// <summary>
		/// Sets the value of a property.
		/// </summary>
		/// <param name="propertyId">The property to set</param>
		/// <param name="value">The value to set the property to</param>
		public void SetValue(TaskItemPropertyId propertyId, object value)
		{
			TaskItemPropertyDescriptor.GetPropertyDescriptor(propertyId).SetValue(this, value);
		}

		private void OnPropertyChanged(PropertyChangedEventArgs<TaskItem> e, bool track)
		{
			// Only tracked changes update the modification info and are recorded. This also
			// happens while notifications are suspended, because the suspension check comes
			// afterwards.
			if (track)
			{
				UpdateModificationInfo(true);

				TrackModification(e);
			}

			if (IsPropertyChangeNotificationSuspended) return;

			// Both the public and the interface event are raised through Environment.SendEvent
			// rather than directly.
			if (PropertyChanged != null)
				Environment.SendEvent((d) => { PropertyChanged(this, e); });
			if (_entityPropertyChanged != null)
				Environment.SendEvent((d) => { _entityPropertyChanged(this, e); });
		}

		private void OnPropertyChanged(TaskItemPropertyDescriptor property, object oldValue)
		{
			OnPropertyChanged(property, oldValue, null, null, true);
		}

		private void OnPropertyChanged(TaskItemPropertyDescriptor property, object oldValue, ICollectionChangedEventArgs collectionChangedTrigger, IPropertyChangedEventArgs propertyChangedTrigger, bool track)
		{
			OnPropertyChanged(new PropertyChangedEventArgs<TaskItem>(property, oldValue, collectionChangedTrigger, propertyChangedTrigger), track);
		}

		internal void UpdateMultiUserChanges(IEnumerable<PropertyValuePair<TaskItem>> propertyValues)
		{
			foreach (var propertyValuePair in propertyValues)
			{
				var property = (TaskItemPropertyDescriptor)propertyValuePair.Property;

				// The id is never taken from another user's changes.
				if (property == TaskItemPropertyDescriptor.Id) continue;

				var tableFieldDescriptor = property.CorrespondingTableFieldDescriptor;

				// Properties without a table field go through their normal setter, which raises
				// its own event. The others get the raw database value, and the event is raised
				// here with the value captured beforehand.
				if (tableFieldDescriptor == null)
				{
					property.SetValue(this, propertyValuePair.Value);

					continue;
				}

				// The old value must be read before SetValueFromDb overwrites it.
				var oldValue = GetValue(property.PropertyId);

				tableFieldDescriptor.SetValueFromDb(this, propertyValuePair.Value);

				OnPropertyChanged(property, oldValue);
			}
		}

		private void Validate(string name)
		{
			if (!IsBound) return;

			if (!ValidateFieldValues(name))
				throw new ConstraintException("Task name must not be empty.");
		}

		private bool ValidateFieldValues(string name)
		{
			if (String.IsNullOrEmpty(name)) return false;

			return true;
		}

		internal IEnumerable<(PropertyValuePair<TaskItem> Pair, bool Result)> WillUpdateMultiUserChanges(IEnumerable<PropertyValuePair<TaskItem>> propertyValues)
		{
			foreach (var propertyValuePair in propertyValues)
			{
				var property = (TaskItemPropertyDescriptor)propertyValuePair.Property;

				if (property == TaskItemPropertyDescriptor.Id) continue;

				var tableFieldDescriptor = (TaskItemTableFieldDescriptor)property.CorrespondingTableFieldDescriptor;

				if (tableFieldDescriptor == null)
				{
					// This mirrors UpdateMultiUserChanges: it reports per pair whether applying it
					// would change the task, without changing anything. The id is skipped in the
					// same way.
					yield return (propertyValuePair, property.WillUpdate(this, propertyValuePair.Value));

					continue;
				}

				yield return (propertyValuePair, tableFieldDescriptor.WillUpdate(this, propertyValuePair.Value));
			}
		}

		#region IGarvetroEntity

		private event EventHandler _entityPropertyChanged;

		void IGarvetroEntity.EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger)
		{
			// An entity link change raises an event but is not tracked, so it does not alter the
			// modification info.
			OnPropertyChanged(TaskItemPropertyDescriptor.EntityLinks, null, trigger, null, false);
		}

		#endregion

		#region IComparable

		int IComparable.CompareTo(object obj)
		{
			if (obj is TaskItem task) return CompareTo(task);

			var other = obj as IGarvetroEntity;
			// For non-task objects the order falls back to the general entity compare value.
			return GetEntityCompareValue(this).CompareTo(GetEntityCompareValue(other));
		}

		#endregion

		#region IDetachable

		bool IDetachable.IsDetached()
		{
			// A task without a reference is not detached.
			return ((IDetachable)this.Reference)?.IsDetached() ?? false;
		}

		#endregion

		#region IProjectEntity<Task> Members

		GarvetroEntityCollection<TaskItem> IProjectEntity<TaskItem>.ProjectCollection
		{
			get { return this.Project.Tasks; }
		}

		#endregion
		#region IReferenceSubEntity

		/// <summary>
		/// A task reports index 0 within its reference.
		/// </summary>
		int IReferenceSubEntity.Index
		{
			get { return 0; }
		}

		#endregion

		#region IReferenceSubEntity<TaskItem> Members

		GarvetroEntityCollection<TaskItem> IReferenceSubEntity<TaskItem>.ReferenceSubCollection
		{
			get { return this.Reference.Tasks; }
		}

		#endregion

		#region IResortAfterItemChange<TaskItem> Members

		bool IResortAfterItemChange<TaskItem>.SuppressResort(PropertyChangedEventArgs<TaskItem> e)
		{
			TaskItemPropertyDescriptor descriptor = e.Property as TaskItemPropertyDescriptor;

			if (descriptor == null) return false;

			//Don't resort the task after an entity link has changed, as the user usually wants to keep her place.
			if (descriptor.PropertyId == TaskItemPropertyId.EntityLinks) return true;

			return false;
		}

		#endregion

		#region DataContract serialization properties

		[GarvetroDataMember, BreezeDataMember(Name = "AssignedOn")]
		private DateTime? DataContractAssignedOn
		{
			get { return _valueData.AssignedOn; }
			set { _valueData.AssignedOn = value; }
		}

		[GarvetroDataMember, BreezeDataMember(Name = "AssignedTo")]
		private string DataContractAssignedTo
		{
			get { return _valueData.AssignedTo; }
			set { _valueData.AssignedTo = value; }
		}

		[GarvetroDataMember]
		private DateTime? DataContractDueDate
		{
			get { return _valueData.DueDate; }
			set { _valueData.DueDate = value; }
		}

		[GarvetroDataMember]
		private TaskImportance DataContractImportance
		{
			get { return _valueData.Importance; }
			set { _valueData.Importance = value; }
		}

		[BreezeDataMember(Name = "Importance")]
		private string DataContractImportanceBreeze
		{
			get { return _valueData.Importance.ToString(); }
			set
			{
				// An empty string leaves the importance unchanged, while an unknown name throws.
				if (String.IsNullOrEmpty(value)) return;

				TaskImportance importance;
				if (!Enum.TryParse(value, out importance)) throw new ArgumentException(StringUtility.FormatString("Illegal value for TaskItem.Importance: {0}", value));
				_valueData.Importance = importance;
			}
		}

		[GarvetroDataMember]
		private string DataContractName
		{
			get { return _valueData.Name; }
			set
			{
				// Deserialized names are cleaned but not converted or validated, so the stored
				// uniform form is kept as read.
				value = TaskItemPropertyDescriptor.Name.Clean(value);
				_valueData.Name = value;
			}
		}

		[GarvetroDataMember]
		private string DataContractNotes
		{
			get { return _valueData.Notes; }
			set
			{
				value = TaskItemPropertyDescriptor.Notes.Clean(value);
				_valueData.Notes = value;
			}
		}

		[GarvetroDataMember(Breeze = false)]
		private Reference DataContractReference
		{
			get { return _reference; }
			set
			{
				_reference = value;
			}
		}

		[DesktopCloudDataMember(Name = "Reference")]
		[BreezeDataMember(Name = "ReferenceId")]
		private Guid? DataContractReferenceId
		{
			get
			{
				var projectType = this.Project.ProjectType;
				if (_reference == null) return null;
				return _reference.Id;
			}
			set {

				var projectType = this.Project.ProjectType;

				// A missing id leaves the current reference as it is.
				if (!value.HasValue) return;
				Reference reference = this.Project.References.FindId(value.Value);
				// The referenced entry must already be in the project when the task is read;
				// otherwise loading stops with an inconsistency exception.
				if (reference == null) throw new ProjectDatabaseInconsistencyException(String.Format("Inconsistency found when deserializing a task item. Reference with ID {0} was not found in project.", value.Value));
				_reference = reference;
			}
		}

		[BreezeDataMember]
		private bool? DataContractResetDueDate
		{
			get
			{
				if (_valueData.DueDate == null) return false;
				// DateTime.MinValue as the stored due date signals that the due date is reset; a
				// null date yields false.
				return _valueData.DueDate == DateTime.MinValue;
			}
			// Incoming values are ignored; this member only exists on output.
			set { }
		}

		[GarvetroDataMember]
		private TaskState DataContractState
		{
			get { return _valueData.State; }
			set { _valueData.State = value; }
		}

		[BreezeDataMember(Name = "State")]
		private string DataContractStateBreeze
		{
			get { return _valueData.State.ToString(); }
			set
			{
				// An empty string leaves the state unchanged, while an unknown name throws.
				if (String.IsNullOrEmpty(value)) return;

				TaskState state;
				if (!Enum.TryParse(value, out state)) throw new ArgumentException(StringUtility.FormatString("Illegal value for TaskItem.State: {0}", value));
				_valueData.State = state;
			}
		}

		#endregion
	}
}
