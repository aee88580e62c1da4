namespace System.Threading.Tasks
{
	/// <summary>A progress report: a percentage and a text that says what is being done.</summary>
	public class PercentageAndTextProgressInfo
	{
		public int Percentage { get; set; }
		public string Text { get; set; }
	}
}
