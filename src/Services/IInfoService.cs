/*
 * Declares one read-only string property for an application version name.
 */
namespace PowerTrackMobile.Services
{
	public interface IInfoService
	{
		string AppVersionName { get; }
	}
}
