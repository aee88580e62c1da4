namespace System
{
	public static class LongUtility
	{
		/// <summary>A byte count in megabytes (1 MB = 1024 × 1024 bytes), as the project-size figures use it.</summary>
		public static double BytesToMegabytes(long bytes) => bytes / (1024d * 1024d);
	}
}
