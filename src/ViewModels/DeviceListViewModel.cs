/*
 * Loads the devices of one site and exposes them, plus the charts they support, for binding. The
 * constructor stores the site ID, starts the first load and wires the refresh command to the same
 * loader, so a refresh repeats the whole fetch. Each load rebuilds both collections from a new
 * service reply and then raises one change notification for everything.
 */
using PowerTrackMobile.Models;
using PowerTrackMobile.Services;
using PowerTrackMobile.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace PowerTrackMobile.ViewModels
{
	class DeviceListViewModel : BaseViewModel
	{
		#region Fields

		private DeviceList _deviceList;
		private IList<DeviceItemViewModel> _searchableDevices;
		private string _siteID;
		private System.Collections.ObjectModel.ObservableCollection<DeviceItemViewModel> _deviceItems;
		private System.Collections.ObjectModel.ObservableCollection<DeviceSupportedChartItem> _allCharts;

		#endregion

		#region Public Properties
		public System.Collections.ObjectModel.ObservableCollection<DeviceItemViewModel> DeviceItems
		{
			get { return _deviceItems; }
			set
			{
				if (value != _deviceItems)
				{
					_deviceItems = value;
					OnPropertyChanged("DeviceItems");
				}
			}
		}

		public System.Collections.ObjectModel.ObservableCollection<DeviceSupportedChartItem> AllCharts
		{
			get { return _allCharts; }
			set
			{
				if (value != _allCharts)
				{
					_allCharts = value;
					OnPropertyChanged("AllCharts");
				}
			}
		}
		#endregion

		#region Constructor

		public DeviceListViewModel(string SiteID)
		{
			//Initializes this viewmodel's device list and populates it
			_deviceList = new DeviceList();
			_siteID = SiteID;
			// The loader is async void, so the constructor returns before any data arrives and
			// DeviceItems and AllCharts stay null until the first load finishes.
			LoadDeviceListAsync();
			//Sets the command to run when refreshing the list
			RefreshCommand = new Command(LoadDeviceListAsync);
		}
		#endregion

		#region Commands

		/// <summary>
		/// Gets the refresh command.
		/// </summary>
		/// <value>The refresh command.</value>
		public ICommand RefreshCommand { get; protected set; }

		#endregion

		#region Private Methods
		private async void LoadDeviceListAsync()
		{
			IsLoading = true;
			try
			{
				var deviceListResponse = await PowerTrackService.GetSiteDeviceListAsync(Settings.Username, Settings.Password, _siteID);

				//Sets the device list to the response data, then bundles each of the devices into a view model instance
				// A missing reply gives an empty device list.
				_deviceList = deviceListResponse.Data ?? new DeviceList();
				// This is rebuilt on every load, so a refresh replaces the old devices instead of
				// adding to them.
				_searchableDevices = new List<DeviceItemViewModel>();

				var charts = new List<DeviceSupportedChartItem>();
				foreach (var device in _deviceList.DeviceItems)
				{
					var deviceItem = new DeviceItemViewModel(device, _siteID);
					_searchableDevices.Add(deviceItem);

					// A device with no supported charts adds nothing to the combined chart list.
					if (deviceItem.SupportedCharts != null)
						charts.AddRange(deviceItem.SupportedCharts);
				}

				// Keeps only the first chart of each ChartType, in the order each type first
				// appears. For example, device A with [Power, Energy] and device B with [Power,
				// Irradiance] give [Power from A, Energy from A, Irradiance from B].
				_allCharts = new System.Collections.ObjectModel.ObservableCollection<DeviceSupportedChartItem>(charts.GroupBy(x => x.ChartType).Select(x => x.First()));

				// The backing fields are set directly, so no per-property notification fires. The
				// empty-name notification that follows tells bindings to re-read every property at
				// once.
				_deviceItems = new System.Collections.ObjectModel.ObservableCollection<DeviceItemViewModel>(_searchableDevices);
				OnPropertyChanged(String.Empty);
			}
			finally {
				// Runs even when the fetch throws, so the loading indicator never stays on.
				IsLoading = false;
			}
		}
		#endregion
	}
}
