/*
 * Carries one save option, which is on unless turned off.
 */
namespace ZenlaNia.Garvetro.Persistence
{
	public class GarvetroEntitySaveOptions
	{
		public bool UpdateCreationAndModificationInfo { get; set; } = true;
	}
}
