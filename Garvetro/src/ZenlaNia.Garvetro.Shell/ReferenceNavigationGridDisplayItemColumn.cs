namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// A column of the reference navigation grid, as the grid's display filters (<see cref="IReferenceNavigationGridDisplayItemFilter"/>)
	/// are asked about it; nothing in the tree reads a member of it.
	/// </summary>
	public class ReferenceNavigationGridDisplayItemColumn
	{
	}
}
