using System;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// What a transformer does; the back office's catalogue is queried by the same flags.
	/// </summary>
	[Flags]
	public enum TransformerType
	{
		None = 0,
		FileImport = 1,
		FileExport = 2,
		OnlineImport = 4,
		OnlineExport = 8,
		ApplicationImport = 16,
		Garvetro = 32
	}
}
