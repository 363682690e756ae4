/*
 * Shows one site's weather tab, bound to a SiteWeatherViewModel built from that site's ID.
 */
using Xamarin.Forms;

using PowerTrackMobile.ViewModels;

namespace PowerTrackMobile
{
	public partial class SiteWeatherPage : ContentPage
	{
		public SiteWeatherPage (string SiteID)
		{
			InitializeComponent();

			BindingContext = new SiteWeatherViewModel(SiteID);
		}
	}
}
