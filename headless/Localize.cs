using System.Globalization;
using System.Threading;
using PowerTrackMobile.Headless;
using PowerTrackMobile.Localization;
using Xamarin.Forms;

[assembly: Dependency(typeof(Localize))]
namespace PowerTrackMobile.Headless
{
	/// <summary>
	/// The machine's culture and region; a chosen culture applies to the current thread.
	/// </summary>
	public class Localize : ILocalize
	{
		public CultureInfo GetCurrentCultureInfo()
		{
			return CultureInfo.CurrentCulture;
		}

		/// <summary>
		/// The region of the current culture; the invariant culture has a region of its own, so
		/// this does not throw for it.
		/// </summary>
		public RegionInfo GetCurrentRegionInfo()
		{
			return RegionInfo.CurrentRegion;
		}

		public void SetLocale(CultureInfo ci)
		{
			Thread.CurrentThread.CurrentCulture = ci;
			Thread.CurrentThread.CurrentUICulture = ci;
		}
	}
}
