/*
 * Ranks alert severity as ordered integers from -2 to 2, Normal being zero.
 */
namespace PowerTrackMobile.Models
{
	public enum AlertLevel
	{
		NotifyOnly = -2,
		Info = -1,
		Normal = 0,
		Urgent = 1,
		Critical = 2
	}
}
