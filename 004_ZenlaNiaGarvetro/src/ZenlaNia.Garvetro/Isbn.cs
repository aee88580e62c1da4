using System;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	/// <summary>The ISBN of a reference, as typed (with or without hyphens).</summary>
	[Serializable]
	public sealed class Isbn : IEquatable<Isbn>
	{
		public Isbn(string value) => Value = value ?? string.Empty;

		public string Value { get; }

		/// <summary>The digits (and a final X) only, e.g. 9783161484100.</summary>
		public string Normalized => new string(Value.Where(c => char.IsDigit(c) || c == 'X' || c == 'x').Select(char.ToUpperInvariant).ToArray());

		public static implicit operator string(Isbn isbn) => isbn?.Value;

		public static implicit operator Isbn(string value) => new Isbn(value);

		public bool Equals(Isbn other) => other != null && string.Equals(Normalized, other.Normalized, StringComparison.Ordinal);

		public override bool Equals(object obj) => Equals(obj as Isbn);

		public override int GetHashCode() => Normalized.GetHashCode();

		public override string ToString() => Value;
	}
}
