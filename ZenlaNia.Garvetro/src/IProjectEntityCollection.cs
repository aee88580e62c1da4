/*
 * Internal contract exposing the same ProjectCollection, constrained to project entities of type
 * T.
 */
namespace ZenlaNia.Garvetro
{
	internal interface IProjectEntityCollection<T> where T : GarvetroEntity, IProjectEntity<T>
	{
		GarvetroEntityCollection<T> ProjectCollection { get; }
	}
}
