using System.Data.Common;
using System.Security.Permissions;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Represents the method that will handle the <see cref="TurboDBDataAdapter.RowUpdating"/> Event.
	/// </summary>
  public delegate void TurboDBRowUpdatingEventHandler(object sender, System.Data.Common.RowUpdatingEventArgs e);
}
