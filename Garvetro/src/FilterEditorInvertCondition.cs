/*
 * A grid condition that matches a cell whenever the ReferenceFilter bound to its row has Invert
 * set. Inverted filters can thus be formatted, and the cell value itself plays no part. Without a
 * context, or when the context is not a grid cell, it returns false.
 */
using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
//using ZenlaNia.Garvetro.Shell.Controls.InspectorCards; (the filter editor: a namespace no part has; nothing of it is used here)
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	internal class FilterEditorInvertCondition : ICondition, ICloneable
	{
		public bool Matches(object value, Infragistics.Win.IConditionContextProvider contextProvider)
		{
			if ( contextProvider == null || contextProvider.Context == null ) return false;

			var cell = contextProvider.Context as UltraGridCell;
			if ( cell == null ) return false;

			var filter = cell.Row.GetSourceItem<ReferenceFilter>();
			return filter.Invert;
		}

		#region Event Handling
		private EventHandler _propertyChanged;
		event EventHandler ICondition.PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// No state besides the event subscribers, which are not copied, so a fresh instance is an
		/// equivalent clone.
		/// </summary>
		object ICloneable.Clone()
		{
			return new FilterEditorInvertCondition();
		}

		#endregion

	}
}
