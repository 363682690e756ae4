/*
 * Lists the sites; tapping one records the choice with the analytics client, along with the user,
 * server and language, then pushes that site's tabbed page.
 */
using System;
using Xamarin.Forms;

using PowerTrackMobile.Utilities;
using PowerTrackMobile.ViewModels;

namespace PowerTrackMobile
{
	public partial class SiteListPage : ContentPage
	{
		public SiteListPage ()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Opens the tapped site in its tabbed page.
		/// </summary>
		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			var site = e.Item as SiteItemViewModel;
			//Mixpanel
			Global.MixpanelClient.TrackAsync("Site Selected", new
				{
					Date = DateTime.UtcNow,
					Locale = Settings.Locale.ToString(),
					Server = Settings.Server.Name,
					Username = Settings.Username,
					siteID = site.SiteID,
					siteName = site.SiteName
				});

			((ListView)sender).SelectedItem = null;
			// SitePage and its tabs take the site ID as a string, hence the ToString.
			Navigation.PushAsync(new SitePage(site.SiteID.ToString(), site.SiteName));
		}
	}
}
