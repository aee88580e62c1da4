/*
 * Describes one grid column as a key, a visible position and a width, all set once by the
 * constructor and exposed only through read-only properties.
 */
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	public sealed partial class ReferenceGridForm
	{
		internal struct ColumnDescriptor
		{
			public ColumnDescriptor(string key, int visiblePosition, int width)
			{
				_key = key;
				_visiblePosition = visiblePosition;
				_width = width;
			}
			private string _key;
			public string Key => _key;

			private int _visiblePosition;
			public int VisiblePostion => _visiblePosition;

			private int _width;
			public int Width => _width;
		}
	}
}
