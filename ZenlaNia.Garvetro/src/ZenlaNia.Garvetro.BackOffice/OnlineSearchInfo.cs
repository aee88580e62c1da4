using System.Collections.Generic;

namespace ZenlaNia.Garvetro.BackOffice
{
	/// <summary>
	/// One search term as the back office's online search takes it; Operator and SearchAttribute
	/// are the values of SearchTermOperator and SearchAttributeType.
	/// </summary>
	public class OnlineSearchTermInfo
	{
		public bool BeginGroup { get; set; }
		public bool EndGroup { get; set; }
		public int Operator { get; set; }
		public int SearchAttribute { get; set; }
		public string Text { get; set; }
	}

	/// <summary>
	/// A search posted to the back office: the catalogue's transformer and the terms.
	/// </summary>
	public class OnlineSearchTermQueryInfo
	{
		public string TransformerId { get; set; }
		public List<OnlineSearchTermInfo> SearchTerms { get; set; } = new List<OnlineSearchTermInfo>();
	}

	/// <summary>
	/// The back office's answer to a search: how many records it holds under the token.
	/// </summary>
	public class OnlineSearchResultSetInfo
	{
		public int Count { get; set; }
		public string Token { get; set; }
	}
}
