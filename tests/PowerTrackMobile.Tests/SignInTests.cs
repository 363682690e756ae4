/*
 * Tests signing in. A good password stores the credentials, with the username lowercased, and
 * opens the site list. A refused sign-in shows the server's message and clears the password. A
 * chosen language translates the pages and the server-supplied chart names. The server picker sets
 * which server is called.
 */
using System;
using System.Globalization;
using System.Linq;
using OxyPlot.Axes;
using OxyPlot.Series;
using PowerTrackMobile.Utilities;
using PowerTrackMobile.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace PowerTrackMobile.Tests
{
	public class SignInTests : AppHarness
	{
		[Fact]
		public void RightPasswordOpensMainPageAndStoresIt()
		{
			SignIn("Demo", "solar123", stayLoggedIn: true);

			Assert.Equal("solar123", Settings.Password);
			// The username is stored lowercased: "Demo" becomes "demo".
			Assert.Equal("demo", Settings.Username);
			Assert.True(Settings.StayLoggedIn);
			Assert.IsType<SiteListPage>(Shown);
		}

		[Theory]
		[InlineData("demo", "wrong")]
		[InlineData("", "solar123")]
		public void RefusedSignInShowsServerDescriptionAndClearsPassword(string username, string password)
		{
			StartApp();
			var login = (LoginPage)App.MainPage;
			login.FindByName<Entry>("UsernameEntry").Text = username;
			login.FindByName<Entry>("PasswordEntry").Text = password;
			login.FindByName<Button>("LoginButton").SendClicked();

			var error = login.FindByName<Label>("ErrorLabel");
			WaitFor(() => error.IsVisible, "the error label");
			Assert.Equal("Invalid user name or password.", error.Text);
			// A refusal clears the password both in the entry and in Settings, and the login page
			// stays in place.
			Assert.Equal(string.Empty, login.FindByName<Entry>("PasswordEntry").Text);
			Assert.Equal(string.Empty, Settings.Password);
			Assert.Same(login, App.MainPage);
		}

		[Fact]
		public void ChosenLanguageTranslatesPagesAndRequests()
		{
			StartApp();
			var login = (LoginPage)App.MainPage;
			// The picker's indices follow the order of Global.AvailableLocales.
			login.FindByName<Picker>("LocalePicker").SelectedIndex = Global.AvailableLocales.IndexOf(new CultureInfo("es-ES"));
			Assert.Equal("es-ES", Settings.Locale.Name);

			var main = SignInOn(login);

			Assert.Equal("Instalaciones", Shown.Title);
			Assert.Equal("Menú", main.Master.Title);
			var charts = new ChartSelectPage("101");
			var devices = (DeviceListViewModel)charts.BindingContext;
			WaitFor(() => devices.AllCharts != null, "the chart types");
			// Chart type names come from the server already translated for the chosen locale.
			Assert.Contains("Producción", devices.AllCharts.Select(c => c.TranslatedChartType));

			// Started again, the app keeps the language; a day after the 12th can't be read month first.
			var info = (SiteInfoPage)OpenSite().Children[0];
			var overview = (SiteInfoViewModel)info.BindingContext;
			WaitFor(() => overview.IsChartLoaded, "the overview");
			// The 20th of the previous month, always a past date.
			var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 20).AddMonths(-1);
			info.FindByName<DatePicker>("ChartDatePicker").Date = day;
			// The wait needs both the new axis minimum and IsChartLoaded, so a plot still loading
			// is not read.
			WaitFor(() => overview.DefaultPlotModel?.Axes[0].Minimum == DateTimeAxis.ToDouble(day) && overview.IsChartLoaded, "the chart of the 20th");
			var line = (LineSeries)overview.DefaultPlotModel.Series[0];
			Assert.Equal(DateTimeAxis.ToDouble(day), line.Points[0].X);
		}

		[Fact]
		public void ChosenServerIsTheOneCalled()
		{
			Settings.Server = Global.AvaliableServers[0];
			// Global.AvaliableServers is shared, so the finally block removes TestServer again for
			// the other tests.
			Global.AvaliableServers.Add(TestServer);
			try
			{
				StartApp();
				var login = (LoginPage)App.MainPage;
				// Stored server 0 preselects index 0 in the picker.
				Assert.Equal(0, login.FindByName<Picker>("ServerPicker").SelectedIndex);

				login.FindByName<Picker>("ServerPicker").SelectedIndex = Global.AvaliableServers.IndexOf(TestServer);

				Assert.Equal(TestServer, Settings.Server);
				SignInOn(login);
			}
			finally
			{
				Global.AvaliableServers.Remove(TestServer);
			}
		}
	}
}
