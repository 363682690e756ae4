/*
 * Code-behind for a page that builds table cells by hand from a DeviceInfoViewModel to show a
 * device's configuration, settings, data tabs and images. devicePropertyChanged sends each
 * view-model property change to the rebuild method for that section, and an empty property name
 * rebuilds all four. Each rebuild clears its section before adding ViewCells. OnSizeAllocated
 * stores the page size that the data-tab builder reads to hide two columns when the page is not
 * wider than tall, and it recomputes how many images fit per row. The view-chart handler logs an
 * analytics event and then pushes a chart page for the device's default chart.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PowerTrackMobile.Helpers;
using PowerTrackMobile.Models;
using PowerTrackMobile.ViewModels;
using PowerTrackMobile.Utilities;

namespace PowerTrackMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceInfoPage : ContentPage
    {
        /// <summary>
        /// Last size seen by OnSizeAllocated. Both start at 0, so any rebuild before the first
        /// allocation sees width &lt;= height and builds the narrow data-tab layout.
        /// </summary>
        double width;
        double height;
        /// <summary>
        /// Number of image columns in each image row. Starts at 1 and is recomputed from the width
        /// in OnSizeAllocated.
        /// </summary>
        int imagesPerRow = 1;

        /// <summary>
        /// Leaves BindingContext unset, so the update methods receive null and only clear their
        /// sections.
        /// </summary>
        public DeviceInfoPage()
        {
            InitializeComponent();
        }

        public DeviceInfoPage(string DeviceID, string SiteID, IList<DeviceSupportedChartItem> DefaultCharts)
        {
            InitializeComponent();

            // The view model takes the site ID first, unlike this constructor's parameter order.
            BindingContext = new DeviceInfoViewModel(SiteID, DeviceID, DefaultCharts);
        }

        /// <summary>
        /// The four checks are independent, so one event can rebuild several sections. An empty
        /// PropertyName matches every check and rebuilds all of them. The "as" cast yields null for
        /// any other BindingContext type, and each update method then shows nothing.
        /// </summary>
        public void devicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			var deviceInfo = BindingContext as DeviceInfoViewModel;

            if(e.PropertyName == nameof(DeviceInfoViewModel.DeviceConfig) || e.PropertyName == "")
                UpdateDeviceConfig(deviceInfo);
            if (e.PropertyName == nameof(DeviceInfoViewModel.DeviceSettings) || e.PropertyName == "")
                UpdateDeviceSettings(deviceInfo);
            if (e.PropertyName == nameof(DeviceInfoViewModel.DeviceDataTabs) || e.PropertyName == "")
                UpdateDeviceDataTabs(deviceInfo);
            if (e.PropertyName == nameof(DeviceInfoViewModel.DeviceImages) || e.PropertyName == "")
                UpdateDeviceImages(deviceInfo);   
        }

        /// <summary>
        /// Clears first so old rows disappear even when the new config is null or empty. Builds one
        /// row per attribute, with the name on the left and the value on the right.
        /// </summary>
        void UpdateDeviceConfig(DeviceInfoViewModel deviceInfo) {
            DeviceConfigSection.Clear();
            if (deviceInfo == null || deviceInfo.DeviceConfig == null || deviceInfo.DeviceConfig.Count < 1)
                return;

            foreach (var attribute in deviceInfo.DeviceConfig) {
                var cell = new ViewCell();

                var grid = new StackLayout { Orientation = StackOrientation.Horizontal };
                // Substring(2) drops the first two characters of each name, so a name "xxTemp" is
                // shown as "Temp:". Names must be at least two characters long.
                var name = new Label { Text = attribute.Name.Substring(2) + ":", HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, true) };
                grid.Children.Add(name);

                var value = new Label { Text = attribute.Value, HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true) };
                grid.Children.Add(value);

                cell.View = grid;
                DeviceConfigSection.Add(cell);
            }
        }

        /// <summary>
        /// Same row layout as the config section, but the full attribute name is shown.
        /// </summary>
        void UpdateDeviceSettings(DeviceInfoViewModel deviceInfo) {
            DeviceSettingsSection.Clear();
            if (deviceInfo == null || deviceInfo.DeviceSettings == null || deviceInfo.DeviceSettings.Count < 1)
                return;

            foreach (var attribute in deviceInfo.DeviceSettings) {
                var cell = new ViewCell();

                var grid = new StackLayout { Orientation = StackOrientation.Horizontal };
                var name = new Label { Text = attribute.Name + ":", HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, true) };
                grid.Children.Add(name);

                var value = new Label { Text = attribute.Value, HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true) };
                grid.Children.Add(value);

                cell.View = grid;
                DeviceSettingsSection.Add(cell);
            }
        }

        /// <summary>
        /// Each tab is read as a keyed group. It adds a bold header cell with the key, then a
        /// column-title row, then one row per item in the group.
        /// </summary>
        void UpdateDeviceDataTabs(DeviceInfoViewModel deviceInfo) {
            DeviceDataTabsSection.Clear();
            if (deviceInfo == null || deviceInfo.DeviceDataTabs == null || deviceInfo.DeviceDataTabs.Count < 1)
                return;

            foreach (var tab in deviceInfo.DeviceDataTabs) {
                ViewCell cell;

                // Header
                cell = new ViewCell();
                // Device.OnPlatform picks the horizontal margin per platform, in iOS, Android,
                // Windows Phone order.
                var title = new Label { Text = tab.Key, FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(Device.OnPlatform(40, 32, 20), 0) };
                cell.View = title;
                DeviceDataTabsSection.Add(cell);

                // Column Titles
                cell = new ViewCell();
                {
                    // Uses the same 2:1:1:1 star columns as the data rows so the titles line up
                    // with the values below.
                    var grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                    grid.Children.Add(new Label { Text = Localization.AppResources.Name, HorizontalTextAlignment = TextAlignment.Start, FontAttributes = FontAttributes.Bold }, 0, 0);
                    grid.Children.Add(new Label { Text = Localization.AppResources.Address, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold }, 1, 0);
                    grid.Children.Add(new Label { Text = Localization.AppResources.Raw, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold }, 2, 0);
                    grid.Children.Add(new Label { Text = Localization.AppResources.Calculated, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold }, 3, 0);

                    // In the narrow layout the Address and Raw columns collapse to zero width and
                    // their labels are hidden. That leaves Name with 2/3 of the width and
                    // Calculated with 1/3. Children[1] and [2] depend on the add order name,
                    // address, raw, calculated, and OnSizeAllocated uses the same indexes.
                    if (width <= height) {
                        grid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Absolute);
                        grid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Absolute);
                        grid.Children[1].IsVisible = false;
                        grid.Children[2].IsVisible = false;
                    }

                    cell.View = grid;
                    DeviceDataTabsSection.Add(cell);
                }

                // One grid row per item, using the same columns and hiding rule as the title row.
                foreach (var data in tab) {
                    cell = new ViewCell();
                    var grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                    var name = new Label { Text = data.Name };
                    var addr = new Label { Text = data.Address.ToString() };
                    var raw = new Label { Text = data.Value };
                    var val = new Label { Text = data.Value2 };

                    name.HorizontalTextAlignment = TextAlignment.Start;
                    addr.HorizontalTextAlignment = TextAlignment.End;
                    raw.HorizontalTextAlignment = TextAlignment.End;
                    val.HorizontalTextAlignment = TextAlignment.End;

                    grid.Children.Add(name, 0, 0);
                    grid.Children.Add(addr, 1, 0);
                    grid.Children.Add(raw, 2, 0);
                    grid.Children.Add(val, 3, 0);

                    // Must match the title row's hiding so that header and values stay aligned.
                    if (width <= height) {
                        grid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Absolute);
                        grid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Absolute);
                        grid.Children[1].IsVisible = false;
                        grid.Children[2].IsVisible = false;
                    }


                    cell.View = grid;
                    DeviceDataTabsSection.Add(cell);
                }
            }
        }

        /// <summary>
        /// Reads the section's first cell before clearing and adds it back, so that cell survives
        /// every rebuild. The section must already hold at least one cell.
        /// </summary>
        void UpdateDeviceImages(DeviceInfoViewModel deviceInfo) {
            var date = DeviceImagesSection[0];
            DeviceImagesSection.Clear();
            DeviceImagesSection.Add(date);
            if (deviceInfo == null || deviceInfo.DeviceImages == null || deviceInfo.DeviceImages.Count < 1)
                return;

            // Steps through the images in chunks of imagesPerRow. Example: 5 images at 2 per row
            // gives i = 0, 2, 4, so three rows.
            for (int i = 0; i < deviceInfo.DeviceImages.Count; i+= imagesPerRow) {
                var cell = new ViewCell();
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // A column is added for every slot even when there is no image for it. A short
                // last row therefore keeps each image the same width as in the full rows.
                for (int j = 0; j < imagesPerRow; j++) {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    if (i+j < deviceInfo.DeviceImages.Count) {
                        var image = new Image();
                        // ImageURL must be an absolute URI, or the Uri constructor throws.
                        image.Source = ImageSource.FromUri(new Uri(deviceInfo.DeviceImages[i+j].ImageURL));
                        var label = new Label();
                        // The file date is formatted with Settings.Locale as the format provider.
                        label.Text = deviceInfo.DeviceImages[i+j].FileDateTime.ToString(Settings.Locale);
                        label.HorizontalTextAlignment = TextAlignment.Center;
                        var stack = new StackLayout();
                        stack.Orientation = StackOrientation.Vertical;
                        stack.Children.Add(image);
                        stack.Children.Add(label);
                        grid.Children.Add(stack, j, 0);
                    }
                }
                 
                cell.View = grid;
                DeviceImagesSection.Add(cell);
            }
        }

        /// <summary>
        /// Uses the view model's DefaultChart both for the tracking data and for the chart page
        /// that is opened.
        /// </summary>
        public void OnViewChartClicked(object sender, EventArgs e) {
            var deviceInfo = BindingContext as DeviceInfoViewModel;
            // TrackAsync is not awaited, so the page opens without waiting for tracking to finish.
            Global.MixpanelClient.TrackAsync("Chart Page Selected From Device", new {
                Date = DateTime.UtcNow,
                Locale = Settings.Locale.ToString(),
                ServerURL = Settings.Server.Name,
                User = Settings.Username,
                SourceId = deviceInfo.DeviceID,
                ChartType = deviceInfo.DefaultChart.ChartType
            });

            var chartPage = new ChartsViewPage();
            // The chart page is bound and titled before FillDurationsBar is called on it.
            chartPage.BindingContext = new ChartViewModel(deviceInfo.DefaultChart, deviceInfo.SiteID, deviceInfo.DeviceID);
            chartPage.Title = deviceInfo.DefaultChart.TranslatedChartType;
            chartPage.FillDurationsBar();

            // PushAsync is not awaited, so the handler returns before the navigation completes.
            Navigation.PushAsync(chartPage);
        }

        /// <summary>
        /// Layout can report the same size more than once. The guard does the work only when the
        /// size changes, and it stores the new size before anything reads it.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);

            if (width != this.width || height !=  this.height) {
                this.width = width;
                this.height = height;

                // Only a page strictly wider than tall counts as landscape; a square page takes
                // the portrait branch, matching width <= height in the builders. Header cells hold
                // a Label rather than a Grid, so the cast gives null and they are skipped.
                if (width > height) {
                    OuterStack.Orientation = StackOrientation.Horizontal;
                    foreach (var cell in DeviceDataTabsSection) {
                        var grid = (cell as ViewCell).View as Grid;
                        if (grid != null) {
                            grid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                            grid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                            grid.Children[1].IsVisible = true;
                            grid.Children[2].IsVisible = true;
                        }
                    }

                } else {
                    // Portrait hides the same two columns in every existing row, as
                    // UpdateDeviceDataTabs does when building rows.
                    OuterStack.Orientation = StackOrientation.Vertical;
                    foreach (var cell in DeviceDataTabsSection) {
                        var grid = (cell as ViewCell).View as Grid;
                        if (grid != null) {
                            grid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Absolute);
                            grid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Absolute);
                            grid.Children[1].IsVisible = false;
                            grid.Children[2].IsVisible = false;
                        }
                    }

                }


                // One image per 200 units of width beyond the first 200, using integer division,
                // with a minimum of one. For example, width 640 gives 1 + 440/200 = 3, width 360
                // gives 1, and width 0 gives 1 + (-1) = 0, which Math.Max raises to 1.
                int newImagesPerRow = Math.Max(1, 1 + ((int)width - 200) / 200);
                if (imagesPerRow != newImagesPerRow) {
                    imagesPerRow = newImagesPerRow;
                    // The image section is rebuilt only when the per-row count changes, not on
                    // every resize.
                    UpdateDeviceImages(BindingContext as DeviceInfoViewModel);
                }

            }
        }
    }
}
