using PowerTrackMobile.Models;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AppResources = PowerTrackMobile.Localization.AppResources;

namespace PowerTrackMobile.ViewModels
{
  /// <summary>
  /// This class manages a single device item, storing information about it such as
  /// its status, how long it has been reporting, its associated alerts, and 
  /// <see cref="DeviceSupportedChartItem"/> information.
  /// </summary>
  internal class DeviceItemViewModel : BaseViewModel
  {
    #region Fields

    private DeviceItem _deviceItem;
    private AlertListViewModel _alerts;
    private string _siteID;

    #endregion

    #region Properties

    /// <summary>
    /// A <see cref="string"/> containing the unique ID of the site the device belongs to.
    /// </summary>
    public string SiteID
    {
      get
      {
        return _siteID;
      }
      set
      {
        if (value != _siteID)
        {
          _siteID = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A <see cref="string"/> containing the unique ID of the device. This ID is 
    /// unique to the site.
    /// </summary>
    public string DeviceID
    {
      get
      {
        return _deviceItem.DeviceID;
      }
      set
      {
        if (value != _deviceItem.DeviceID)
        {
          _deviceItem.DeviceID = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A <see cref="string"/> describing the device.
    /// </summary>
    public string DeviceDescription
    {
      get
      {
        return _deviceItem.DeviceDescription;
      }
      set
      {
        if (value != _deviceItem.DeviceDescription)
        {
          _deviceItem.DeviceDescription = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A <see cref="float"/> containing the number of minutes since the last report
    /// of the device.
    /// </summary>
    public float MinutesSinceLastUpdate
    {
      get
      {
        return _deviceItem.MinutesSinceLastUpdate;
      }
      set
      {
        if (value != _deviceItem.MinutesSinceLastUpdate)
        {
          _deviceItem.MinutesSinceLastUpdate = value;
          OnPropertyChanged();
          // The text form is derived from this value, so it is notified too.
          OnPropertyChanged("MinutesSinceLastUpdateString");
        }
      }
    }

    /// <summary>
    /// A <see cref="string"/> containing a description of how long it has been since
    /// the last report of the device.
    /// </summary>
    public string MinutesSinceLastUpdateString
    {
      get
      {
        // Over a day shows days to one place, over an hour shows hours to one place, else raw
        // minutes; 90 minutes shows 1.5 hours and 2880 shows 2 days.
        TimeSpan time = TimeSpan.FromMinutes(MinutesSinceLastUpdate);
        if (time.TotalDays > 1.0)
        {
          return string.Format(AppResources.DeviceLastUpdated, Math.Round(time.TotalDays, 1), AppResources.Days);
        }
        else if (time.TotalHours > 1.0)
        {
          return string.Format(AppResources.DeviceLastUpdated, Math.Round(time.TotalHours, 1), AppResources.Hours);
        }
        else
        {
          // Minutes are not rounded, so fractions show as the service sent them.
          return string.Format(AppResources.DeviceLastUpdated, time.TotalMinutes, AppResources.Minutes);
        }
      }
    }

    /// <summary>
    /// A <see cref="string"/> containing the URL to download a thumbnail image 
    /// of the device from.
    /// </summary>
    public string ThumbnailUrl
    {
      get
      {
        return _deviceItem.ThumbnailUrl;
      }
      set
      {
        if (value != _deviceItem.ThumbnailUrl)
        {
          _deviceItem.ThumbnailUrl = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// An <see cref="int"/> indicating the number of alerts that are associated with
    /// the device.
    /// </summary>
    public int AlertCount
    {
      get
      {
        return _deviceItem.AlertCount;
      }
      set
      {
        if (_deviceItem.AlertCount != value)
        {
          _deviceItem.AlertCount = value;
          OnPropertyChanged();
          // ShowAlerts depends on AlertCount, so its change is raised here as well.
          OnPropertyChanged("ShowAlerts");
        }
      }
    }

    /// <summary>
    /// A <see cref="bool"/> indicating whether or not to display the associated 
    /// alerts.
    /// </summary>
    public bool ShowAlerts
    {
      get
      {
        return AlertCount > 0;
      }
    }

    /// <summary>
    /// An <see cref="AlertListViewModel"/> containing the list of alerts.
    /// </summary>
    public AlertListViewModel AlertItems
    {
      get
      {
        return _alerts;
      }
      set
      {
        if (value != _alerts)
        {
          _alerts = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// An <see cref="IList{T}"/> of <see cref="DeviceSupportedChartItem"/> items containing
    /// information about the charts.
    /// </summary>
    public IList<DeviceSupportedChartItem> SupportedCharts
    {
      get
      {
        return _deviceItem.SupportedCharts;
      }
      set
      {
        if (value != _deviceItem.SupportedCharts)
        {
          _deviceItem.SupportedCharts = value;
          if (_deviceItem.SupportedCharts != null)
          {
            // Remove returns false once no null is left, so this loop strips every null entry from
            // the list.
            while (_deviceItem.SupportedCharts.Remove(null)) { }
          }// Failsafe in case list has null elements

          OnPropertyChanged();
        }
      }
    }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceItemViewModel"/> class.
    /// </summary>
    public DeviceItemViewModel()
    {
      _deviceItem = new DeviceItem();
      _alerts = new AlertListViewModel();
      
      SiteID = string.Empty;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceItemViewModel"/> class.
    /// </summary>
    /// <param name="deviceItem">A <see cref="DeviceItem"/> object to populate the 
    /// view model.</param>
    public DeviceItemViewModel(DeviceItem deviceItem)
    {
      _deviceItem = deviceItem;
      // The device description becomes the parent title of the alert list and of each alert in it.
      _alerts = new AlertListViewModel(deviceItem.AlertList, deviceItem.DeviceDescription);
      
      // A device built without a site gets an empty site ID rather than null.
      SiteID = string.Empty;

      if (_deviceItem.SupportedCharts != null)
      {
        // Same null removal as the SupportedCharts setter, done here because the constructor sets
        // the field directly.
        while (_deviceItem.SupportedCharts.Remove(null)) { }
      }// Failsafe in case list has null elements
    }

    public DeviceItemViewModel(DeviceItem deviceItem, string siteid)
    {
      _deviceItem = deviceItem;
      _alerts = new AlertListViewModel(deviceItem.AlertList, deviceItem.DeviceDescription);

      // Set through the property, so a change notice is raised even while the object is being
      // built.
      SiteID = siteid;

      if (_deviceItem.SupportedCharts != null)
      {
        while (_deviceItem.SupportedCharts.Remove(null)) { }
      }// Failsafe in case list has null elements
    }
  }
}
