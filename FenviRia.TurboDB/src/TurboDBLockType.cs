using System.Runtime.InteropServices;

namespace FenviRia.TurboDB
{
	/// <summary>
	/// Specifies the lock type.
	/// </summary>
	[ComVisible(false)]
	public enum TurboDBLockType
	{
		/// <summary>Blocks transactions in which any changes are made to the locked data.</summary>
    Read,
		/// <summary>Blocks transactions in which any changes are made to the locked data.</summary>
		Write
	}
}
