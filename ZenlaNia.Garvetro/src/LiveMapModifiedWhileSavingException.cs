/*
 * Exception type, derived from System.ApplicationException, that signals a LiveMap was modified
 * during a save.
 */
namespace ZenlaNia.Garvetro
{
	internal class LiveMapModifiedWhileSavingException : System.ApplicationException
	{
		/// <summary>
		/// The parameterless form supplies a fixed default message.
		/// </summary>
		public LiveMapModifiedWhileSavingException() : base("LiveMap modified while saving") { }
		public LiveMapModifiedWhileSavingException(string message) : base(message) { }
		public LiveMapModifiedWhileSavingException(string message, System.Exception innerException) : base(message, innerException) { }
	}
}
