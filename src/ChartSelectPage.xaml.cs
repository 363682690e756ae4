/*
 * Lets the user pick a chart type, then a device that supports it, then opens that chart. Choosing
 * a chart rebuilds the device list from the bound DeviceListViewModel, with an all-devices entry
 * first. The button logs an analytics event and opens a ChartsViewPage only when both lists have a
 * selection. Size changes switch the outer stack between horizontal and vertical.
 */
using System;
using System.Collections.ObjectModel;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PowerTrackMobile.Localization;
using PowerTrackMobile.Models;
using PowerTrackMobile.Utilities;
using PowerTrackMobile.ViewModels;

namespace PowerTrackMobile
{
    public partial class ChartSelectPage : ContentPage
    {
        /// <summary>
        /// Last size handled by OnSizeAllocated; both start at zero, so the first real allocation
        /// always counts as a change.
        /// </summary>
        private double width = 0;
        private double height = 0;

        public string SiteID;

        public ChartSelectPage()
        {
            InitializeComponent();
        }

        public ChartSelectPage(string SiteID)
        {
            InitializeComponent();
            this.SiteID = SiteID;
            // ChartItemSelected casts BindingContext to DeviceListViewModel, so only this
            // constructor gives that handler a usable context.
            this.BindingContext = new DeviceListViewModel(SiteID);
        }
	
        void ChartItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            DeviceSupportedChartItem chartSelection = e.SelectedItem as DeviceSupportedChartItem;

            var deviceSelectionList = new ObservableCollection<DeviceItemViewModel>();
            // This first entry has a null DeviceID, which the analytics call reports as "*All" and
            // which ChartViewModel receives unchanged.
            deviceSelectionList.Add(new DeviceItemViewModel(new DeviceItem() 
                { DeviceDescription = AppResources.AllDevices, DeviceID = null }) { SiteID = SiteID });
            
            var dl = (DeviceListViewModel)BindingContext;
            foreach (var x in dl.DeviceItems)
            {
                if (x.SupportedCharts != null)
                {
                    foreach (var s in x.SupportedCharts)
                    {
                        if (s.ChartType.Equals(chartSelection.ChartType))
                        {
                            deviceSelectionList.Add(x);
                            // Stops at the first match, so a device that lists the same chart type
                            // twice is added only once.
                            break;
                        }
                    }
                }
            }
            DevicesList.ItemsSource = deviceSelectionList;
        }

        void ChartButtonClicked(object sender, EventArgs e)
        {
            var d = DevicesList.SelectedItem as DeviceItemViewModel;
            var c = ChartsList.SelectedItem as DeviceSupportedChartItem;

            Global.MixpanelClient.TrackAsync("Chart Page Selected", new
            {
                UTCTime = DateTime.UtcNow,
                Locale = Settings.Locale.ToString(),
                ServerName = Settings.Server.Name,
                UserName = Settings.Username,
                DeviceId = (d != null ? d.DeviceID : null) ?? "*All",
                ChartType = c != null ? c.ChartType : null
            });

            // The event is tracked even when a selection is missing, but the page only opens with
            // both a chart and a device chosen.
            if (c != null && d != null)
            {
                var cvp = new ChartsViewPage();
                var cvm = new ChartViewModel(c, d.SiteID, d.DeviceID);
                cvp.BindingContext = cvm;
                cvp.Title = c.TranslatedChartType;
                cvp.FillDurationsBar();
            
                Navigation.PushAsync(cvp);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called

            // OnSizeAllocated can be called repeatedly with the same size, so orientation is only
            // reset when the size differs.
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // For example, 800 by 480 gives Horizontal, while 480 by 800 or a square size
                // gives Vertical.
                if (width > height)
                     (this.FindByName("OuterStack") as StackLayout).Orientation =
                        StackOrientation.Horizontal;
                else
                    (this.FindByName("OuterStack") as StackLayout).Orientation =
                        StackOrientation.Vertical;
            }
        }
    }
}
