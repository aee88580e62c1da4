using System;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Utils
{
	/// <summary>Conditions for the entities the NVivo export picks.</summary>
	public static class Predicates
	{
		/// <summary>A location whose file is a cloud attachment (a blob in the project's container).</summary>
		public static Func<Location, bool> CheckForAttachmentRemote()
		{
			return location => location.Address?.LinkedResourceType == LinkedResourceType.AttachmentRemote;
		}
	}
}
