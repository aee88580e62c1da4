using System;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// Another writer saved the project's database after this project was loaded or last saved:
	/// the changes cannot be written over it.
	/// </summary>
	public class ChangesetMismatchException : InvalidOperationException
	{
		public ChangesetMismatchException()
			: base("The project was changed in the database by another user since it was loaded.")
		{
		}

		public ChangesetMismatchException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
