using System;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	public static class ReferenceCollectionExtensions
	{
		/// <summary>
		/// The reference with <paramref name="id"/>, else the one known under it as a static id (the same reference in
		/// another copy of the project); null if there is none.
		/// </summary>
		public static Reference FindIdOrStaticId(this GarvetroEntityCollection<Reference> references, Guid id)
		{
			return references.FindId(id) ?? references.FirstOrDefault(reference => reference.StaticIds.Contains(id));
		}
	}
}
