using System;
using System.IO;

namespace ZenlaNia
{
	/// <summary>File helpers of the product.</summary>
	public static class File2
	{
		/// <summary>Deletes the file if it exists; false (and no exception) where it could not be deleted.</summary>
		public static bool TryDelete(string path)
		{
			try
			{
				if (File.Exists(path)) File.Delete(path);
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
			{
				return false;
			}
		}
	}
}
