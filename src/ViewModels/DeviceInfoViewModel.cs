using PowerTrackMobile.Models;
using PowerTrackMobile.Services;
using PowerTrackMobile.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using PowerTrackMobile.Helpers;
using Settings = PowerTrackMobile.Utilities.Settings;
using Xamarin.Forms;

namespace PowerTrackMobile.ViewModels
{
  /// <summary>
  /// This class manages a device selected on the site pages.
  /// </summary>
  internal class DeviceInfoViewModel : BaseViewModel
  {
    #region Fields

    private DeviceInfo _deviceInfo;
    private DateTime _date;
    private DeviceImages _deviceImages;
    private int _selectedImageNumber;
    private List<int> _numImagesOptions;
    private ObservableCollection<Grouping<string, DeviceDataItem>> _deviceDataTabs;

    #endregion

    #region Properties

    public ObservableCollection<Grouping<string, DeviceDataItem>> DeviceDataTabs
    {
      get
      {
        return _deviceDataTabs;
      }
      set
      {
        if (value != _deviceDataTabs)
        {
          _deviceDataTabs = value;
          OnPropertyChanged();
        }
      }
    }

    public IList<DeviceAttribute> DeviceSettings
    {
      get
      {
        return _deviceInfo.DeviceSettings;
      }
      set
      {
        if (value != _deviceInfo.DeviceSettings)
        {
          _deviceInfo.DeviceSettings = value;
          OnPropertyChanged();
        }
      }
    }

    public IList<DeviceAttribute> DeviceConfig
    {
      get
      {
        return _deviceInfo.DeviceConfig;
      }
      set
      {
        if (value != _deviceInfo.DeviceConfig)
        {
          _deviceInfo.DeviceConfig = value;
          OnPropertyChanged();
        }
      }
    }

    public IList<DeviceImage> DeviceImages
    {
      get
      {
        return _deviceImages.Images;
      }
      set
      {
        if (value != _deviceImages.Images)
        {
          _deviceImages.Images = value;
          OnPropertyChanged();
        }
      }
    }

    public DeviceSupportedChartItem DefaultChart { get; set; }

    public bool HasChart
    {
      get
      {
        return DefaultChart != null;
      }
    }

    /// <summary>
    /// A <see cref="string"/> containing the unique Device ID.
    /// </summary>
    public string DeviceID
    {
      get;
      set;
    }

    /// <summary>
    /// A <see cref="string"/> containing the unique ID of the site.
    /// </summary>
    public string SiteID
    {
      get;
      set;
    }

    /// <summary>
    /// A <see cref="DateTime"/> containing the date of the images found in the
    /// <see cref="DeviceImages"/> property.
    /// </summary>
    public DateTime Date
    {
      get
      {
        return _date;
      }
      set
      {
        // A new date reloads the images before the change is announced.
        if (value != _date)
        {
          _date = value;
          LoadDeviceImagesAsync();
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A <see cref="DateTime"/> containing the maximum date to show the images from.
    /// </summary>
    public DateTime MaxDate
    {
      get
      {
        // Read fresh on every access, so the latest selectable date moves forward with the clock.
        return DateTime.Now;
      }
    }

    /// <summary>
    /// A <see cref="DateTime"/> containing the minimum date to show the images from.
    /// </summary>
    public DateTime MinDate
    {
      get
      {
        return DateTime.MinValue;
      }
    }

    /// <summary>
    /// A <see cref="int"/> indicating the index of the item in the 
    /// <see cref="_numImagesOptions"/> <see cref="List{T}"/>.
    /// </summary>
    public int NumberOfImagesIndex
    {
      get
      {
        return _selectedImageNumber;
      }
      set
      {
        // A new index reloads the images at the new count; an index out of range throws when the
        // list is read.
        if (value != _selectedImageNumber)
        {
          _selectedImageNumber = value;
          LoadDeviceImagesAsync();
          OnPropertyChanged();
        }
      }
    }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceInfoViewModel"/> class.
    /// </summary>
    /// <param name="siteid">A <see cref="string"/> containing the Unique ID of the site.</param> 
    /// <param name="deviceid">A <see cref="string"/> containing the Device ID of 
    /// the device.</param>
    /// <param name="defaultCharts">A <see cref="IList{T}"/> containing chart
    /// information for the device.</param>
    public DeviceInfoViewModel(string siteid, string deviceid,
                               IList<DeviceSupportedChartItem> defaultCharts)
    {
      _date = DateTime.Now;
      // NumberOfImagesIndex picks from this list, so it must stay between 0 and 8; index 0 asks
      // for 6 images and index 8 for 144.
      _numImagesOptions = new List<int>() { 6, 10, 20, 30, 40, 50, 75, 100, 144 };

      _deviceInfo = new DeviceInfo();
      _deviceImages = new DeviceImages();

      // Only the first chart is used as the default; a null or empty list leaves DefaultChart null
      // and HasChart false.
      if (defaultCharts != null && defaultCharts.Count > 0)
      {
        DefaultChart = defaultCharts[0];
      }
      
      DeviceID = deviceid;
      SiteID = siteid;
      // Loading starts from the constructor, so SiteID and DeviceID have to be set before it.
      LoadDeviceInfoAsync();
      RefreshCommand = new Command(LoadDeviceInfoAsync);
    }

    public ICommand RefreshCommand { get; protected set; }

    /// <summary>
    /// An asynchronous method that loads the device info.
    /// </summary>
    private async void LoadDeviceInfoAsync()
    {
      // Both loads start without waiting for each other, and each clears IsLoading on its own, so
      // the busy flag can go false while the other is still loading.
      LoadDeviceDataAsync();
      LoadDeviceImagesAsync();
    }

    /// <summary>
    /// An asynchronous method that loads the device images.
    /// </summary>
    private async void LoadDeviceImagesAsync()
    {
      IsLoading = true;
      try
      {
        var result = await PowerTrackService.GetSiteDeviceImagesAsync(
          Settings.Username, Settings.Password, SiteID, DeviceID, 
          _numImagesOptions[NumberOfImagesIndex], Date.Year, Date.Month, Date.Day);
        // A missing reply gives an empty image set, so DeviceImages still has an object to read.
        _deviceImages = result.Data ?? new DeviceImages();
        OnPropertyChanged("DeviceImages");
      }
      finally
      {
        IsLoading = false;
      }
    }

    /// <summary>
    /// An asynchronous method that loads the device data.
    /// </summary>
    private async void LoadDeviceDataAsync()
    {
      IsLoading = true;
      try
      {
        var result = await PowerTrackService.GetSiteDeviceInfoAsync(Settings.Username,
          Settings.Password, SiteID, DeviceID);
        // A missing reply gives an empty DeviceInfo, so the settings, config and grouping below
        // still work.
        _deviceInfo = result.Data ?? new DeviceInfo();

        // Group data points by device table (will become the tabs)
        var groupedDataPoints =
          from dataPoint in _deviceInfo.DeviceDataTabItems.OrderBy(dataPoint => dataPoint.Address)
          group dataPoint by dataPoint.TableName into dataGroup
          orderby dataGroup.Key
          select new Grouping<string, DeviceDataItem>(dataGroup.Key, dataGroup);
        DeviceDataTabs =
          new ObservableCollection<Grouping<string, DeviceDataItem>>(groupedDataPoints);

        // These are raised by hand because _deviceInfo was replaced directly rather than through
        // the property setters.
        OnPropertyChanged("DeviceSettings");
        OnPropertyChanged("DeviceConfig");
        OnPropertyChanged("DeviceDataTabs");
        
      }
      finally
      {
        IsLoading = false;
      }
    }
  }
}
