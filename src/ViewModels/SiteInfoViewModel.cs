using PowerTrackMobile.ViewModels;
using Xamarin.Forms;
using System;
using PowerTrackMobile.Models;
using PowerTrackMobile.Services;
using OxyPlot;
using System.Windows.Input;
using PowerTrackMobile.Utilities;
using PowerTrackMobile.Localization;

namespace PowerTrackMobile.ViewModels
{
	class SiteInfoViewModel : BaseViewModel
	{
		#region Fields

		private SiteInfo _siteInfo;
        private DateTime _chartDate = DateTime.Now;
        private PlotModel _plotModel;
        private bool _isChartLoaded;
        private string _chartType;

		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the SiteID for the site that this view model is for.
		/// </summary>
		/// <value>The site ID.</value>
		public string SiteID { get; set; }

		/// <summary>
		/// Gets the kW production now. This refers to the plain number, and has no suffix.
		/// </summary>
		/// <value>The power now.</value>
		public double PowerNow
		{
			// These getters read _siteInfo. Until LoadInfoAsync replaces it, they read the empty
			// SiteInfo created in the constructor.
			get { return _siteInfo.PowerNowkW; }
		}

		public string PowerNowString
		{
			get { return _siteInfo.PowerNow ?? ""; }
		}

		/// <summary>
		/// The maximum kW that the site can produce.
		/// </summary>
		/// <value>The max power.</value>
		public double MaxPower
		{
			get { return _siteInfo.SiteSizekWPlain; }
		}

        public string ACPowerUnits
        {
            get {
                // Only the unit label changes here; values are not scaled. Above 5,000,000,000 kW
                // the label is TW, above 4500 kW it is MW, otherwise kW. A 4500 kW site still
                // shows kW, and a 4501 kW site shows MW.
                if (_siteInfo.SiteSizekWPlain > 5000000000.0f)
                    return $"({AppResources.TW})";
                else if (_siteInfo.SiteSizekWPlain > 4500.0f)
                    return $"({AppResources.MW})";
                else
                    return $"({AppResources.kW})";
            }
        }

		/// <summary>
		/// Gets the power scale interval. By default assumes 5 measurements for AC power. PowerScaleInterval * 5 == site kWp
		/// </summary>
		/// <value>The power scale interval.</value>
		public double PowerScaleInterval
		{
			// For example, a 1000 kW site gives steps of 200, and five steps reach 1000.
			get { return MaxPower / 5; }
		}

		/// <summary>
		/// The daily energy production. Includes units.
		/// </summary>
		/// <value>The site current.</value>
		public string SiteCurrent
		{
			get { return _siteInfo.SiteCurrent; }
		}


		public string SiteAddressStreet
		{
			get { return _siteInfo.SiteAddressStreet; }
		}

		public string SiteAddressCity
		{
			get { return _siteInfo.SiteAddressCity; }
		}

		public string SiteAddressState
		{
			get { return _siteInfo.SiteAddressState; }
		}

		public string SiteAddressPostalCode
		{
			get { return _siteInfo.SiteAddressPostalCode; }
		}

		public string SiteAddressCountry
		{
			get { return _siteInfo.SiteAddressCountry; }
		}

		public string SiteAddressLine2
		{
			// Null parts concatenate as empty text, so a site with no address shows ", " followed
			// by a space.
			get { return _siteInfo.SiteAddressCity + ", " + _siteInfo.SiteAddressState + " " + _siteInfo.SiteAddressPostalCode; }
		}


		public string SiteLogoURL
		{
			get { return _siteInfo.SiteLogoURL; }
		}


		public string SiteLastUpdated
		{
			get
			{
				// This measures the gap between SiteLastUpdate and SiteLastUpload, not the time
				// since now. Over 30 days it shows the upload date. Over 1 day it shows days, so a
				// 36-hour gap gives 1.5. Over 1 hour it shows hours, otherwise minutes. The clock
				// time is SiteLastUpdate shifted back by SiteTimezoneOffsetHours and then
				// converted to local time.
				var timeSinceUpdate = _siteInfo.SiteLastUpdate.Subtract(_siteInfo.SiteLastUpload);
				if (timeSinceUpdate.TotalDays > 30)
					return String.Format(AppResources.SiteLastUpdatedDate, _siteInfo.SiteLastUpload.ToString("d", Settings.Locale));
				else if (timeSinceUpdate.TotalDays > 1)
					return String.Format(AppResources.SiteLastUpdated, Math.Round(timeSinceUpdate.TotalDays, 1), AppResources.Days, _siteInfo.SiteLastUpdate.Subtract(new TimeSpan(_siteInfo.SiteTimezoneOffsetHours, 0, 0)).ToLocalTime().ToString("t", Settings.Locale));
				else if (timeSinceUpdate.TotalHours > 1)
					return String.Format(AppResources.SiteLastUpdated, Math.Round(timeSinceUpdate.TotalHours, 1), AppResources.Hours, _siteInfo.SiteLastUpdate.Subtract(new TimeSpan(_siteInfo.SiteTimezoneOffsetHours, 0, 0)).ToLocalTime().ToString("t", Settings.Locale));
				else
					return String.Format(AppResources.SiteLastUpdated, Math.Round(timeSinceUpdate.TotalMinutes, 1), AppResources.Minutes, _siteInfo.SiteLastUpdate.Subtract(new TimeSpan(_siteInfo.SiteTimezoneOffsetHours, 0, 0)).ToLocalTime().ToString("t", Settings.Locale));
			}
		}

        public DateTime ChartDate
        {
            get { return _chartDate; }
            set
            {
                if (_chartDate != value)
                {
                    _chartDate = value;
                    OnPropertyChanged("ChartDate");
                    // Every date change starts a new chart load that is not awaited, so SiteID
                    // must already be set.
                    LoadPlotAsync(SiteID);
                }
            }
        }

        public bool IsChartLoaded
        {
            get { return _isChartLoaded; }
            set
            {
                if (value != _isChartLoaded)
                {
                    _isChartLoaded = value;
                    OnPropertyChanged("IsChartLoaded");
                    // IsChartLoaded and IsChartLoading share one field, so each setter notifies
                    // both properties.
                    OnPropertyChanged("IsChartLoading");
                }
            }
        }

        public string ChartType
        {
            get { return _chartType; }
            set
            {
                if (value != _chartType)
                {
                    _chartType = value;
                    OnPropertyChanged("ChartType");
                }
            }
        }

        public bool IsChartLoading
        {
            get { return !_isChartLoaded; }
            set
            {
                // Equality here means the requested loading state differs from the current one,
                // because the field stores the opposite flag.
                if (value == _isChartLoaded)
                {
                    _isChartLoaded = !value;
                    OnPropertyChanged("IsChartLoading");
                    OnPropertyChanged("IsChartLoaded");
                }
            }
        }

		public PlotModel DefaultPlotModel
		{
			get { return _plotModel; }
			set
			{
				if (value != _plotModel)
				{
					_plotModel = value;
                    if (_plotModel != null)
                        _plotModel.IsLegendVisible = false;
					OnPropertyChanged("DefaultPlotModel");
				}
			}
		}
		#endregion

		#region Constructor

		public SiteInfoViewModel(string SiteID)
		{
            //Initializes this viewmodel's SiteInfo and populates it
            _siteInfo = new SiteInfo();
			// The load is not awaited. SiteID is only assigned once the service replies.
			LoadInfoAsync(SiteID);

            //Sets the command to run when plot is tapped
            PlotTappedCommand = new Command(TogglePlotLegend);
		}
		#endregion

        #region Commands

        /// <summary>
        /// Gets the plot tapped command.
        /// </summary>
        /// <value>The plot tapped command.</value>
        public ICommand PlotTappedCommand { get; protected set; }

        public async void TogglePlotLegend()
        {
            if (DefaultPlotModel != null)
            {
                DefaultPlotModel.IsLegendVisible = !DefaultPlotModel.IsLegendVisible;
                // InvalidatePlot(true) redraws the plot, which is needed for the legend change to
                // appear.
                DefaultPlotModel.InvalidatePlot(true);
                return;
            }
        }
        #endregion

        #region Private Methods
        private async void LoadInfoAsync(string SiteID)
		{
			IsLoading = true;
			try
			{
				//Try to get the site info based on the siteid that was sent over
				var getinforesp = await PowerTrackService.GetSiteInfoAsync(Settings.Username, Settings.Password, SiteID);

				// A missing reply gives an empty SiteInfo, as shown while loading.
				_siteInfo = getinforesp.Data ?? new SiteInfo();

				//Sets the site id on the view model to the object that was passed in
				this.SiteID = SiteID;

                //Attempt to Get the Production Chart
                try
                {
                    var getChart = await PowerTrackService.GetChartInfoAsync("Production", ChartDate.Day, ChartDate.Month, ChartDate.Year, "day", SiteID, "", Settings.Username, Settings.Password);

                    // Null production data is turned into an exception so that the catch falls
                    // back to the Performance chart. A failed production request falls back the
                    // same way.
                    if (getChart.Data == null)
                        throw new Exception();

                    DefaultPlotModel = getChart.Data;                  
                    ChartType = "Production";

                }
                //If not, Get the Performance Chart
                catch
                {
                    var getChart = await PowerTrackService.GetChartInfoAsync("Performance", ChartDate.Day, ChartDate.Month, ChartDate.Year, "day", SiteID, "", Settings.Username, Settings.Password);
                    DefaultPlotModel = getChart.Data;
                    ChartType = "Performance";
                }
			
				// Fields were assigned directly without their setters, so all bindings are
				// refreshed at once here.
				OnPropertyChanged(String.Empty);
			}
			finally {
				IsLoading = false;
                // The chart is marked loaded even when a request threw, so the chart spinner
                // always stops.
                IsChartLoaded = true;
			}
		}

        /// <summary>
        /// Uses the same Production-then-Performance fallback as LoadInfoAsync. A failure in the
        /// Performance request has no catch, and IsChartLoading is still cleared.
        /// </summary>
        private async void LoadPlotAsync(string SiteID)
        {
            IsChartLoading = true;
            try
            {
                try
                {
                    var getChart = await PowerTrackService.GetChartInfoAsync("Production", ChartDate.Day, ChartDate.Month, ChartDate.Year, "day", SiteID, "", Settings.Username, Settings.Password);

                    if (getChart.Data == null)
                        throw new Exception();

                    DefaultPlotModel = getChart.Data;
                    ChartType = "Production";
                }
                //If not, Get the Performance Chart
                catch
                {
                    var getChart = await PowerTrackService.GetChartInfoAsync("Performance", ChartDate.Day, ChartDate.Month, ChartDate.Year, "day", SiteID, "", Settings.Username, Settings.Password);
                    DefaultPlotModel = getChart.Data;
                    ChartType = "Performance";
                }
            }
            finally
            {
                IsChartLoading = false;
            }
        }
		#endregion
	}
}
