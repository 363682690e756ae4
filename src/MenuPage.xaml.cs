/*
 * Code-behind for a menu page that loads its XAML layout and exposes its options list and logout
 * button to outside code.
 */
using Xamarin.Forms;

using PowerTrackMobile.ViewModels;
using PowerTrackMobile.Localization;

namespace PowerTrackMobile
{
	public partial class MenuPage : ContentPage
	{
		public ListView MenuOptions { get { return Options; } }
		public Button LogoutButton { get { return Logout; } }

		public MenuPage ()
		{
			InitializeComponent();
		}
	}
}
