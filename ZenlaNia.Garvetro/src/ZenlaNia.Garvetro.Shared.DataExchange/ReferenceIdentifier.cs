namespace ZenlaNia.Garvetro.Shared.DataExchange
{
	/// <summary>
	/// The kinds of identifier a reference can be looked up by.
	/// </summary>
	public enum ReferenceIdentifierType
	{
		Isbn,
		Doi,
		PubMedId,
		PmcId,
		Arxiv
	}

	/// <summary>
	/// An identifier of a reference: its value and kind.
	/// </summary>
	public class ReferenceIdentifier
	{
		public ReferenceIdentifier(string value, ReferenceIdentifierType type)
		{
			Value = value;
			Type = type;
		}

		public string Value { get; }

		public ReferenceIdentifierType Type { get; }

		public override string ToString() => Type + ": " + Value;
	}
}
