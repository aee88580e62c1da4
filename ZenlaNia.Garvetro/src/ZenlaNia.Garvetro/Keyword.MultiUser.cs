using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Serialization;

// The keyword's part in a multi-user merge: when two keywords turn out to have the same key, one takes over the
// other's references, knowledge items and values.
namespace ZenlaNia.Garvetro
{
	public sealed partial class Keyword
	{
		/// <summary>The ids of the keyword's knowledge items as another user's copy brings them (separated by ';'), kept until those knowledge items are there.</summary>
		internal string _dataContractKnowledgeItemsIds;

		[BreezeDataMember(Name = "KnowledgeItems"), DesktopCloudDataMember]
		private string DataContractKnowledgeItems
		{
			get => string.Join(";", KnowledgeItems.Select(knowledgeItem => knowledgeItem.Id.ToString()));
			set => _dataContractKnowledgeItemsIds = value;
		}

		/// <summary>Puts this keyword in place of <paramref name="other"/> in every reference that has the other one; returns those references.</summary>
		internal IEnumerable<Reference> MergeReferences(Keyword other)
		{
			if (Project == null || other == null || ReferenceEquals(other, this)) return Enumerable.Empty<Reference>();
			return Project.References.Where(reference => reference.Keywords.Contains(other)).ToList()
				.Where(reference => Replace(reference.Keywords, other)).ToList();
		}

		/// <summary>Puts this keyword in place of <paramref name="other"/> in every knowledge item that has the other one; returns those knowledge items.</summary>
		internal IEnumerable<KnowledgeItem> MergeKnowledgeItems(Keyword other)
		{
			if (Project == null || other == null || ReferenceEquals(other, this)) return Enumerable.Empty<KnowledgeItem>();
			return other.KnowledgeItems.ToList()
				.Where(knowledgeItem => Replace(knowledgeItem.Keywords, other)).ToList();
		}

		/// <summary>
		/// Takes the other keyword's value of the property where this one's is empty; text of multi-line properties
		/// (notes) that differs is joined as "own // theirs". True if this keyword's value changed.
		/// </summary>
		internal bool MergePropertyValues(Keyword other, GarvetroPropertyDescriptor<Keyword> property)
		{
			if (other == null || ReferenceEquals(other, this) || !property.CanSetValue) return false;
			var theirs = property.GetValue(other);
			var own = property.GetValue(this);
			if (theirs is string theirText)
			{
				if (string.IsNullOrEmpty(theirText)) return false;
				var ownText = own as string;
				if (string.IsNullOrEmpty(ownText)) property.SetValue(this, theirText);
				else if (property is KeywordPropertyDescriptor descriptor && descriptor.IsMultiLine && string.CompareOrdinal(ownText, theirText) != 0 && !ownText.EndsWith(" // " + theirText, StringComparison.Ordinal))
					property.SetValue(this, ownText + " // " + theirText);
				else return false;
				return !Equals(own, property.GetValue(this));
			}
			if (theirs == null || own != null) return false;
			property.SetValue(this, theirs);
			return true;
		}

		/// <summary>Takes the other keyword's values of the key's properties (the name, which may differ in case); returns the properties that changed.</summary>
		internal IEnumerable<Enum> CopyKeyPropertyValuesFrom(Keyword other)
		{
			var changed = new List<Enum>();
			if (other == null || ReferenceEquals(other, this)) return changed;
			if (string.CompareOrdinal(Name, other.Name) != 0)
			{
				Name = other.Name;
				changed.Add(KeywordPropertyId.Name);
			}
			return changed;
		}

		/// <summary>Puts this keyword in the list where <paramref name="other"/> is (or drops the other if this one is there already).</summary>
		bool Replace<TParent>(ParentedKeyedGarvetroEntityCollection<Keyword, TParent> keywords, Keyword other) where TParent : GarvetroEntity
		{
			var index = keywords.IndexOf(other);
			if (index < 0) return false;
			keywords.Remove(other);
			if (!keywords.Contains(this)) keywords.Insert(Math.Min(index, keywords.Count), this);
			return true;
		}
	}
}
