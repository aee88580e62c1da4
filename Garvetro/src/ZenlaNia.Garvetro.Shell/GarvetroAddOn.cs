namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>An add-on that an <see cref="IAddOnLoader"/> loads from a binary; nothing in the tree calls a member of it.</summary>
	public class GarvetroAddOn
	{
	}
}
