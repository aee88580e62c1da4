namespace System.Data.SqlClient
{
	/// <summary>
	/// How <see cref="SqlCSBuilder.ToString(bool, PasswordHandling)"/> writes the password.
	/// </summary>
	public enum PasswordHandling
	{
		/// <summary>The password is written as it is.</summary>
		Plaintext,
		/// <summary>The password is written as it is, for a connection to be opened.</summary>
		AttachPassword = Plaintext,
		/// <summary>The password is written as it is, for a connection to be opened.</summary>
		IncludePasswordIfPersisted = Plaintext,
		/// <summary>The password is written as it is, for the string to be kept.</summary>
		Store = Plaintext,
		/// <summary>The password is written as it is, for the string to be kept.</summary>
		SaveSecurityInfo = Plaintext,
		/// <summary>The password is written as it is.</summary>
		ShowAll = Plaintext,
		/// <summary>The password is written as it is, after a masked one was replaced.</summary>
		Unmasked = Plaintext,
		/// <summary>The password is written as it is, for a connection that the program opens on its own behalf.</summary>
		WithNativeSecretKey = Plaintext,
		/// <summary>A password is replaced by the mask, for display.</summary>
		ShowMinimal,
		/// <summary>A password is replaced by the mask, for traces.</summary>
		Hide = ShowMinimal,
		/// <summary>No password is written.</summary>
		NoPassword
	}
}
