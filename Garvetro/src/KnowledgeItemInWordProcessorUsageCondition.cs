using System;
using Infragistics.Win;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Condition for highlighting knowledge items in the EditKnowledgeItemWindow, which are in use in the word processor.
	/// </summary>
	internal class KnowledgeItemInWordProcessorUsageCondition : ICondition, ICloneable
	{
		#region ICondition Members

		/// <summary>
		/// Never matches. The value and context are ignored, so this condition highlights no item.
		/// </summary>
		public bool Matches(object value, IConditionContextProvider contextProvider)
		{
			return false;
		}

		#region Event Handling
		private EventHandler _propertyChanged;
		event EventHandler ICondition.PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}
		#endregion

		#endregion

		#region ICloneable Members

		object ICloneable.Clone()
		{
			// The condition has no state, so a fresh instance is an exact copy.
			return new KnowledgeItemInWordProcessorUsageCondition();
		}

		#endregion
		
	}
}
