/*
 * Hosts the menu-and-detail shell: picking a menu entry logs an analytics event and shows a fresh
 * page of that entry's type, while logout wipes the saved password and swaps the whole window for
 * the login page.
 */
using System;

using Xamarin.Forms;

namespace PowerTrackMobile
{
	public partial class MainPage : MasterDetailPage
	{
		public MainPage()
		{
			this.InitializeComponent();

            // These subscriptions need MainMenu already built, so they must follow
            // InitializeComponent.
            MainMenu.MenuOptions.ItemSelected += OnItemSelected;
            MainMenu.LogoutButton.Clicked += OnLogoutButtonClicked;
		}

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A null or non-MenuItem selection, including the one raised below by clearing
            // SelectedItem, skips navigation.
            var item = e.SelectedItem as Models.MenuItem;
            if (item != null)
            {
                // Track in Mixpanel
                Global.MixpanelClient.TrackAsync(
                    "Menu Item Selected",
                    new
                    {
                        Time = DateTime.UtcNow,
                        Server = Utilities.Settings.Server.Name,
                        Locale = Utilities.Settings.Locale.ToString(),
                        User = Utilities.Settings.Username,
                        Menu_Item = item.Title
                    }
                );

                // Each pick creates a new page, so earlier page state is not kept; TargetType
                // needs a public parameterless constructor or this throws.
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                ((ListView)sender).SelectedItem = null;
                // Hides the menu after navigating; in split landscape layout the menu stays
                // visible, and the platform lets no one change IsPresented.
                if (((IMasterDetailPageController)this).CanChangeIsPresented)
                    IsPresented = false;
            }
        }

        public void OnLogoutButtonClicked(object sender, System.EventArgs e)
        {
            // Clear password and stay logged-in.
            Utilities.Settings.Password = string.Empty;
            Utilities.Settings.StayLoggedIn = false;

            // Track in Mixpanel
            Global.MixpanelClient.TrackAsync(
                    "Logout",
                    new
                    {
                        Time = DateTime.UtcNow,
                        Server = Utilities.Settings.Server.Name,
                        Locale = Utilities.Settings.Locale.ToString(),
                        User = Utilities.Settings.Username
                    }
                );

            // Replacing MainPage drops this shell entirely, leaving no back navigation into the
            // menu.
            Application.Current.MainPage = new LoginPage();
        }
    }
}
