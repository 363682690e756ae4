/*
 * Checks the app's start page, chosen from stored settings: version, stay-logged-in and password.
 * Settings are written before StartApp so the start reads them. Also covers sign-out on sleep
 * without stay-logged-in, and reapplying the saved locale on start and resume.
 */
using System.Globalization;
using PowerTrackMobile.Localization;
using PowerTrackMobile.Utilities;
using Xunit;

namespace PowerTrackMobile.Tests
{
	public class LaunchTests : AppHarness
	{
		[Fact]
		public void FreshStartShowsSignIn()
		{
			StartApp();

			Assert.IsType<LoginPage>(App.MainPage);
			Assert.Equal("Sign in", App.MainPage.Title);
		}

		[Fact]
		public void RememberedLoginShowsMainMenu()
		{
			// A stored version equal to ForceUpdateVersion counts as current, so the remembered
			// password is kept.
			Settings.AppVersionNumber = Global.ForceUpdateVersion;
			Settings.StayLoggedIn = true;
			Settings.Password = "secret";

			StartApp();

			Assert.IsType<MainPage>(App.MainPage);
			Assert.IsType<SiteListPage>(Shown);
		}

		[Fact]
		public void OutdatedVersionForgetsPassword()
		{
			// A version one tenth below makes the start forget the password and store
			// ForceUpdateVersion.
			Settings.AppVersionNumber = Global.ForceUpdateVersion - 0.1;
			Settings.StayLoggedIn = true;
			Settings.Password = "secret";

			StartApp();

			Assert.IsType<LoginPage>(App.MainPage);
			Assert.Equal(string.Empty, Settings.Password);
			Assert.Equal(Global.ForceUpdateVersion, Settings.AppVersionNumber);
		}

		[Fact]
		public void SleepWithoutStayLoggedInReturnsToSignIn()
		{
			SignIn(stayLoggedIn: false);

			App.SendSleep();
			Assert.Equal(string.Empty, Settings.Password);
			App.SendResume();

			Assert.IsType<LoginPage>(App.MainPage);
		}

		[Fact]
		public void StartAndResumeApplySavedLocale()
		{
			Settings.Locale = new CultureInfo("es-ES");
			// Both cultures are reset first, so the asserts show that StartApp set them.
			AppResources.Culture = null;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

			StartApp();

			Assert.Equal("es-ES", AppResources.Culture.Name);
			Assert.Equal("es-ES", CultureInfo.CurrentCulture.Name);
			Assert.Equal("Menú", new MenuPage().Title);

			// Cleared again to show that resume reapplies the saved locale.
			AppResources.Culture = null;
			App.SendSleep();
			App.SendResume();
			Assert.Equal("es-ES", AppResources.Culture.Name);
		}
	}
}
