/*
 * Defines the contract shared by entities: a Guid identity, creator and modifier names, contacts
 * and timestamps, entity links, the owning project with a bound flag, and change notification. The
 * generic variant ties comparison, property notification and resorting to one GarvetroEntity
 * subtype T.
 */
using System;
using System.Collections.Generic;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	public interface IGarvetroEntity : IComparable
	{
		event EventHandler PropertyChanged;

		String CreatedBy { get; }
		ContactInfo Created { get; }
		ContactInfo Modified { get; }
		DateTime CreatedOn { get; }
		IEnumerable<EntityLink> EntityLinks { get; }
		String FullName { get; }
		Guid Id { get; }
		/// <summary>
		/// False for new items that have not yet been added to a project.
		/// </summary>
		bool IsBound { get; }
		String ModifiedBy { get; }
		DateTime ModifiedOn { get; }
		Project Project { get; }
		/// <summary>
		/// Called with the link and the collection change event args that triggered the call, so
		/// the entity can react to that link change.
		/// </summary>
		void EntityLinkChanged(EntityLink entityLink, CollectionChangedEventArgs<EntityLink> trigger);
	}

	public interface IGarvetroEntity<T> : IGarvetroEntity, IComparable<T>, INotifyPropertyChanged<T>, IResortAfterItemChange<T> where T : GarvetroEntity
	{
		/// <summary>
		/// Receives an edited copy of the same type; the implementer sets the out flag change.
		/// </summary>
		void ReplaceContentByEditItem(T editItem, out bool change);
	}
}
