/*
 * Fetches the weather readings for one site and wraps each reading in a WeatherItemViewModel for
 * display. The constructor sets up empty placeholders and then starts the load. Until the reply
 * arrives, bindings see an empty list and the placeholder's site name. After the load, both fields
 * point to new objects and one notification refreshes all bound properties.
 */
using PowerTrackMobile.ViewModels;
using Xamarin.Forms;
using System;
using PowerTrackMobile.Models;
using PowerTrackMobile.Services;
using System.Collections.ObjectModel;
using PowerTrackMobile.Utilities;

namespace PowerTrackMobile.ViewModels
{
    class SiteWeatherViewModel : BaseViewModel
    {
        #region Fields

        private WeatherList _siteWeather;
        private ObservableCollection<WeatherItemViewModel> _weatherItems;

        #endregion

        #region Public Properties

        /// <summary>
        /// Reads and writes the SiteName of whichever WeatherList is current. After a load, that is
        /// the list from the reply.
        /// </summary>
        public string SiteName
        {
            get { return _siteWeather.SiteName; }
            set
            {
                if (value != _siteWeather.SiteName)
                {
                    _siteWeather.SiteName = value;
                    OnPropertyChanged("SiteName");
                }
            }
        }

        public ObservableCollection<WeatherItemViewModel> WeatherItems
        {
            get { return _weatherItems; }
            set
            {
                if (value != _weatherItems)
                {
                    _weatherItems = value;
                    OnPropertyChanged("WeatherItems");
                }
            }
        }
        #endregion

        #region Constructor

        public SiteWeatherViewModel(string SiteID)
        {
            //Initializes this viewmodel's weather list and populates it
            _siteWeather = new WeatherList();
            // An empty collection is set before loading, so a binding made before the reply sees
            // no items rather than null.
            _weatherItems = new ObservableCollection<WeatherItemViewModel>();
            // The loader is async void, so the constructor returns before the weather data
            // arrives.
            LoadWeatherAsync(SiteID);
        }
        #endregion

        #region Private Methods

        private async void LoadWeatherAsync(string SiteID)
        {
            IsLoading = true;
            try
            {
                //Try to get the weather list from the powertrack service
                var getlistresp = await PowerTrackService.GetWeatherListAsync(Settings.Username, Settings.Password, SiteID);

                //Sets the weather list to the response data, then bundles each of the weather items into a view model instance
                // A missing reply gives an empty weather list.
                _siteWeather = getlistresp.Data ?? new WeatherList();

                // A new collection is built on each load instead of clearing the old one. The
                // change is announced by the notification below, not by the WeatherItems setter.
                _weatherItems = new ObservableCollection<WeatherItemViewModel>();

                foreach (WeatherItem item in _siteWeather.WeatherItems)
                {
                    _weatherItems.Add(new WeatherItemViewModel(item));
                }
                // Both fields were set directly, so this single empty-name notification is what
                // makes bindings re-read SiteName and WeatherItems.
                OnPropertyChanged(String.Empty);
            }
            finally {
                // Runs even when the fetch throws, so the loading indicator is always cleared.
                IsLoading = false;
            }
        }
        #endregion
    }
}
