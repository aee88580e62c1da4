using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>Describes one property of an entity type.</summary>
	public interface IGarvetroPropertyDescriptor : IPropertyDescriptor
	{
		/// <summary>The property's name (same as <see cref="IPropertyDescriptor.PropertyName"/>).</summary>
		string Name { get; }
		Type EntityType { get; }
		object GetValue(object entity);
	}

	/// <summary>The descriptor of one property of <typeparamref name="TEntity"/>, whatever enum identifies it.</summary>
	public abstract partial class GarvetroPropertyDescriptor<TEntity> : IGarvetroPropertyDescriptor
	{
		public abstract Enum PropertyEnum { get; }
		public abstract string PropertyName { get; }
		public string Name => PropertyName;
		public Type EntityType => typeof(TEntity);
		/// <summary>False for read-only properties (ids, lists, derived values).</summary>
		public abstract bool CanSetValue { get; }
		public abstract object GetValue(TEntity entity);
		public abstract void SetValue(TEntity entity, object value);
		object IGarvetroPropertyDescriptor.GetValue(object entity) => GetValue((TEntity)entity);
	}

	/// <summary>Finds the property descriptors of the entity types.</summary>
	public static class GarvetroPropertyDescriptor
	{
		static readonly Dictionary<Type, List<IGarvetroPropertyDescriptor>> _byEntityType = new Dictionary<Type, List<IGarvetroPropertyDescriptor>>();

		internal static void Register(IGarvetroPropertyDescriptor descriptor)
		{
			lock (_byEntityType)
			{
				if (!_byEntityType.TryGetValue(descriptor.EntityType, out var list)) _byEntityType[descriptor.EntityType] = list = new List<IGarvetroPropertyDescriptor>();
				list.Add(descriptor);
			}
		}

		/// <summary>The descriptors of all properties of the entity type.</summary>
		public static IEnumerable<IGarvetroPropertyDescriptor> GetPropertyDescriptors(Type entityType)
		{
			// The descriptors register when their class is first used ("PersonPropertyDescriptor" for Person).
			var descriptorType = typeof(GarvetroPropertyDescriptor).Assembly.GetType(typeof(GarvetroPropertyDescriptor).Namespace + "." + entityType.Name + "PropertyDescriptor");
			if (descriptorType != null) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(descriptorType.TypeHandle);
			lock (_byEntityType) return _byEntityType.TryGetValue(entityType, out var list) ? list.ToList() : new List<IGarvetroPropertyDescriptor>();
		}

		/// <summary>The descriptor of a property, by the entity and the property's name; null if there is none.</summary>
		public static IGarvetroPropertyDescriptor GetPropertyDescriptor(GarvetroEntityId entityId, string propertyId)
		{
			var entityType = typeof(Project).Assembly.GetType(typeof(Project).Namespace + "." + entityId);
			if (entityType == null) return null;
			return GetPropertyDescriptors(entityType).FirstOrDefault(descriptor => string.Equals(descriptor.PropertyName, propertyId, StringComparison.Ordinal));
		}

		/// <summary>The entity type of a JSON entity type name ("Reference:#ZenlaNia.Garvetro" or "Reference").</summary>
		public static Type GetTypeFromJsonEntityTypeName(string entityTypeName)
		{
			if (string.IsNullOrEmpty(entityTypeName)) throw new ArgumentNullException(nameof(entityTypeName));
			var parts = entityTypeName.Split(new[] { ":#" }, StringSplitOptions.None);
			var ns = parts.Length > 1 ? parts[1] : typeof(Project).Namespace;
			return typeof(Project).Assembly.GetType(ns + "." + parts[0]) ?? throw new ArgumentException("Unknown entity type: " + entityTypeName, nameof(entityTypeName));
		}
	}

	/// <summary>
	/// The descriptor of one property of <typeparamref name="TEntity"/>, identified by a member of <typeparamref name="TId"/>:
	/// reads and writes the value, cleans text input and compares entities by the property.
	/// Each entity type has one subclass holding a static instance per property.
	/// </summary>
	public abstract partial class GarvetroPropertyDescriptor<TEntity, TId> : GarvetroPropertyDescriptor<TEntity>, IComparer<TEntity>
		where TEntity : class
		where TId : struct, Enum
	{
		static readonly Dictionary<TId, GarvetroPropertyDescriptor<TEntity, TId>> _byId = new Dictionary<TId, GarvetroPropertyDescriptor<TEntity, TId>>();
		readonly Func<TEntity, object> _getter;
		readonly Action<TEntity, object> _setter;

		/// <param name="multiLine">Keep line breaks and tabs when cleaning text.</param>
		protected GarvetroPropertyDescriptor(TId propertyId, Func<TEntity, object> getter, Action<TEntity, object> setter, bool multiLine = false)
		{
			PropertyId = propertyId;
			_getter = getter;
			_setter = setter;
			IsMultiLine = multiLine;
			lock (_byId) _byId[propertyId] = this;
			GarvetroPropertyDescriptor.Register(this);
		}

		public TId PropertyId { get; }
		public override Enum PropertyEnum => PropertyId;
		public override string PropertyName => PropertyId.ToString();
		public bool IsMultiLine { get; }
		public bool IsReadOnly => _setter == null;
		public override bool CanSetValue => _setter != null;

		/// <summary>All descriptors of the entity type registered so far.</summary>
		protected static IEnumerable<GarvetroPropertyDescriptor<TEntity, TId>> AllDescriptors
		{
			get { lock (_byId) return _byId.Values.ToList(); }
		}

		protected static GarvetroPropertyDescriptor<TEntity, TId> Find(TId propertyId)
		{
			lock (_byId) return _byId.TryGetValue(propertyId, out var descriptor) ? descriptor : null;
		}

		protected static GarvetroPropertyDescriptor<TEntity, TId> Find(string propertyName)
		{
			return Enum.TryParse(propertyName, false, out TId id) ? Find(id) : null;
		}

		/// <summary>
		/// Makes text input storable: null becomes empty, surrounding white space goes, and control characters are
		/// dropped (line breaks and tabs are kept in multi-line properties).
		/// </summary>
		public string Clean(string value)
		{
			if (string.IsNullOrEmpty(value)) return string.Empty;
			var builder = new StringBuilder(value.Length);
			foreach (var c in value)
			{
				if (char.IsControl(c) && !(IsMultiLine && (c == '\r' || c == '\n' || c == '\t')))
				{
					if (c == '\t' || c == '\r' || c == '\n') builder.Append(' ');
					continue;
				}
				builder.Append(c);
			}
			return builder.ToString().Trim();
		}

		public override object GetValue(TEntity entity) => _getter(entity);

		public string GetValueAsString(TEntity entity)
		{
			var value = _getter(entity);
			if (value is string text) return text;
			if (value is System.Collections.IEnumerable list) return string.Join("; ", list.Cast<object>().Select(item => item?.ToString()));
			return value?.ToString() ?? string.Empty;
		}

		public override void SetValue(TEntity entity, object value)
		{
			if (_setter == null) throw new NotSupportedException($"{typeof(TEntity).Name}.{PropertyName} is read-only.");
			_setter(entity, ConvertValue(entity, value));
		}

		/// <summary>True if setting <paramref name="value"/> would change the entity.</summary>
		public bool WillUpdate(TEntity entity, object value) => !ValuesEqual(_getter(entity), ConvertValue(entity, value));

		/// <summary>
		/// A value given as text (as another user's change comes in a multi-user diff) in the type of the entity's property:
		/// an enum, number, date, Guid, or the project's entity of the id; empty text is null (a value type's default).
		/// Other values, and text for properties that take text themselves (page ranges, addresses), stay as they are.
		/// </summary>
		object ConvertValue(TEntity entity, object value)
		{
			if (!(value is string text)) return value;
			var type = typeof(TEntity).GetProperty(PropertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.PropertyType;
			if (type == null || type == typeof(string) || type == typeof(object)) return value;
			var underlying = Nullable.GetUnderlyingType(type) ?? type;
			if (text.Length == 0) return type.IsValueType && underlying == type ? Activator.CreateInstance(type) : null;
			if (underlying.IsEnum) return Enum.Parse(underlying, text, true);
			if (typeof(IGarvetroEntity).IsAssignableFrom(underlying) || typeof(GarvetroEntity).IsAssignableFrom(underlying))
			{
				var project = (entity as GarvetroEntity)?.Project;
				var id = text.Split(':').Select(part => Guid.TryParse(part, out var parsed) ? parsed : Guid.Empty).FirstOrDefault(parsed => parsed != Guid.Empty);
				return project == null || id == Guid.Empty ? null : (object)project.FindId(id) ?? project.AllCategories.FindId(id);
			}
			if (underlying == typeof(Guid)) return Guid.Parse(text);
			if (underlying == typeof(DateTime)) return DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
			if (typeof(IConvertible).IsAssignableFrom(underlying)) return Convert.ChangeType(text, underlying, System.Globalization.CultureInfo.InvariantCulture);
			return value;
		}

		/// <summary>Orders two entities by this property (text ignoring case in the current culture; empty values last).</summary>
		public int Compare(TEntity x, TEntity y)
		{
			if (ReferenceEquals(x, y)) return 0;
			if (x == null) return 1;
			if (y == null) return -1;
			var a = _getter(x);
			var b = _getter(y);
			if (a is string || b is string || a is System.Collections.IEnumerable || b is System.Collections.IEnumerable)
			{
				var sa = GetValueAsString(x);
				var sb = GetValueAsString(y);
				if (sa.Length == 0 || sb.Length == 0) return sb.Length.CompareTo(sa.Length);
				return string.Compare(sa, sb, StringComparison.CurrentCultureIgnoreCase);
			}
			if (a == null || b == null) return a == null ? (b == null ? 0 : 1) : -1;
			if (a is IComparable comparable) return comparable.CompareTo(b);
			return 0;
		}

		/// <summary>The properties whose values differ between two entities.</summary>
		protected static IEnumerable<GarvetroPropertyDescriptor<TEntity, TId>> GetChangedDescriptors(TEntity current, TEntity edited)
		{
			return AllDescriptors.Where(d => !ValuesEqual(d._getter(current), d._getter(edited)));
		}

		static bool ValuesEqual(object a, object b)
		{
			if (a is string sa && b is string sb) return string.Equals(sa, sb, StringComparison.Ordinal);
			if (a is System.Collections.IEnumerable ea && !(a is string) && b is System.Collections.IEnumerable eb && !(b is string))
				return ea.Cast<object>().SequenceEqual(eb.Cast<object>());
			return Equals(a, b);
		}

		internal static GarvetroPropertyDescriptor<TEntity, TId> Get(TId propertyId) => Find(propertyId);

		internal static GarvetroPropertyDescriptor<TEntity, TId> Get(string propertyName) => Find(propertyName);

		/// <summary>True for the entity's EntityLinks property (a change there does not move the entity in sorted lists).</summary>
		internal static bool IsEntityLinks(IPropertyDescriptor property) => property is GarvetroPropertyDescriptor<TEntity, TId> descriptor && descriptor.PropertyName == "EntityLinks";

		/// <summary>Takes over the writable values in which an edited copy differs; <paramref name="change"/> tells whether there were any.</summary>
		internal static void ReplaceContent(TEntity entity, TEntity editItem, out bool change)
		{
			var changes = GetChangedDescriptors(entity, editItem).Where(d => !d.IsReadOnly).ToList();
			change = changes.Any();
			foreach (var property in changes) property.SetValue(entity, property.GetValue(editItem));
		}

		/// <summary>Takes over the values that another user saved (multi-user projects).</summary>
		internal static void UpdateMultiUserChanges(TEntity entity, IEnumerable<Garvetro.Persistence.PropertyValuePair<TEntity>> propertyValues)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = (GarvetroPropertyDescriptor<TEntity, TId>)propertyValue.Property;
				if (property.CanSetValue) property.SetValue(entity, propertyValue.Value);
				// A keyword's or category's knowledge items are held by the knowledge items (their keywords, their categories).
				else if (entity is Keyword keyword && ReferenceEquals(property, KeywordPropertyDescriptor.KnowledgeItems)) keyword.Project.SetKnowledgeItemsOf(keyword, propertyValue.Value, item => item._keywords);
				else if (entity is Category category && ReferenceEquals(property, CategoryPropertyDescriptor.KnowledgeItems)) category.Project.SetKnowledgeItemsOf(category, propertyValue.Value, item => item._categories);
			}
		}

		/// <summary>
		/// Tells for each value of another user whether taking it over would change the entity. A value of a property that is
		/// not set as a value (the Id that names the entity, lists) is no value equal to the entity's: it counts as one to
		/// take over (the multi-user merge drops the others, and keeps an entity's Id pair with its changed values).
		/// </summary>
		internal static IEnumerable<(Garvetro.Persistence.PropertyValuePair<TEntity> Pair, bool Result)> WillUpdateMultiUserChanges(TEntity entity, IEnumerable<Garvetro.Persistence.PropertyValuePair<TEntity>> propertyValues)
		{
			return propertyValues.Select(propertyValue =>
			{
				var property = (GarvetroPropertyDescriptor<TEntity, TId>)propertyValue.Property;
				return (propertyValue, !property.CanSetValue || property.WillUpdate(entity, propertyValue.Value));
			}).ToList();
		}

		/// <summary>The value of an entity's EntityLinks property.</summary>
		protected static object EntityLinksOf(GarvetroEntity entity) => GarvetroEntity.GetEntityLinksValue(entity);

		/// <summary>The property's name: the key of the property in a change's original values, as the multi-user merge reads it.</summary>
		public override string ToString() => PropertyName;
	}

	/// <summary>
	/// The base of the descriptor class <typeparamref name="TSelf"/> of one entity type: finds that class's descriptors by id or name.
	/// </summary>
	public abstract class GarvetroPropertyDescriptor<TEntity, TId, TSelf> : GarvetroPropertyDescriptor<TEntity, TId>
		where TEntity : class
		where TId : struct, Enum
		where TSelf : GarvetroPropertyDescriptor<TEntity, TId, TSelf>
	{
		// The descriptors register when their class is first used.
		static GarvetroPropertyDescriptor() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TSelf).TypeHandle);

		protected GarvetroPropertyDescriptor(TId propertyId, Func<TEntity, object> getter, Action<TEntity, object> setter, bool multiLine = false) : base(propertyId, getter, setter, multiLine) { }

		public static TSelf GetPropertyDescriptor(TId propertyId) => (TSelf)Find(propertyId);

		public static bool TryGetPropertyDescriptor(string propertyName, out TSelf descriptor)
		{
			descriptor = (TSelf)Find(propertyName);
			return descriptor != null;
		}
	}
}
