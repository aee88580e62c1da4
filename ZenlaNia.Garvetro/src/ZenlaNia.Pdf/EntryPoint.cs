using System.Runtime.Serialization;

namespace ZenlaNia.Pdf
{
	/// <summary>
	/// A place in a PDF document that the viewer saved to return to; LocationSettings stores a list of them.
	/// No line of the program reads one of its members yet, so it holds none.
	/// </summary>
	[DataContract]
	public class EntryPoint
	{
	}
}
