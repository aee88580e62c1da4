/*
 * Produces a string for a reference; handled tells the caller whether the result applies.
 */
namespace ZenlaNia.Garvetro
{
	public interface IReferenceStringPropertyFilter
	{
		string GetFilterResult(Reference reference, out bool handled);
	}
}
