using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>The stored values of a <see cref="TaskItem"/>.</summary>
	[Serializable]
	internal sealed class TaskItemData : EntityRowData<TaskItem, TaskItemData, TaskItemPropertyDescriptor, TaskItemPropertyId>
	{
		/// <summary>
		/// A null AssignedOn means not assigned.
		/// </summary>
		public DateTime? AssignedOn;
		public string AssignedTo = string.Empty;
		public DateTime? DueDate;
		public TaskImportance Importance;
		public string Name = string.Empty;
		public string Notes = string.Empty;
		public TaskState State;
		/// <summary>
		/// This value has no property id or descriptor, so it is never reached through the
		/// descriptors.
		/// </summary>
		public string ReservedData = string.Empty;

		internal TaskItemData(TaskItem owner) : base(owner) { }
	}
}

namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>
	/// There is one id per descriptor. The members are in alphabetical order, so inserting one
	/// shifts the numbers of every member after it.
	/// </summary>
	public enum TaskItemPropertyId
	{
		AssignedOn,
		AssignedTo,
		CreatedOn,
		DueDate,
		EntityLinks,
		Id,
		Importance,
		Name,
		Notes,
		Reference,
		State
	}

	public sealed class TaskItemPropertyDescriptor : GarvetroPropertyDescriptor<TaskItem, TaskItemPropertyId, TaskItemPropertyDescriptor>
	{
		/// <summary>
		/// The setter unboxes to DateTime, so setting null through this descriptor throws.
		/// DueDate's setter accepts null.
		/// </summary>
		public static readonly TaskItemPropertyDescriptor AssignedOn = new TaskItemPropertyDescriptor(TaskItemPropertyId.AssignedOn, e => e.AssignedOn, (e, v) => e.AssignedOn = (DateTime)v);
		public static readonly TaskItemPropertyDescriptor AssignedTo = new TaskItemPropertyDescriptor(TaskItemPropertyId.AssignedTo, e => e.AssignedTo, (e, v) => e.AssignedTo = (string)v);
		public static readonly TaskItemPropertyDescriptor DueDate = new TaskItemPropertyDescriptor(TaskItemPropertyId.DueDate, e => e.DueDate, (e, v) => e.DueDate = (DateTime?)v);
		public static readonly TaskItemPropertyDescriptor Importance = new TaskItemPropertyDescriptor(TaskItemPropertyId.Importance, e => e.Importance, (e, v) => e.Importance = (TaskImportance)v);
		public static readonly TaskItemPropertyDescriptor Name = new TaskItemPropertyDescriptor(TaskItemPropertyId.Name, e => e.Name, (e, v) => e.Name = (string)v);
		/// <summary>
		/// The trailing true marks Notes as multi-line.
		/// </summary>
		public static readonly TaskItemPropertyDescriptor Notes = new TaskItemPropertyDescriptor(TaskItemPropertyId.Notes, e => e.Notes, (e, v) => e.Notes = (string)v, true);
		public static readonly TaskItemPropertyDescriptor State = new TaskItemPropertyDescriptor(TaskItemPropertyId.State, e => e.State, (e, v) => e.State = (TaskState)v);
		/// <summary>
		/// Reference, CreatedOn, Id and EntityLinks have no setter and are read-only through their
		/// descriptors.
		/// </summary>
		public static readonly TaskItemPropertyDescriptor Reference = new TaskItemPropertyDescriptor(TaskItemPropertyId.Reference, e => e.Reference, null);
		public static readonly TaskItemPropertyDescriptor CreatedOn = new TaskItemPropertyDescriptor(TaskItemPropertyId.CreatedOn, e => e.CreatedOn, null);
		public static readonly TaskItemPropertyDescriptor Id = new TaskItemPropertyDescriptor(TaskItemPropertyId.Id, e => e.Id, null);
		/// <summary>
		/// ToList hands out a new list, so callers get a copy taken at the time of the call.
		/// </summary>
		public static readonly TaskItemPropertyDescriptor EntityLinks = new TaskItemPropertyDescriptor(TaskItemPropertyId.EntityLinks, e => e.EntityLinks.ToList(), null);

		// Due date is stored in UTC in projects loaded as UTC, the enums as their numbers: those go past the setters.
		static TaskItemPropertyDescriptor()
		{
			DueDate.CorrespondingTableFieldDescriptor = TaskItemTableFieldDescriptor.DueDate;
			Importance.CorrespondingTableFieldDescriptor = TaskItemTableFieldDescriptor.Importance;
			State.CorrespondingTableFieldDescriptor = TaskItemTableFieldDescriptor.State;
		}

		TaskItemPropertyDescriptor(TaskItemPropertyId id, Func<TaskItem, object> getter, Action<TaskItem, object> setter, bool multiLine = false) : base(id, getter, setter, multiLine) { }
	}

	/// <summary>The columns of the TaskItem table whose stored form differs from the property's value.</summary>
	public sealed class TaskItemTableFieldDescriptor : EntityTableFieldDescriptor<TaskItem>
	{
		/// <summary>
		/// This reads and writes the raw field, so a UTC value is passed on as stored and never
		/// through the DueDate property.
		/// </summary>
		public static readonly TaskItemTableFieldDescriptor DueDate = new TaskItemTableFieldDescriptor("DueDate", e => e._valueData.DueDate, (e, v) => e._valueData.DueDate = (DateTime?)v);
		/// <summary>
		/// The stored value must be a boxed int. Any other numeric type throws on unboxing. A
		/// number that is not a member of TaskImportance is still kept.
		/// </summary>
		public static readonly TaskItemTableFieldDescriptor Importance = new TaskItemTableFieldDescriptor("Importance", e => (int)e._valueData.Importance, (e, v) => e._valueData.Importance = (TaskImportance)(int)v);
		public static readonly TaskItemTableFieldDescriptor State = new TaskItemTableFieldDescriptor("State", e => (int)e._valueData.State, (e, v) => e._valueData.State = (TaskState)(int)v);

		/// <summary>
		/// All of these columns belong to the TaskItem table, and the name given is the column
		/// name.
		/// </summary>
		TaskItemTableFieldDescriptor(string fieldName, Func<TaskItem, object> getStored, Action<TaskItem, object> setStored) : base(TableDescriptor.TaskItem, fieldName, getStored, setStored) { }
	}
}
