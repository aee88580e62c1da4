using System;
using System.Runtime.Serialization;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A mark (highlight, note) on the document of an electronic location.</summary>
	[DataContract]
	public sealed partial class Annotation : GarvetroEntity<Annotation, AnnotationPropertyDescriptor, AnnotationPropertyId>
	{
		/// <summary>
		/// All stored values live in one object, so a clone copies them in a single step.
		/// </summary>
		internal AnnotationData _valueData = new AnnotationData();

		#region Constructors

		public Annotation(Project project) : base(project) { }

		internal Annotation(Project project, Guid id, bool createNewId) : base(project, id, createNewId) { }

		/// <summary>
		/// The template's data is cloned, so later edits to either object do not reach the other.
		/// </summary>
		internal Annotation(Project project, Annotation template, GarvetroEntityCloneOptions options) : base(project, template, options) => _valueData = template._valueData.Clone();

		#endregion

		#region Properties

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, AnnotationPropertyDescriptor.Notes);
		}

		public override string FullName => Notes;

		/// <summary>
		/// True only while the project's AllAnnotations holds this annotation. A newly created one
		/// is not bound until it is added there.
		/// </summary>
		public override bool IsBound => Project != null && Project.AllAnnotations.Contains(this);
		#endregion

		internal Location _location;

		public Annotation(Location location) : this(location.Project)
		{
			_location = location;
		}

		public Location Location => _location;

		public bool Visible
		{
			get => _valueData.Visible;
			set => Set(ref _valueData.Visible, value, AnnotationPropertyDescriptor.Visible);
		}
	}

	/// <summary>The stored values of a <see cref="Annotation"/>.</summary>
	[Serializable]
	internal sealed class AnnotationData
	{
		public string Notes = string.Empty;
		/// <summary>
		/// A new annotation is visible and has empty notes.
		/// </summary>
		public bool Visible = true;

		/// <summary>
		/// A shallow copy. The fields are a string and a bool.
		/// </summary>
		public AnnotationData Clone() => (AnnotationData)MemberwiseClone();
	}
}
