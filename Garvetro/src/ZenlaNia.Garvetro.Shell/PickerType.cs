namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The picker that sent a pipe message: the first digit of its client id.
	/// </summary>
	internal enum PickerType
	{
		InternetExplorer = 2,
	}
}
