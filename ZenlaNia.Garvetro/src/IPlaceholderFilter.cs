using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Citations.Word;

namespace ZenlaNia.Garvetro
{
    public interface IPlaceholderFilter
    {
        /// <summary>
        /// Every implementation must assign handled, since it is an out parameter.
        /// </summary>
        string GetFilterResult(Reference reference, PlaceholderParameters parameters, out bool handled);
    }
}
