using Infragistics.Win.UltraWinGrid;

namespace ZenlaNia.Garvetro.Shell
{
	internal static class UltraGridRowUtility
	{
		/// <summary>The list item that the grid row shows, or null for the add row or an item of another type.</summary>
		public static T GetSourceItem<T>(this UltraGridRow row) where T : class
		{
			return row?.ListObject as T;
		}
	}
}
