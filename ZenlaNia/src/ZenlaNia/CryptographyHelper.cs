using System;
using System.Security.Cryptography;
using System.Text;

namespace ZenlaNia
{
	/// <summary>
	/// Makes stored and transferred credentials unreadable at a glance: Rijndael (128-bit blocks, 256-bit key, key and IV
	/// derived from a password and salt), the ciphertext as Base64. The same scheme and values as the picker's
	/// CryptographyHelper (its EncryptWithOutPadding/DecryptWithOutPadding), so both read each other's values.
	/// </summary>
	public static class CryptographyHelper
	{
		private static string _pass = "<password>";
		private static string _salt = "<salt>";

		static RijndaelManaged CreateAlgorithm()
		{
			var pdb = new PasswordDeriveBytes(_pass, Encoding.Default.GetBytes(_salt));
			var rm = new RijndaelManaged();
			rm.KeySize = 256;
			// Key first, then IV: the order of the derived bytes matters.
			rm.Key = pdb.GetBytes(32);
			rm.BlockSize = 128;
			rm.IV = pdb.GetBytes(16);
			return rm;
		}

		public static string EncryptWithoutPadding(string text)
		{
			if (string.IsNullOrEmpty(text)) return text;
			var bytes = Encoding.Default.GetBytes(text);
			using (var rm = CreateAlgorithm())
			using (var transform = rm.CreateEncryptor())
				return Convert.ToBase64String(transform.TransformFinalBlock(bytes, 0, bytes.Length));
		}

		public static string DecryptWithoutPadding(string text)
		{
			if (string.IsNullOrEmpty(text)) return text;
			var bytes = Convert.FromBase64String(text);
			using (var rm = CreateAlgorithm())
			using (var transform = rm.CreateDecryptor())
				return Encoding.Default.GetString(transform.TransformFinalBlock(bytes, 0, bytes.Length));
		}
	}
}
