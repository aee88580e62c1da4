namespace System.Threading.Tasks
{
	public static class TaskStatusExtensions
	{
		/// <summary>Not yet in a final state (ran to completion, faulted or canceled): GarvetroWebJob waits while this holds.</summary>
		public static bool IsActive(this TaskStatus status)
			=> status != TaskStatus.RanToCompletion && status != TaskStatus.Faulted && status != TaskStatus.Canceled;
	}
}
