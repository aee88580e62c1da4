using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Shell
{
	internal static class ColorSchemeUtility
	{
		/// <summary>
		/// The window icon for a colour scheme: the program icon, which both schemes (Blue, MonochromeBlue) share;
		/// <paramref name="small"/> gives it at the small icon size.
		/// </summary>
		public static Icon GetIcon(ColorSchemeIdentifier identifier, bool small)
		{
			var icon = Properties.Resources.GarvetroProgramIcon;
			return small ? new Icon(icon, SystemInformation.SmallIconSize) : icon;
		}
	}
}
