/*
 * Exposes a page range and whether the parent document's numbering type applies.
 */
using Microsoft.VisualBasic;

namespace ZenlaNia.Garvetro
{
	public interface IHasPageRange
    {
        PageRange PageRange { get; }
        bool UseNumberingTypeOfParentDocument { get; }
	}
}
