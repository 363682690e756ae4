/*
 * Shows one site's overview tab, bound to a SiteInfoViewModel built from that site's ID.
 */
using Xamarin.Forms;

using PowerTrackMobile.ViewModels;

namespace PowerTrackMobile
{
	public partial class SiteInfoPage : ContentPage
	{
		public SiteInfoPage (string SiteID)
		{
			InitializeComponent();

			BindingContext = new SiteInfoViewModel(SiteID);
		}
	}
}
