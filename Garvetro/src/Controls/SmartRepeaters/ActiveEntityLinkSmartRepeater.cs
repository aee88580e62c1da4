/*
 * A smart repeater for `EntityLink` items.
 */
using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters
{
	public class ActiveEntityLinkSmartRepeater : SmartRepeater<EntityLink>
	{
		#region Constructors

		public ActiveEntityLinkSmartRepeater() : base() { }

		#endregion

		#region Methods

		/// <summary>
		/// Each row is an `ActiveLinkSmartRepeaterRow` bound to this repeater.
		/// </summary>
		internal override SmartRepeaterRow<EntityLink> CreateRow()
		{
			return new ActiveLinkSmartRepeaterRow(this);
		}

		#endregion
	}
}
