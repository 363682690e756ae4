/*
 * Tests the site list and a site's tabs. The list is grouped, searchable and refreshable, and
 * opening a site gives four tabs in a set order. The overview tab shows power, address and a day
 * chart whose legend toggles on tap and whose date can be changed. When the server is down the
 * tabs still finish loading, empty. The weather tab shows temperatures in the units chosen in
 * Settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot.Axes;
using OxyPlot.Series;
using PowerTrackMobile.Helpers;
using PowerTrackMobile.Utilities;
using PowerTrackMobile.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace PowerTrackMobile.Tests
{
	public class SiteTests : AppHarness
	{
		[Fact]
		public void SiteListGroupsSearchesRefreshesAndOpensSite()
		{
			SignIn();
			var list = (SiteListPage)Shown;
			var view = list.FindByName<ListView>("SitesList");
			// Re-read on each call, because search and refresh replace ItemsSource.
			Func<IEnumerable<Grouping<string, SiteItemViewModel>>> groups = () => (IEnumerable<Grouping<string, SiteItemViewModel>>)view.ItemsSource;
			WaitFor(() => groups() != null, "the sites");

			// Group keys are sorted, so the digit key "3" comes before the letters.
			Assert.Equal(new[] { "3", "A", "B" }, groups().Select(g => g.Key));
			// Row 0 of group 1 shows the site name and its alert count.
			Assert.Equal(new[] { "Abbott Farm", "3" }, Texts(Group(view, 1)[0]));
			Assert.True(groups().ElementAt(1)[0].ShowAlertImage);
			Assert.False(groups().ElementAt(0)[0].ShowAlertImage);

			var search = list.FindByName<SearchBar>("SiteSearch");
			// The search ignores case: "FARM" matches "Abbott Farm", leaving only group A.
			search.Text = "FARM";
			Assert.Equal(new[] { "A" }, groups().Select(g => g.Key));
			// A null search text restores all three groups.
			search.Text = null;
			Assert.Equal(3, groups().Count());

			var before = groups();
			view.BeginRefresh();
			WaitFor(() => groups() != before && !view.IsRefreshing, "the reloaded sites");
			Assert.Equal(3, groups().Count());

			// Taps row 0 of group 1, the Abbott Farm site.
			view.NotifyRowTapped(1, 0, Group(view, 1)[0]);

			var site = Assert.IsType<SitePage>(Pushed);
			Assert.Equal("Abbott Farm", site.Title);
			// Other tests reach tabs by index, relying on this order.
			Assert.Equal(new[] { typeof(SiteInfoPage), typeof(DeviceListPage), typeof(ChartSelectPage), typeof(SiteWeatherPage) },
				site.Children.Select(c => c.GetType()));
			Assert.Equal("101", ((ChartSelectPage)site.Children[2]).SiteID);
		}

		[Fact]
		public void OverviewShowsPowerAddressAndChartOfChosenDay()
		{
			var info = (SiteInfoPage)OpenSite().Children[0];
			var viewModel = (SiteInfoViewModel)info.BindingContext;
			WaitFor(() => viewModel.DefaultPlotModel != null && viewModel.IsChartLoaded, "the overview");

			Assert.EndsWith(" kW", info.FindByName<Label>("PowerNowLabel").Text);
			// The peak-power label shows only the number; its unit sits in ACPowerUnitsLabel.
			Assert.Equal("500", info.FindByName<Label>("MaxPowerLabel").Text);
			Assert.Equal("(kW)", info.FindByName<Label>("ACPowerUnitsLabel").Text);
			Assert.EndsWith(" kWh", info.FindByName<Label>("SiteCurrentLabel").Text);
			Assert.StartsWith("Updated 2 minutes ago, at ", info.FindByName<Label>("LastUpdatedLabel").Text);
			Assert.Equal("1200 Orchard Road", info.FindByName<Label>("StreetLabel").Text);
			Assert.Equal("Golden, CO 80401", info.FindByName<Label>("CityLabel").Text);
			Assert.Equal("USA", info.FindByName<Label>("CountryLabel").Text);

			var plot = info.FindByName<OxyPlot.Xamarin.Forms.PlotView>("Plot").Model;
			Assert.Equal("Production", ((LineSeries)plot.Series[0]).Title);
			// The overview chart starts at midnight today.
			Assert.Equal(DateTimeAxis.ToDouble(DateTime.Today), plot.Axes[0].Minimum);

			// The legend starts hidden, and each tap on the overlay toggles it.
			Assert.False(plot.IsLegendVisible);
			var tap = (TapGestureRecognizer)info.FindByName<ContentView>("PlotOverlay").GestureRecognizers[0];
			tap.SendTapped(info.FindByName<ContentView>("PlotOverlay"));
			Assert.True(plot.IsLegendVisible);
			tap.SendTapped(info.FindByName<ContentView>("PlotOverlay"));
			Assert.False(plot.IsLegendVisible);

			var earlier = DateTime.Today.AddDays(-3);
			info.FindByName<DatePicker>("ChartDatePicker").Date = earlier;
			// Waiting for a different model object that is loaded avoids reading the old chart.
			WaitFor(() => viewModel.DefaultPlotModel != plot && viewModel.IsChartLoaded, "the earlier chart");
			Assert.Equal(DateTimeAxis.ToDouble(earlier), info.FindByName<OxyPlot.Xamarin.Forms.PlotView>("Plot").Model.Axes[0].Minimum);
		}

		[Fact]
		public void SiteOpenedWhileServerIsDownShowsEmptyTabs()
		{
			SignIn();
			var view = ((SiteListPage)Shown).FindByName<ListView>("SitesList");
			WaitFor(() => view.TemplatedItems.Count > 0, "the sites");
			// The server stops only after the list has loaded, so only the site's tabs meet it.
			Server.Dispose();
			view.NotifyRowTapped(1, 0, Group(view, 1)[0]);

			var site = (SitePage)Pushed;
			// Each tab still reaches IsLoaded, with an empty label and empty lists instead of an
			// error.
			WaitFor(() => site.Children.All(tab => ((BaseViewModel)tab.BindingContext).IsLoaded), "the site's tabs");
			Assert.Equal(string.Empty, site.Children[0].FindByName<Label>("PowerNowLabel").Text);
			Assert.Empty(All<ListView>(site.Children[1]).Single().TemplatedItems);
			Assert.Empty(site.Children[3].FindByName<ListView>("WeatherList").TemplatedItems);
		}

		[Fact]
		public void WeatherShowsTemperaturesInChosenUnits()
		{
			Settings.TemperatureUnits = "F";
			var site = OpenSite();
			var weather = (SiteWeatherPage)site.Children[3];
			var view = weather.FindByName<ListView>("WeatherList");
			WaitFor(() => view.TemplatedItems.Count == 5, "the forecast");

			var today = Texts(view.TemplatedItems[0]);
			// Skip(1) leaves out the first text of the row; only today's row has a "Now" value.
			Assert.Equal(new[] { "Sunny", "Now: 52 °F", "High: 58 °F", "Low: 30 °F" }, today.Skip(1));
			Assert.Equal(new[] { "Partly Cloudy", null, "High: 54 °F", "Low: 28 °F" }, Texts(view.TemplatedItems[1]).Skip(1));
			Assert.Contains("Abbott Farm", Texts(weather));

			Settings.TemperatureUnits = "C";
			// A new SiteWeatherPage is built after the unit change, and that page's list is then
			// checked.
			view = new SiteWeatherPage("101").FindByName<ListView>("WeatherList");
			WaitFor(() => view.TemplatedItems.Count == 5, "the forecast in Celsius");
			// These match the Fahrenheit values under (F − 32) × 5/9, rounded: 52 → 11, 58 → 14,
			// 30 → −1.
			Assert.Equal(new[] { "Now: 11 °C", "High: 14 °C", "Low: -1 °C" }, Texts(view.TemplatedItems[0]).Skip(2));
		}
	}
}
