/*
 * Shows the devices of one site and opens detail pages for them. Tapping a device row pushes a
 * device info page, and tapping an alert icon pushes an alert list page. Before each navigation, a
 * Mixpanel event is sent that combines the current settings with identifiers taken from the tapped
 * item.
 */
using PowerTrackMobile.ViewModels;
using System;
using Xamarin.Forms;
using PowerTrackMobile.Utilities;

namespace PowerTrackMobile
{
	public partial class DeviceListPage : ContentPage
	{
		public DeviceListPage ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Only this constructor sets a binding context, built from the given site; the
		/// parameterless one leaves the page unbound.
		/// </summary>
		public DeviceListPage(string SiteID)
		{
			InitializeComponent ();

			BindingContext = new DeviceListViewModel (SiteID);
		}


		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			// The site, device and supported charts of this item feed both the tracking event and
			// the new page's view model.
			var device = e.Item as DeviceItemViewModel;
            //Mixpanel
			Global.MixpanelClient.TrackAsync("Device Info Page Selected",new
				{
					Date = DateTime.UtcNow,
					Locale = Settings.Locale.ToString(),
					Server = Settings.Server.Name,
					Username = Settings.Username,
					siteID = device.SiteID,
					deviceID = device.DeviceID
				});

            DeviceInfoPage deviceInfo = new DeviceInfoPage ();
            DeviceInfoViewModel viewModel = new DeviceInfoViewModel (device.SiteID, device.DeviceID, device.SupportedCharts);
            // The page subscribes before it receives the view model, so it sees every property
            // change raised from here on.
            viewModel.PropertyChanged += deviceInfo.devicePropertyChanged;
			deviceInfo.BindingContext = viewModel;
			deviceInfo.Title = device.DeviceDescription;
            Navigation.PushAsync(deviceInfo);

		}

        void OnAlertIconTapped(object sender, EventArgs e)
        {
            // The alert view model arrives as the tap gesture's command parameter.
            AlertListViewModel item = (e as TappedEventArgs).Parameter as AlertListViewModel;
            //Mixpanel
            Global.MixpanelClient.TrackAsync("Device Alerts Page Selected",new
                {
                    Date = DateTime.UtcNow,
                    Locale = Settings.Locale.ToString(),
                    Server = Settings.Server.Name,
                    Username = Settings.Username,
                    deviceDescription = item.ParentTitle
                });

            AlertListPage alerts = new AlertListPage();
            alerts.BindingContext = item;
            // This runs only after the binding context holds the alert view model.
            alerts.InitalizePage();
            alerts.Title = item.ParentTitle;
            Navigation.PushAsync(alerts);
        }
	}
}
