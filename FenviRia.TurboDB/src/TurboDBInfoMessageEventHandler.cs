using System;
using System.Security.Permissions;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Represents the method that will handle the <see cref="TurboDBConnection.InfoMessage"/> event of a <see cref="TurboDBConnection"/> object.
	/// </summary>
	[Serializable]
	public delegate void TurboDBInfoMessageEventHandler(object sender, TurboDBInfoMessageEventArgs e);
}
