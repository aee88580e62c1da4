using System;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	/// <summary>The ISBN of a reference, as typed (with or without hyphens).</summary>
	[Serializable]
	public sealed class Isbn : IEquatable<Isbn>
	{
		public Isbn(string value) => Value = value ?? string.Empty;

		/// <summary>With <paramref name="normalize"/>, the ISBN holds its digits only (see <see cref="Normalized"/>).</summary>
		public Isbn(string value, bool normalize) : this(value)
		{
			if (normalize) Value = Normalized;
		}

		public string Value { get; }

		/// <summary>The digits (and a final X) only, e.g. 9783161484100.</summary>
		public string Normalized => new string(Value.Where(c => char.IsDigit(c) || c == 'X' || c == 'x').Select(char.ToUpperInvariant).ToArray());

		/// <summary>The 13-digit form: an ISBN-10 gets the prefix 978 and a new check digit; any other is <see cref="Normalized"/>.</summary>
		public string Isbn13
		{
			get
			{
				var digits = Normalized;
				if (digits.Length != 10) return digits;
				var isbn13 = "978" + digits.Substring(0, 9);
				var sum = isbn13.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum();
				return isbn13 + (char)('0' + (10 - sum % 10) % 10);
			}
		}

		public static implicit operator string(Isbn isbn) => isbn?.Value;

		public static implicit operator Isbn(string value) => new Isbn(value);

		public bool Equals(Isbn other) => other != null && string.Equals(Normalized, other.Normalized, StringComparison.Ordinal);

		public override bool Equals(object obj) => Equals(obj as Isbn);

		public override int GetHashCode() => Normalized.GetHashCode();

		public override string ToString() => Value;
	}
}
