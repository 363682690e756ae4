using PowerTrackMobile.Headless;
using PowerTrackMobile.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(InfoService))]
namespace PowerTrackMobile.Headless
{
	/// <summary>
	/// Reports the app's version as "Major.Minor", from the shared assembly's version.
	/// </summary>
	public class InfoService : IInfoService
	{
		public string AppVersionName
		{
			get
			{
				var version = typeof(App).Assembly.GetName().Version;
				return version.Major + "." + version.Minor;
			}
		}
	}
}
