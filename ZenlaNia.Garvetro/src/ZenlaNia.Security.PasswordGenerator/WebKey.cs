using System.Security.Cryptography;
using System.Text;

namespace ZenlaNia.Security.PasswordGenerator
{
	/// <summary>Random keys that can stand in URLs, blob names and folder names (lower-case letters and digits only).</summary>
	public static class WebKey
	{
		const string Alphabet = "abcdefghijklmnopqrstuvwxyz0123456789";
		const int Length = 20;

		public static string Generate()
		{
			var bytes = new byte[Length];
			using (var random = RandomNumberGenerator.Create())
				random.GetBytes(bytes);

			var key = new StringBuilder(Length);
			foreach (var b in bytes)
				key.Append(Alphabet[b % Alphabet.Length]);
			return key.ToString();
		}
	}
}
