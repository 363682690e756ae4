using Xamarin.Forms;

namespace PowerTrackMobile
{
	public partial class SiteListPage : ContentPage
	{
		public SiteListPage ()
		{
			InitializeComponent();
		}

		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			((ListView)sender).SelectedItem = null;
		}
	}
}
