using Xamarin.Forms;

namespace PowerTrackMobile
{
	/// <summary>
	/// One site opened from the site list: its overview, devices, charts and weather as tabs.
	/// </summary>
	public class SitePage : TabbedPage
	{
		public SitePage(string SiteID, string SiteName)
		{
			Title = SiteName;

			Children.Add(new SiteInfoPage(SiteID));
			Children.Add(new DeviceListPage(SiteID));
			Children.Add(new ChartSelectPage(SiteID));
			Children.Add(new SiteWeatherPage(SiteID));
		}
	}
}
