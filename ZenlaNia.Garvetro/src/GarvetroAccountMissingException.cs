/*
 * UnauthorizedAccessException subtype built with no message or extra data.
 */
using Newtonsoft.Json.Linq;

namespace ZenlaNia.Garvetro
{
	public class GarvetroAccountMissingException : System.UnauthorizedAccessException
	{
		public GarvetroAccountMissingException() : base()
		{ }
	}
}
