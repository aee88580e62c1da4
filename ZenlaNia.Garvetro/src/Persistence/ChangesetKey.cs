/*
 * Groups changes by entity name, operation and the sequence of updated property names, and only
 * these three take part in equality and hashing. PrepareUpdateInfo and PrepareInsertInfo fill the
 * derived table, field and property collections for a key. These collections do not affect which
 * changes share a key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.Data;
using System.Diagnostics.CodeAnalysis;

using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	///		Identifies a group of changes that share entity, operation and updated properties.
	/// </summary>
	class ChangesetKey : IEquatable<ChangesetKey>
	{
		#region Properties

		public string EntityName
		{
			get;
			set;
		}

		public DbOperation Operation
		{
			get;
			set;
		}

		public IEnumerable<string> UpdatedPropertyNames
		{
			get;
			set;
		}

		public IEnumerable<TableDescriptor> DependentTables
		{
			get;
			set;
		}

		public IEnumerable<ITableFieldDescriptor> UpdatedFieldDescriptors
		{
			get;
			set;
		}

		public IEnumerable<IGarvetroPropertyDescriptor> UpdatedProperties
		{
			get;
			set;
		}

		public IEnumerable<IGarvetroPropertyDescriptor> UpdatedPropertyDescriptors
		{
			get;
			set;
		}

		#endregion

		#region Methods

		public override bool Equals(object obj)
		{
			if(obj is ChangesetKey key) return Equals(key);
			return false;
		}

		public bool Equals(ChangesetKey other)
		{
			if(other is null) return false;
			// Names compare ordinally. Property name lists must both be null or hold the same
			// names in the same order, so a null list never equals an empty one.
			return StringComparer.Ordinal.Compare(EntityName, other.EntityName) == 0 && Operation == other.Operation && (UpdatedPropertyNames is null && other.UpdatedPropertyNames is null || UpdatedPropertyNames != null && other.UpdatedPropertyNames != null && UpdatedPropertyNames.SequenceEqual(other.UpdatedPropertyNames));
		}

		public override int GetHashCode()
		{
			var entityNameHash = EntityName.GetHashCode();
			var operationHash = Operation.GetHashCode();
			var hashCodes = new List<int>();
			if (UpdatedPropertyNames != null && UpdatedPropertyNames.Any())
			{
				foreach (var propertyName in UpdatedPropertyNames)
				{
					hashCodes.Add(propertyName.GetHashCode());
				}
				// Sorting makes the hash ignore name order, so ["A","B"] and ["B","A"] hash alike
				// even though Equals tells them apart, which hashing allows.
				hashCodes.Sort();
			}

			// With property hashes h1 ≤ h2 this yields (7·251 + h1)·251 + h2, and with no names it
			// stays 7.
			var updatedPropertiesHash = 7;
			foreach (var hashCode in hashCodes)
			{
				updatedPropertiesHash *= 251;
				updatedPropertiesHash += hashCode;
			}

			return entityNameHash + operationHash + updatedPropertiesHash;
		}

		[SuppressMessage("Babel.NET", "B0006", Justification = "This is where the changeset keys are prepared. Thus, it is a factory method, just in its proper place.")]
		public void PrepareUpdateInfo(Tuple<IGarvetroPropertyDescriptor, ITableFieldDescriptor> idPropertyTableFieldTuple, IEnumerable<IGarvetroPropertyDescriptor> updatedProperties, Func<IGarvetroPropertyDescriptor, ITableFieldDescriptor> fieldDescriptorExtractor)
		{
			/* prepare the tables for the changeset aka who's going to be executed where */
			UpdatedProperties = updatedProperties;

			// The query is lazy, so GetDependentTable runs on every enumeration; properties
			// without a dependent table are dropped.
			DependentTables = UpdatedProperties.Select(property => new { property, table = TableDescriptor.GetDependentTable(property) }).Where(a => a.table != null).Select(a => a.table);

			// A null result from the extractor means the property has no table field and is
			// skipped.
			var updatedFieldTuple = UpdatedProperties.Select(item => new { item, fieldDescriptor = fieldDescriptorExtractor(item) }).Where(a => a.fieldDescriptor != null).Select(a => a.fieldDescriptor);

			if (updatedFieldTuple.Any())
			{
				/* these stuff is required for proper properties */
				UpdatedFieldDescriptors = updatedFieldTuple.Prepend(idPropertyTableFieldTuple.Item2);

				// This uses the same filter as the field query, so property and field lists stay
				// parallel, each with the ID descriptor at index 0. The extractor is called again
				// here.
				var updatedPropertiesTuple = UpdatedProperties.Select(item => new { item, fieldDescriptor = fieldDescriptorExtractor(item) }).Where(a => a.fieldDescriptor != null).Select(a => a.item);

				UpdatedPropertyDescriptors = updatedPropertiesTuple.Prepend(idPropertyTableFieldTuple.Item1);
			}
			/* or these stuff are affected just by the ID */
			else
			{
				// When no property maps to a field, the ID is not added either, so both lists are
				// empty.
				UpdatedFieldDescriptors = Enumerable.Empty<ITableFieldDescriptor>();
				UpdatedPropertyDescriptors = Enumerable.Empty<IGarvetroPropertyDescriptor>();
			}
		}

		[SuppressMessage("Babel.NET", "B0006", Justification = "This is where the changeset keys are prepared. Thus, it is a factory method, just in its proper place.")]
		public void PrepareInsertInfo(TableDescriptor mainEntityTableFieldDescriptor)
		{
			// Insert keys only get dependent tables; the field and property lists stay unset.
			DependentTables = mainEntityTableFieldDescriptor.GetDependentTables().Select(table => table);
		}

		#endregion

		#region static members

		public static bool operator ==(ChangesetKey a, ChangesetKey b)
		{
			// Nulls are handled here so that Equals is only called on a non-null left operand.
			if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);
			if (ReferenceEquals(b, null)) return false;
			return a.Equals(b);
		}

		public static bool operator !=(ChangesetKey a, ChangesetKey b)
		{
			return !(a == b);
		}

		#endregion
	}
}
