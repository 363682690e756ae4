/*
 * Tests the main page's menu. It checks the version label, and that the first entry replaces
 * Detail with a NavigationPage on the site list. Choosing an entry clears the selection and closes
 * the menu, unless the platform forbids changing IsPresented. Logout returns to sign in and
 * forgets the password and stay-logged-in.
 */
using System.Collections.Generic;
using System.Linq;
using PowerTrackMobile.Utilities;
using Xamarin.Forms;
using Xunit;

namespace PowerTrackMobile.Tests
{
	public class MenuTests : AppHarness
	{
		[Fact]
		public void SitesEntryOpensSiteListAndLogoutReturnsToSignIn()
		{
			var main = SignIn(stayLoggedIn: true);
			var menu = (MenuPage)main.Master;
			Assert.Equal("Version 2.0", ((StackLayout)menu.Content).Children.OfType<Label>().Last().Text);

			var before = main.Detail;
			main.IsPresented = true;
			menu.MenuOptions.SelectedItem = ((IEnumerable<Models.MenuItem>)menu.MenuOptions.ItemsSource).First();

			Assert.NotSame(before, main.Detail);
			Assert.IsType<SiteListPage>(((NavigationPage)main.Detail).CurrentPage);
			// Clearing the selection lets the same entry be chosen again, as the split-screen step
			// below does.
			Assert.Null(menu.MenuOptions.SelectedItem);
			Assert.False(main.IsPresented);

			// Split on a landscape screen, as the platform sets it, the menu stays shown.
			main.IsPresented = true;
			((IMasterDetailPageController)main).CanChangeIsPresented = false;
			before = main.Detail;
			menu.MenuOptions.SelectedItem = ((IEnumerable<Models.MenuItem>)menu.MenuOptions.ItemsSource).First();
			Assert.NotSame(before, main.Detail);
			// With CanChangeIsPresented false, Detail is still replaced but the menu stays shown.
			Assert.True(main.IsPresented);

			menu.LogoutButton.SendClicked();

			Assert.IsType<LoginPage>(App.MainPage);
			// Logout clears the stored password and the stay-logged-in flag.
			Assert.Equal(string.Empty, Settings.Password);
			Assert.False(Settings.StayLoggedIn);
		}
	}
}
