/*
 * Tests the chart flow of a site. A test picks a chart type and a device on the chart-select tab,
 * which pushes a ChartsViewPage, and then checks the OxyPlot model it shows across durations,
 * swipes, legend taps and a stopped server. Charts load asynchronously, so every plot assertion
 * first waits in Shows for a model that passes a predicate. That predicate also lets a test tell a
 * newly loaded plot from the one it already holds. OpenChart keeps the opened SitePage in the site
 * field for later waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using PowerTrackMobile.Models;
using PowerTrackMobile.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace PowerTrackMobile.Tests
{
	public class ChartTests : AppHarness
	{
		/// <summary>
		/// Set by OpenChart; read only by UnreachableServerShowsChartError, to wait for every tab
		/// before the server is stopped.
		/// </summary>
		SitePage site;

		/// <summary>
		/// Chooses a chart type and a device on the site's chart tab and opens the chart.
		/// </summary>
		ChartsViewPage OpenChart(string chartType, string device)
		{
			site = OpenSite();
			// Children[2] is the chart-select tab, matching the tab order SiteTests checks.
			var select = (ChartSelectPage)site.Children[2];
			var charts = select.FindByName<ListView>("ChartsList");
			// The chart types arrive asynchronously; selecting before ItemsSource is set would
			// have nothing to pick from.
			WaitFor(() => charts.ItemsSource != null, "the chart types");
			// First throws when no type has this translated name, so a wrong name fails here; the
			// type is chosen before the device because choosing it fills the device list.
			charts.SelectedItem = ((IEnumerable<DeviceSupportedChartItem>)charts.ItemsSource).First(c => c.TranslatedChartType == chartType);
			var devices = select.FindByName<ListView>("DevicesList");
			devices.SelectedItem = ((IEnumerable<DeviceItemViewModel>)devices.ItemsSource).First(d => d.DeviceDescription == device);
			// Single also fails the test if the select page gains a second button.
			All<Button>(select).Single().SendClicked();
			return (ChartsViewPage)Pushed;
		}

		[Fact]
		public void ChartSelectionListsTypesOnceAndDevicesOfChosenType()
		{
			var select = (ChartSelectPage)OpenSite().Children[2];
			var charts = select.FindByName<ListView>("ChartsList");
			WaitFor(() => charts.ItemsSource != null, "the chart types");
			// Each chart type appears once even though several devices support it.
			Assert.Equal(new[] { "Production", "Irradiance" }, ((IEnumerable<DeviceSupportedChartItem>)charts.ItemsSource).Select(c => c.TranslatedChartType));

			charts.SelectedItem = ((IEnumerable<DeviceSupportedChartItem>)charts.ItemsSource).First();
			var devices = select.FindByName<ListView>("DevicesList");
			// Choosing Production lists an "All devices" entry ahead of the individual inverters.
			Assert.Equal(new[] { "All devices", "Inverter 1", "Inverter 2" }, ((IEnumerable<DeviceItemViewModel>)devices.ItemsSource).Select(d => d.DeviceDescription));

			devices.SelectedItem = ((IEnumerable<DeviceItemViewModel>)devices.ItemsSource).First();
			All<Button>(select).Single().SendClicked();

			var page = Assert.IsType<ChartsViewPage>(Pushed);
			Assert.Equal("Production", page.Title);
			// The predicate accepts any plot, so this only waits for the first model to appear.
			var plot = Shows(page, p => true);
			Assert.Equal("Production", plot.Series[0].Title);
			// Axes[1] is the value axis: power charts use kW, while the column charts of longer
			// durations use kWh.
			Assert.Equal("kW", plot.Axes[1].Title);
		}

		[Fact]
		public void DurationsBarSwipesAndLegend()
		{
			var page = OpenChart("Irradiance", "Weather Station");
			var viewModel = (ChartViewModel)page.BindingContext;
			var bar = page.FindByName<StackLayout>("DurationsBar").Children.Cast<Button>().ToList();
			Assert.Equal(new[] { "Day", "5 Days", "Week", "Month", "Year", "Lifetime" }, bar.Select(b => b.Text));
			// The selected duration button takes AccentColor from the app resources and the others
			// PrimaryColor.
			Assert.Equal((Color)Application.Current.Resources["AccentColor"], bar[0].BackgroundColor);
			Assert.Equal("day", viewModel.Duration);
			var day = Shows(page, p => Starts(p, DateTime.Today));
			Assert.Equal("Weather Station", day.Series[0].Title);

			var overlay = page.FindByName<ContentView>("PlotOverlay");
			var tap = (TapGestureRecognizer)overlay.GestureRecognizers[0];
			// Reading the state first makes the toggle check hold whichever way the legend starts.
			bool legend = day.IsLegendVisible;
			tap.SendTapped(overlay);
			Assert.Equal(!legend, day.IsLegendVisible);

			bar[2].SendClicked();
			Assert.Equal((Color)Application.Current.Resources["PrimaryColor"], bar[0].BackgroundColor);
			Assert.Equal((Color)Application.Current.Resources["AccentColor"], bar[2].BackgroundColor);
			// The date picker keeps the date of "a week before now".
			var weekStart = DateTime.Now.AddDays(-7).Date;
			Assert.Equal(weekStart, viewModel.StartDate);
			var week = Shows(page, p => Starts(p, weekStart));
			// A week view spans seven days, so the axis maximum is the start plus 7 days.
			Assert.Equal(DateTimeAxis.ToDouble(weekStart.AddDays(7)), week.Axes[0].Maximum);

			var pan = (PanGestureRecognizer)overlay.GestureRecognizers[1];
			// One swipe is a complete pan with gesture id 1: start, a single update with
			// horizontal offset x and vertical offset 3, then completion.
			Action<double> swipe = x =>
			{
				pan.SendPanStarted(overlay, 1);
				pan.SendPan(overlay, x, 3, 1);
				pan.SendPanCompleted(overlay, 1);
			};
			// A rightward pan of 120 moves one period back, to weekStart minus 7 days.
			swipe(120);
			Assert.Equal(weekStart.AddDays(-7), viewModel.StartDate);
			Shows(page, p => Starts(p, weekStart.AddDays(-7)));
			// A leftward pan moves forward again, back to weekStart.
			swipe(-120);
			Assert.Equal(weekStart, viewModel.StartDate);
			Shows(page, p => Starts(p, weekStart));
			// Moving forward past the current week is refused, so the start stays at weekStart.
			swipe(-120);
			Assert.Equal(weekStart, viewModel.StartDate);
			swipe(-120);
			// A rightward pan of only 8 leaves the start unchanged, unlike the 120 one above.
			swipe(8);
			Assert.Equal(weekStart, viewModel.StartDate);
		}

		[Fact]
		public void LongerDurationsMoveStartAndShowEnergyColumns()
		{
			var page = OpenChart("Production", "Inverter 1");
			var viewModel = (ChartViewModel)page.BindingContext;
			var bar = page.FindByName<StackLayout>("DurationsBar").Children.Cast<Button>().ToList();
			// Waits for the first plot before switching duration.
			Shows(page, p => true);

			// The site's clock runs behind this machine's, so its last day, month or year may still
			// be the one before.
			bar[3].SendClicked();
			Assert.Equal(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1), viewModel.StartDate);
			// A category x axis marks the energy column chart that replaces the time-based Day
			// plot.
			var month = Shows(page, p => p.Axes[0] is CategoryAxis);
			// One column per elapsed day of the month; on the 10th this allows 9 or 10.
			Assert.InRange(Labels(month).Count, DateTime.Now.Day - 1, DateTime.Now.Day);
			// Labels are the day numbers 1, 2, … up to the column count.
			Assert.Equal(Enumerable.Range(1, Labels(month).Count).Select(d => d.ToString()), Labels(month));
			Assert.Equal("kWh", month.Axes[1].Title);

			bar[4].SendClicked();
			Assert.Equal(new DateTime(DateTime.Now.Year, 1, 1), viewModel.StartDate);
			// The month plot also has a category axis, so it is excluded to wait for the new year
			// plot.
			var year = Shows(page, p => p != month && p.Axes[0] is CategoryAxis);
			// One column per month so far; in March that allows 2 or 3.
			Assert.InRange(((ColumnSeries)year.Series[0]).Items.Count, DateTime.Now.Month - 1, DateTime.Now.Month);
			Assert.All(Labels(year), label => Assert.EndsWith(" " + DateTime.Now.Year, label));

			bar[5].SendClicked();
			Assert.Equal(viewModel.MinDate, viewModel.StartDate);
			// Lifetime columns are labelled by year, and in the test data the first label is
			// "2014".
			var lifetime = Shows(page, p => Labels(p).Count > 0 && Labels(p)[0] == "2014");
			// In 2024, for example, this allows 10 or 11 year labels.
			Assert.InRange(Labels(lifetime).Count, DateTime.Now.Year - 2014, DateTime.Now.Year - 2014 + 1);
			Assert.True(((ColumnSeries)lifetime.Series[0]).Items[0].Value > 0);

			// A month view of this month in an earlier year keeps its start.
			var lastYear = new DateTime(DateTime.Now.Year - 1, DateTime.Now.Month, 15);
			// Setting the date reloads the lifetime chart; waiting for a plot other than lifetime
			// lets that load finish before Month is clicked.
			page.FindByName<DatePicker>("StartDatePicker").Date = lastYear;
			Shows(page, p => p != lifetime);
			bar[3].SendClicked();
			// Unlike the current month, which starts on the 1st, this start keeps its 15th.
			Assert.Equal(lastYear, viewModel.StartDate);
			var earlier = Shows(page, p => Labels(p).Count > 0 && Labels(p)[0] == "15");
			// The view holds as many day columns as that month has days, beginning at the 15th.
			Assert.Equal(DateTime.DaysInMonth(lastYear.Year, lastYear.Month), Labels(earlier).Count);
		}

		[Fact]
		public void UnreachableServerShowsChartError()
		{
			var page = OpenChart("Production", "Inverter 2");
			var label = page.FindByName<Label>("LoadFailedLabel");
			Shows(page, p => true);
			Assert.False(label.IsVisible);
			// Every tab must report IsLoaded before the server stops, so the failure that follows
			// comes from the chart request alone.
			WaitFor(() => site.Children.All(tab => ((BaseViewModel)tab.BindingContext).IsLoaded), "the site's tabs");

			Server.Dispose();
			// Clicking Day makes the chart reload against the stopped server.
			page.FindByName<StackLayout>("DurationsBar").Children.Cast<Button>().First().SendClicked();

			WaitFor(() => label.IsVisible, "the chart error");
			Assert.Equal("The chart could not be loaded.", label.Text);
			// The failed load clears PlotModel instead of keeping the previous chart.
			Assert.Null(((ChartViewModel)page.BindingContext).PlotModel);
		}

		/// <summary>
		/// Waits for the chart page to show a plot that passes a check.
		/// </summary>
		static PlotModel Shows(ChartsViewPage page, Func<PlotModel, bool> check)
		{
			// The model is read again on each call because every load puts a new PlotModel on the
			// view.
			Func<PlotModel> current = () => page.FindByName<OxyPlot.Xamarin.Forms.PlotView>("Plot").Model;
			WaitFor(() => current() != null && check(current()), "the chart");
			return current();
		}

		static bool Starts(PlotModel plot, DateTime start) => plot.Axes[0].Minimum == DateTimeAxis.ToDouble(start);

		/// <summary>
		/// Non-category axes give an empty list, so predicates can check Count before reading the
		/// first label.
		/// </summary>
		static List<string> Labels(PlotModel plot) => (plot.Axes[0] as CategoryAxis)?.Labels ?? new List<string>();
	}
}
