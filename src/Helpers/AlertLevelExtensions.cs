using PowerTrackMobile.Models;
using AppResources = PowerTrackMobile.Localization.AppResources;

namespace PowerTrackMobile.Helpers
{
	/// <summary>
	/// Text for alert levels in the app's language.
	/// </summary>
	public static class AlertLevelExtensions
	{
		/// <summary>
		/// The resource "AlertLevel" + the level's name, e.g. AlertLevelUrgent; a value outside
		/// the enum gives its number.
		/// </summary>
		public static string GetLocalizedDescription(this AlertLevel level)
		{
			return AppResources.ResourceManager.GetString("AlertLevel" + level, AppResources.Culture) ?? level.ToString();
		}
	}
}
