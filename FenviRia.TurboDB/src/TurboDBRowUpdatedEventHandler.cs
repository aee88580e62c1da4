using System.Data.Common;
using System.Security.Permissions;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Represents the method that will handle the <see cref="TurboDBDataAdapter.RowUpdated"/> Event.
	/// </summary>
	public delegate void TurboDBRowUpdatedEventHandler(object sender, System.Data.Common.RowUpdatedEventArgs e);
}
