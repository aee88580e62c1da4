using System;
using System.Runtime.Serialization;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>Where a reference can be found: a library (with call number) or an electronic address.</summary>
	[DataContract]
	public sealed partial class Location : GarvetroEntity<Location, LocationPropertyDescriptor, LocationPropertyId>, IHasLinkedResource
	{
		internal LocationData _valueData = new LocationData();

		#region Constructors

		public Location(Project project) : this(project, Guid.Empty, true) { }

		internal Location(Project project, Guid id, bool createNewId) : base(project, id, createNewId)
		{
			// Every constructor chains to this one, so _annotations is never null.
			_annotations = new LocationAnnotationCollection(this);
		}

		internal Location(Project project, Location template, GarvetroEntityCloneOptions options) : this(project, template.Id, options.CreateNewId)
		{
			// The values are copied shallowly, and Address is replaced on the next line so that
			// the copy does not hold the template's object.
			_valueData = template._valueData.Clone();
			_valueData.Address = template.Address?.CloneFor(options.LinkedResourceCloneOption, project);
			// A template without a library gives a copy without one.
			_library = template._library == null ? null : (Library)ClonePool.Instance.Clone(template._library, project, options, true);
			// Without UpdateCreationAndModificationInfo the copy keeps the template's creation and
			// modification info.
			if (!options.UpdateCreationAndModificationInfo) CloneCreationAndModificationInfo(template);
		}
		#endregion

		#region Properties

		public string CallNumber
		{
			get => _valueData.CallNumber;
			set => Set(ref _valueData.CallNumber, value, LocationPropertyDescriptor.CallNumber);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, LocationPropertyDescriptor.Notes);
		}

		/// <summary>
		/// Example: no address, library "City Library", call number "A 12" → "City Library A 12".
		/// With an empty call number, Trim removes the trailing space → "City Library". With an
		/// address, only the address text is used.
		/// </summary>
		public override string FullName => LinkedResource.IsNullOrEmpty(Address) ? (Library == null ? CallNumber : (Library.FullName + " " + CallNumber).Trim()) : Address.ToString();

		public override bool IsBound => Project != null && Project.AllLocations.Contains(this);
		#endregion

		/// <summary>
		/// Set by the Locations collection of a reference when the location is added (see
		/// Reference.BeginInitialize), and by the constructor below.
		/// </summary>
		internal Reference _reference;
		internal Library _library;
		internal LocationAnnotationCollection _annotations;

		/// <summary>A location of <paramref name="reference"/> (added to it when added to its <see cref="Reference.Locations"/>).</summary>
		public Location(Reference reference, LocationType locationType, string address, string callNumber) : this(reference.Project)
		{
			_reference = reference;
			_valueData.LocationType = locationType;
			// The address is stored as given; only the call number is cleaned.
			_valueData.Address = address;
			_valueData.CallNumber = LocationPropertyDescriptor.CallNumber.Clean(callNumber);
		}

		public Reference Reference => _reference;

		public LocationAnnotationCollection Annotations => _annotations;

		public LocationType LocationType
		{
			get => _valueData.LocationType;
			set => Set(ref _valueData.LocationType, value, LocationPropertyDescriptor.LocationType);
		}

		/// <summary>The file or web address of an electronic location.</summary>
		public LinkedResource Address
		{
			get => LinkedResource.WithParent(_valueData.Address, this);
			set => Set(ref _valueData.Address, value, LocationPropertyDescriptor.Address);
		}

		public Library Library
		{
			get => _library;
			set
			{
				// The same library again returns without an event.
				if (ReferenceEquals(_library, value)) return;
				// A library of another project is refused before anything changes.
				if (value != null && !ReferenceEquals(value.Project, Project)) throw new ArgumentException("The library belongs to another project.", nameof(value));
				// An unbound library first joins the project, so the location never points to a
				// library outside it.
				if (value != null && !value.IsBound) Project.AddKeyedEntity(value);
				var oldValue = _library;
				_library = value;
				// Listeners get the old library; the new one is read from the property.
				OnPropertyChanged(LocationPropertyDescriptor.Library, oldValue);
			}
		}
	}

	/// <summary>The stored values of a <see cref="Location"/>.</summary>
	[Serializable]
	internal sealed class LocationData
	{
		public string CallNumber = string.Empty;
		public string Notes = string.Empty;
		public LocationType LocationType;
		public LinkedResource Address;
		public PreviewBehaviour PreviewBehaviour;

		public LocationData Clone() => (LocationData)MemberwiseClone();
	}
}
