using System;
using System.Runtime.Serialization;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	/// <summary>A journal or newspaper of a project; periodicals with the same name but different ISSN differ.</summary>
	[DataContract]
	public sealed partial class Periodical : GarvetroKeyedEntity<Periodical, PeriodicalPropertyDescriptor, PeriodicalPropertyId>
	{
		internal PeriodicalData _valueData = new PeriodicalData();

		#region Constructors

		public Periodical(Project project) : base(project) { }

		/// <summary>An entity with a known id whose values are filled in afterwards (loading; <paramref name="loadData"/> is false there).</summary>
		internal Periodical(Project project, Guid id, bool loadData) : base(project, id, false) { }

		/// <summary>
		/// A shallow copy is enough because every field of PeriodicalData is an immutable string.
		/// </summary>
		internal Periodical(Project project, Periodical template, GarvetroEntityCloneOptions options) : base(project, template, options) => _valueData = template._valueData.Clone();

		#endregion

		#region Properties

		public string Name
		{
			get => _valueData.Name;
			set => Set(ref _valueData.Name, value, PeriodicalPropertyDescriptor.Name);
		}

		public string Issn
		{
			get => _valueData.Issn;
			set => Set(ref _valueData.Issn, value, PeriodicalPropertyDescriptor.Issn);
		}

		public string StandardAbbreviation
		{
			get => _valueData.StandardAbbreviation;
			set => Set(ref _valueData.StandardAbbreviation, value, PeriodicalPropertyDescriptor.StandardAbbreviation);
		}

		public string UserAbbreviation1
		{
			get => _valueData.UserAbbreviation1;
			set => Set(ref _valueData.UserAbbreviation1, value, PeriodicalPropertyDescriptor.UserAbbreviation1);
		}

		public string UserAbbreviation2
		{
			get => _valueData.UserAbbreviation2;
			set => Set(ref _valueData.UserAbbreviation2, value, PeriodicalPropertyDescriptor.UserAbbreviation2);
		}

		public string Notes
		{
			get => _valueData.Notes;
			set => Set(ref _valueData.Notes, value, PeriodicalPropertyDescriptor.Notes);
		}

		/// <summary>
		/// Example: "Acta" with ISSN "1234-5678" → "Acta [1234-5678]". Without an ISSN the key is
		/// the name alone, so periodicals with the same name and no ISSN share a key.
		/// </summary>
		public override string Key => string.IsNullOrEmpty(Issn) ? Name : Name + " [" + Issn + "]";

		public override string FullName => Name;

		/// <summary>
		/// Bound only once it is in Project.Periodicals, not merely by having a project.
		/// </summary>
		public override bool IsBound => Project != null && Project.Periodicals.Contains(this);
		#endregion

		public Periodical(Project project, string name) : this(project)
		{
			// Set on the field directly, so the constructor raises no change event.
			_valueData.Name = PeriodicalPropertyDescriptor.Name.Clean(name);
		}

		/// <summary>The standard abbreviation, or the name where there is none.</summary>
		public string StandardAbbreviationAuto => string.IsNullOrEmpty(StandardAbbreviation) ? Name : StandardAbbreviation;
	}

	/// <summary>The stored values of a <see cref="Periodical"/>.</summary>
	[Serializable]
	internal sealed class PeriodicalData
	{
		public string Name = string.Empty;
		public string Issn = string.Empty;
		public string StandardAbbreviation = string.Empty;
		public string UserAbbreviation1 = string.Empty;
		public string UserAbbreviation2 = string.Empty;
		public string Notes = string.Empty;

		public PeriodicalData Clone() => (PeriodicalData)MemberwiseClone();
	}
}
