/*
 * Plain data for one search condition, written to XML by SearchTermFactory.
 */
using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro.IEPicker
{
	[ComVisible(false)]
	class SearchTerm
	{
		internal string SearchAttribute;
		internal bool BeginGroup = false;
		internal bool EndGroup = false;
		internal string Operator = "None";
		internal string Text;		
	}
}
