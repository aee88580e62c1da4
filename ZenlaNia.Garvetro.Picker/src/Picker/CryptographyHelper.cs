using System;
using System.Text;
using System.Security.Cryptography;

namespace ZenlaNia.Garvetro.Picker
{
	/// <summary>
	/// Rijndael with 128-bit blocks and a 256-bit key. Key and IV are both derived from a password
	/// and salt, and the ciphertext travels as Base64.
	/// </summary>
	public class CryptographyHelper
	{
		#region Variables

		private static string _pass = "<password>";
		private static string _salt = "<salt>";

		#endregion

		#region Constructors

		public CryptographyHelper()
		{
		}

		#endregion

		#region Methods

		internal static string Decrypt(string text, string pass, string salt)
		{
			// Empty input comes back unchanged, without reaching Base64 or the cipher.
			if (text.Length == 0)
				return text;

			byte[] ba = Convert.FromBase64String(text);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(pass, Encoding.Default.GetBytes(salt));
			RijndaelManaged rm = new RijndaelManaged();
			rm.KeySize = 256;
			// The key takes the first 32 derived bytes and the IV the next 16. Reordering these
			// calls changes both, and existing ciphertexts no longer decrypt.
			rm.Key = pdb.GetBytes(32);
			rm.BlockSize = 128;
			rm.IV = pdb.GetBytes(16);

			byte[] result;
			using (ICryptoTransform st = rm.CreateDecryptor())
			{
				result = st.TransformFinalBlock(ba, 0, ba.Length);
			}

			// Encoding.Default is the machine's ANSI code page, so text round-trips only where the
			// code page matches the one used to encrypt.
			return Encoding.Default.GetString(result);
		}

		/// <summary>
		/// Uses a default setup to decrypt the string 'text' using a value of 'text' encoded as Base64 string. Used to make the encodedString a little vague. 
		/// </summary>
		public static string Decrypt(string text)
		{
			byte[] ba = Convert.FromBase64String(text);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(_pass, Encoding.Default.GetBytes(_salt));
			RijndaelManaged rm = new RijndaelManaged();
			rm.KeySize = 256;
			rm.Key = pdb.GetBytes(32);
			rm.BlockSize = 128;
			rm.IV = pdb.GetBytes(16);
			// Without padding, the decoded ciphertext must be a whole number of 16-byte blocks or
			// TransformFinalBlock throws.
			rm.Padding = PaddingMode.None;

			byte[] result;
			using (ICryptoTransform st = rm.CreateDecryptor())
			{
				result = st.TransformFinalBlock(ba, 0, ba.Length);
			}

			return Encoding.Default.GetString(result).TrimEnd('\0');
		}

		/// <summary>
		/// Uses a default setup to decrypt the string 'text' using a value of 'text' encoded as Base64 string. Used to make the encodedString a little vague. 
		/// </summary>
		public static string DecryptWithOutPadding(string text)
		{
			if (text.Length == 0)
				return text;

			byte[] ba = Convert.FromBase64String(text);
			// Padding stays at its PKCS7 default, so this matches EncryptWithOutPadding. Data from
			// Encrypt(text) carries no PKCS7 padding.
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(_pass, Encoding.Default.GetBytes(_salt));
			RijndaelManaged rm = new RijndaelManaged();
			rm.KeySize = 256;
			rm.Key = pdb.GetBytes(32);
			rm.BlockSize = 128;
			rm.IV = pdb.GetBytes(16);

			byte[] result;
			using (ICryptoTransform st = rm.CreateDecryptor())
			{
				result = st.TransformFinalBlock(ba, 0, ba.Length);
			}

			return Encoding.Default.GetString(result);
		}

		/// <summary>
		/// Same scheme with a caller-given password and salt and default padding. Decrypt(text,
		/// pass, salt) with the same pair reverses it.
		/// </summary>
		public static string Encrypt(string text, string pass, string salt)
		{
			if (text.Length == 0)
				return text;

			byte[] ba = Encoding.Default.GetBytes(text);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(pass, Encoding.Default.GetBytes(salt));
			RijndaelManaged rm = new RijndaelManaged();
			rm.KeySize = 256;
			rm.Key = pdb.GetBytes(32);
			rm.BlockSize = 128;
			rm.IV = pdb.GetBytes(16);

			byte[] result;
			using (ICryptoTransform st = rm.CreateEncryptor())
			{
				result = st.TransformFinalBlock(ba, 0, ba.Length);
			}

			return Convert.ToBase64String(result);
		}

		/// <summary>
		/// Uses a default setup to encrypt the string 'text' and converts to a Base64 string. Used to make the encodedString a little vague.
		/// </summary>
		public static string Encrypt(string text)
		{
			byte[] ba = Encoding.Default.GetBytes(text);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(_pass, Encoding.Default.GetBytes(_salt));
			RijndaelManaged rm = new RijndaelManaged();
			rm.KeySize = 256;
			rm.Key = pdb.GetBytes(32);
			rm.BlockSize = 128;
			rm.IV = pdb.GetBytes(16);
			// Zero padding fills only a last partial block: 32 bytes stay 32 (as without padding),
			// 20 bytes become 32; Decrypt(text) drops the trailing zeros.
			rm.Padding = PaddingMode.Zeros;

			byte[] result;
			using (ICryptoTransform st = rm.CreateEncryptor())
			{
				result = st.TransformFinalBlock(ba, 0, ba.Length);
			}

			return Convert.ToBase64String(result);
		}

		/// <summary>
		/// Uses a default setup to encrypt the string 'text' and converts to a Base64 string. Used to make the encodedString a little vague.
		/// </summary>
		public static string EncryptWithOutPadding(string text)
		{
			// Default PKCS7 padding accepts any length and rounds the output up to the next block,
			// e.g. 20 bytes become 32 and 16 become 32.
			byte[] ba = Encoding.Default.GetBytes(text);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(_pass, Encoding.Default.GetBytes(_salt));
			RijndaelManaged rm = new RijndaelManaged();
			rm.KeySize = 256;
			rm.Key = pdb.GetBytes(32);
			rm.BlockSize = 128;
			rm.IV = pdb.GetBytes(16);

			byte[] result;
			using (ICryptoTransform st = rm.CreateEncryptor())
			{
				result = st.TransformFinalBlock(ba, 0, ba.Length);
			}

			return Convert.ToBase64String(result);
		}

		#endregion
	}
}
