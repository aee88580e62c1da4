/*
 * String constants for five status values, Queuing through Completed or Failed; EditorBrowsable
 * hides the class from IntelliSense.
 */
using System.ComponentModel;

namespace ZenlaNia.Garvetro
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AzureStatusCommunication
	{
		public const string Queuing = "Queuing";
		public const string Starting = "Starting";
		public const string Working = "Working";
		public const string Completed = "Completed";
		public const string Failed = "Failed";
	}
}
