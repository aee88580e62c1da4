using System;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// The import ids the picker bridge asks for; the catalogue that an ISBN is always looked up in
	/// is the one Transformer names.
	/// </summary>
	public static class FileImportSupport
	{
		public static Guid WorldCatTransformerId => Transformer.WorldCatTransformerId;
	}
}
