/*
 * Tests the device tab of a site. It checks the four-device list with report age and alert count,
 * and pull to refresh. It also covers the device info page, whose tables fill from the server and
 * follow the screen orientation. Camera images are listed by date and count, and alert pages save
 * acknowledgements back to the server. OpenDeviceList stores the list in the devices field, which
 * IndexOf and the alert-icon lookup read, so each test calls it first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PowerTrackMobile.Utilities;
using PowerTrackMobile.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace PowerTrackMobile.Tests
{
	public class DeviceTests : AppHarness
	{
		/// <summary>
		/// Set by OpenDeviceList.
		/// </summary>
		ListView devices;

		ListView OpenDeviceList()
		{
			// Children[1] is the device tab; Single requires exactly one ListView on it.
			devices = All<ListView>(OpenSite().Children[1]).Single();
			// The rows are filled asynchronously; all four must be present before tests index into
			// them.
			WaitFor(() => devices.TemplatedItems.Count == 4, "the devices");
			return devices;
		}

		int IndexOf(string device)
		{
			// Finds a row by its first text, the device name; First throws if none matches.
			return Enumerable.Range(0, devices.TemplatedItems.Count).First(i => Texts(devices.TemplatedItems[i])[0] == device);
		}

		[Fact]
		public void DeviceListShowsReportAgeAndAlertCountAndRefreshes()
		{
			OpenDeviceList();

			// Each row reads: name, report age, alert count.
			Assert.Equal(new[] { "Inverter 1", "Reported 4 minutes ago", "1" }, Texts(devices.TemplatedItems[0]));
			Assert.Equal(new[] { "Inverter 2", "Reported 6 minutes ago", "2" }, Texts(devices.TemplatedItems[1]));
			Assert.Equal(new[] { "Site Camera", "Reported 12 minutes ago", "0" }, Texts(devices.TemplatedItems[3]));

			var before = devices.ItemsSource;
			devices.BeginRefresh();
			// The refresh is finished only once ItemsSource is a new object and IsRefreshing is
			// false again.
			WaitFor(() => devices.ItemsSource != before && !devices.IsRefreshing, "the reloaded devices");
			Assert.Equal(4, devices.TemplatedItems.Count);
		}

		[Fact]
		public void DeviceDetailsFillFromServerAndFollowOrientation()
		{
			OpenDeviceList();
			devices.NotifyRowTapped(IndexOf("Inverter 1"), devices.TemplatedItems[IndexOf("Inverter 1")]);

			var info = Assert.IsType<DeviceInfoPage>(Pushed);
			Assert.Equal("Inverter 1", info.Title);
			var config = info.FindByName<TableSection>("DeviceConfigSection");
			var settings = info.FindByName<TableSection>("DeviceSettingsSection");
			var data = info.FindByName<TableSection>("DeviceDataTabsSection");
			// Each section fills on its own, so the wait covers all three counts.
			WaitFor(() => config.Count == 3 && settings.Count == 2 && data.Count == 7, "the device details");

			Assert.Equal(new[] { "Model:", "PVI 250" }, Texts(((ViewCell)config[0]).View));
			Assert.Equal(new[] { "Export limit:", "100 %" }, Texts(((ViewCell)settings[0]).View));
			// Rows 0 and 4 of the data section are group headings with a single text.
			Assert.Equal(new[] { "AC" }, Texts(((ViewCell)data[0]).View));
			// A data row shows the name, two raw values and the scaled value with its unit.
			Assert.Equal(new[] { "AC Current", "40072", "2915", "291.5 A" }, Texts(((ViewCell)data[2]).View));
			Assert.Equal(new[] { "DC" }, Texts(((ViewCell)data[4]).View));

			var row = (Grid)((ViewCell)data[2]).View;
			// Landscape (640 × 360) shows the raw-value columns and lays the outer stack
			// horizontally.
			info.Layout(new Rectangle(0, 0, 640, 360));
			Assert.True(row.Children[1].IsVisible && row.Children[2].IsVisible);
			Assert.Equal(StackOrientation.Horizontal, info.FindByName<StackLayout>("OuterStack").Orientation);
			// Portrait hides the raw values and collapses column 1 to zero width.
			info.Layout(new Rectangle(0, 0, 360, 640));
			Assert.False(row.Children[1].IsVisible || row.Children[2].IsVisible);
			Assert.Equal(0, row.ColumnDefinitions[1].Width.Value);

			// The refresh replaces the cells, so a different first config cell shows the reload
			// happened.
			var firstConfigCell = config[0];
			All<Button>(info)[1].SendClicked();
			WaitFor(() => config.Count == 3 && config[0] != firstConfigCell, "the refreshed details");

			// Button 0 opens the Production chart for this device.
			All<Button>(info)[0].SendClicked();
			var chart = Assert.IsType<ChartsViewPage>(Pushed);
			Assert.Equal("Production", chart.Title);
			Assert.Equal("Production", ((ChartViewModel)chart.BindingContext).ChartType);
		}

		[Fact]
		public void CameraImagesFollowDateAndCount()
		{
			// Image times are formatted with Settings.Locale, so the expected strings are built
			// with the same culture.
			Settings.Locale = new CultureInfo("es-ES");
			OpenDeviceList();
			devices.NotifyRowTapped(IndexOf("Site Camera"), devices.TemplatedItems[IndexOf("Site Camera")]);
			var info = (DeviceInfoPage)Pushed;
			info.Layout(new Rectangle(0, 0, 360, 640));
			var images = info.FindByName<TableSection>("DeviceImagesSection");
			var viewModel = (DeviceInfoViewModel)info.BindingContext;
			// Waiting for the first load keeps it from landing after the date change.
			WaitFor(() => viewModel.IsLoaded, "the first images");

			// Two days back is a whole day at the site too, whatever its clock says.
			var earlier = DateTime.Today.AddDays(-2);
			All<DatePicker>(info.FindByName<StackLayout>("DeviceImagesDate")).Single().Date = earlier;
			// Seven rows hold six images; row 1 is 18:00 and row 2 is 17:30, so the images run
			// newest first in half-hour steps.
			WaitFor(() => images.Count == 7 && Texts(((ViewCell)images[1]).View).Single() == earlier.AddHours(18).ToString(Settings.Locale), "six images of that day");
			Assert.Equal(earlier.AddHours(17.5).ToString(Settings.Locale), Texts(((ViewCell)images[2]).View).Single());

			// Picker index 1 asks for ten images, giving 11 rows.
			info.FindByName<Picker>("NumberOfImagesPicker").SelectedIndex = 1;
			WaitFor(() => images.Count == 11, "ten images");

			info.Layout(new Rectangle(0, 0, 640, 360));
			// The landscape layout leaves 1 + 4 rows in the image section.
			Assert.Equal(1 + 4, images.Count);
		}

		[Fact]
		public void AlertsOpenOnePageEachAndSaveToServer()
		{
			OpenDeviceList();
			// The alert icon is the second Image in a device row; its first gesture recognizer
			// opens the alert list.
			Func<string, TapGestureRecognizer> alertIcon = device => (TapGestureRecognizer)All<Image>(((ViewCell)devices.TemplatedItems[IndexOf(device)]).View)[1].GestureRecognizers[0];

			alertIcon("Site Camera").SendTapped(null);
			var none = Assert.IsType<AlertListPage>(Pushed);
			// A device with no alerts still gets one child page, titled "No alerts".
			Assert.Equal("No alerts", none.Children.Single().Title);
			// Popping first means the next Pushed is the newly opened page.
			Pushed.Navigation.PopAsync();

			alertIcon("Inverter 1").SendTapped(null);
			var alerts = Assert.IsType<AlertListPage>(Pushed);
			Assert.Equal("Inverter 1", alerts.Title);
			// One AlertPage per alert: Inverter 1 has two.
			Assert.Equal(2, alerts.Children.Count);
			var page = (AlertPage)alerts.Children[0];
			Assert.Equal("Inverter 1", page.Title);
			Assert.Equal(new[] { "Inverter offline", "Inverter 1 stopped reporting power." }, Texts(page).Take(2));
			var table = All<TableView>(page).Single();
			// Row 2 of the first table section shows the alert level.
			Assert.Equal(new[] { "Level", "Critical" }, Texts(((ViewCell)table.Root[0][2]).View));
			Assert.Equal(new[] { "Level", "Info" }, Texts(((ViewCell)All<TableView>(alerts.Children[1]).Single().Root[0][2]).View));

			((SwitchCell)table.Root[1][0]).On = true;
			((SwitchCell)table.Root[1][1]).On = true;
			((SwitchCell)table.Root[1][2]).On = true;
			((EntryCell)table.Root[1][3]).Text = "Crew sent";
			var save = All<Button>(page).Single();
			// The save button stays disabled while saving, so waiting until it is enabled again
			// marks the request finished.
			save.SendClicked();
			WaitFor(() => save.IsEnabled, "the save");

			Pushed.Navigation.PopAsync();
			var before = devices.ItemsSource;
			devices.BeginRefresh();
			// Only a fresh device list shows the values stored by the server.
			WaitFor(() => devices.ItemsSource != before && !devices.IsRefreshing, "the reloaded devices");
			var saved = ((IEnumerable<DeviceItemViewModel>)devices.ItemsSource).First(d => d.DeviceDescription == "Inverter 1");
			// With alert 5001 acknowledged, resolved and ignored, the device's alert count drops
			// to 0.
			Assert.Equal(0, saved.AlertCount);
			var alert = saved.AlertItems.AlertItems.First(a => a.AlertID == 5001);
			Assert.True(alert.Acknowledged && alert.Resolved && alert.Ignore);
			Assert.Equal("Crew sent", alert.Notes);

			// With a changed password the server refuses the save, and its message becomes the
			// page's last text.
			Settings.Password = "changed";
			save.SendClicked();
			WaitFor(() => save.IsEnabled, "the refused save");
			Assert.Equal("Invalid user name or password.", Texts(page).Last());
		}
	}
}
