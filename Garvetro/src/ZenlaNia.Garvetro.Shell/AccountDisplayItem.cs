namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// A project account as a row of the create-project dialog's accounts grid: e-mail address, role and password.
	/// The grid shows the password masked; <see cref="GetPassword"/> gives it as entered, empty when unchanged.
	/// </summary>
	public class AccountDisplayItem
	{
		string _password;

		public string EMail { get; set; }

		public string Role { get; set; }

		public string Password
		{
			get => string.IsNullOrEmpty(_password) ? _password : new string('*', _password.Length);
			set => _password = value;
		}

		public string GetPassword() => _password;
	}
}
