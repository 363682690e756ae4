/*
 * Page for viewing one alert, whose save button handler reads the alert from the page's binding
 * context and sends an "Alert Saved" analytics event to Mixpanel, combined with the current
 * locale, server name and username from Settings.
 */
using System;

using PowerTrackMobile.ViewModels;
using PowerTrackMobile.Models;
using PowerTrackMobile.Utilities;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Mixpanel;


namespace PowerTrackMobile
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AlertPage : ContentPage
	{
		public AlertPage()
		{
			InitializeComponent();

		}
		void SaveButtonClicked(object sender, EventArgs e) 
		{
			// The page's BindingContext must be an AlertItemViewModel; otherwise the cast yields
			// null and reading its properties below throws.
			var alertItemVM = (base.BindingContext as AlertItemViewModel);
			// The event payload is an anonymous object holding the current UTC time plus a
			// snapshot of the alert's fields.
			Global.MixpanelClient.TrackAsync("Alert Saved", new {
				Time = DateTime.UtcNow,
				Locale = Settings.Locale.ToString(),
				Server = Settings.Server.Name,
				Username = Settings.Username,
				ID = alertItemVM.AlertID,
				Title = alertItemVM.Title,
				ParentTitle = alertItemVM.ParentTitle,
				Resolved = alertItemVM.Resolved,
				Ignore = alertItemVM.Ignore,
				Acknowldged = alertItemVM.Acknowledged,
				Notes = alertItemVM.Notes,
				Timestamp = alertItemVM.Timestamp,
				Duration = alertItemVM.Duration,
				Level = alertItemVM.Level,
				Impact = alertItemVM.Impact,
				Code = alertItemVM.AlertCode
			});

		}
	}
}
