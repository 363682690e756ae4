using OxyPlot;
using PowerTrackMobile.Models;
using PowerTrackMobile.Services;
using PowerTrackMobile.Utilities;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using AppResources = PowerTrackMobile.Localization.AppResources;
using Settings = PowerTrackMobile.Utilities.Settings;

namespace PowerTrackMobile.ViewModels
{
  /// <summary>
  /// This class manages a chart selected on the device page.
  /// </summary>
  internal class ChartViewModel : BaseViewModel
  {
    #region Fields

    private DateTime _startDate;
    private string _duration;

    private DeviceSupportedChartItem _chartItem;
    private string _siteid;
    private string _deviceid;
    private PlotModel _plotModel;
    private IList<Tuple<string, string>> _durations;
    private bool _loadFailed;
    #endregion

    #region Properties


    public DateTime StartDate
    {
      get
      {
        return _startDate;
      }
      set
      {
        // Setting a new start date always reloads the chart, so SelectDuration only assigns
        // StartDate when it needs a reload and returns right after.
        if (value != _startDate)
        {
          _startDate = value;
          OnPropertyChanged();
          // Runs after the change notice, so the new date is already in place when the request
          // reads StartDate.
          LoadChartAsync();
        }
      }
    }

    public string Duration
    {
      get
      {
        return _duration;
      }
      set
      {
        if (value != _duration)
        {
          _duration = value;
          OnPropertyChanged();
        }
      }
    }

    
    public IList<Tuple<string, string>> DurationsAvailable
    {
      get
      {
        return _durations;
      }
      set
      {
        if (value != _durations)
        {
          _durations = value;
          OnPropertyChanged();
        }
      }
    }
    public DateTime MaxDate { get; set; }

    public DateTime MinDate { get; set; }

    /// <summary>
    /// A <see cref="string"/> uniquely identifying the site.
    /// </summary>
    public string SiteID
    {
      get
      {
        return _siteid;
      }
    }

    /// <summary>
    /// A <see cref="string"/> indicating the chart type.
    /// </summary>
    public string ChartType
    {
      get
      {
        return _chartItem.ChartType;
      }
    }

    /// <summary>
    /// A <see cref="PlotModel"/> containing chart information of the selected 
    /// device and chart.
    /// </summary>
    public PlotModel PlotModel
    {
      get
      {
        return _plotModel;
      }
      set
      {
        if (value != _plotModel)
        {
          _plotModel = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A <see cref="bool"/> indicating whether or not the chart failed to load.
    /// </summary>
    public bool LoadFailed
    {
      get
      {
        return _loadFailed;
      }
      set
      {
        if (value != _loadFailed)
        {
          _loadFailed = value;
          OnPropertyChanged();
        }
      }
    }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="ChartViewModel"/> class.
    /// </summary>
    /// <param name="chart">A <see cref="DeviceSupportedChartItem"/> containing chart
    /// information for the device.</param>
    /// <param name="siteid">A <see cref="string"/> containing the Unique ID of the site.</param> 
    /// <param name="deviceid">A <see cref="string"/> containing the Device ID of 
    /// the device.</param>
    public ChartViewModel(DeviceSupportedChartItem chart, string siteid, string deviceid)
    {
      _startDate = DateTime.Today;

      _chartItem = chart;
      _siteid = siteid;
      _deviceid = deviceid;
      MaxDate = DateTime.Today;
      // The lowest date allowed; "lifetime" moves the start to this value.
      MinDate = new DateTime(1899, 12, 31, 0, 0, 0, DateTimeKind.Utc);
      _durations = new List<Tuple<string, string>>();
      foreach (var item in _chartItem.Durations)
      {
        // Custom durations are left out of the list, compared without regard to case.
        if (item.Duration.ToLower().Equals("custom") || item.Duration.ToLower().Equals("customtime"))
        {
          // skip
          continue;
        }
        var tuple = new Tuple<string, string>(item.Duration, item.TranslatedDuration);
        _durations.Add(tuple);
      }

      DurationSelectedCommand = new Command<string>(SelectDuration);
      PlotTappedCommand = new Command(TogglePlotLegend);
    }

    /// <summary>
    /// A command that can be bound to a duration entry in the chart view page.
    /// </summary>
    public ICommand DurationSelectedCommand { get; protected set; }

    /// <summary>
    /// A command that can be bound to the plot area of the chart view, allowing the 
    /// user to tap the plot to toggle the visibility of the plot legend.
    /// </summary>
    public ICommand PlotTappedCommand { get; protected set; }

    /// <summary>
    /// Toggles the plot legend on and off.
    /// </summary>
    public async void TogglePlotLegend()
    {
      if (PlotModel != null)
      {
        // Flips the legend and redraws the plot with its data refreshed.
        PlotModel.IsLegendVisible = !PlotModel.IsLegendVisible;
        PlotModel.InvalidatePlot(true);
      }
    }

    /// <summary>
    /// An asynchronous method that loads the chart.
    /// </summary>
    private async void LoadChartAsync()
    {
      // LoadFailed is cleared before the request so an old failure does not stay on screen while
      // loading.
      IsLoading = true;
      LoadFailed = false;      // Start off assuming chart is loading properly
      try
      {
        ResponseObject<PlotModel> result = await PowerTrackService.GetChartInfoAsync(_chartItem.ChartType, 
          StartDate.Day, StartDate.Month, StartDate.Year, Duration, _siteid, _deviceid, 
          Settings.Username, Settings.Password);

        // The returned plot is shown even when the reply is not OK, so a failed load may clear the
        // chart.
        PlotModel = result.Data;
        if (!result.OK)
        {
          // Chart did not load
          LoadFailed = true;
        }
        else
        {
          LoadFailed = false;
        }
      }
      finally
      {
        IsLoading = false;
      }
    }

    /// <summary>
    /// Selects a new duration and updates the chart.
    /// </summary>
    /// <param name="durationSelected">A <see cref="string"/> containing the new 
    /// duration.</param>
    public void SelectDuration(string durationSelected)
    {
      // Duration is set first so that a reload triggered by a StartDate change already uses the
      // new period.
      Duration = durationSelected;
      var now = DateTime.Now;

      // Five-day and week views move the start back when fewer than that many days are shown; with
      // "now" at 12:00 on the 10th, a five-day view starts at 12:00 on the 5th.
      if (durationSelected.ToLower().Equals("fiveday") && now - StartDate < TimeSpan.FromDays(5))
      {
        StartDate = now - TimeSpan.FromDays(5);
        return;
      }

      if (durationSelected.ToLower().Equals("week") && now - StartDate < TimeSpan.FromDays(7))
      {
        StartDate = now - TimeSpan.FromDays(7);
        return;
      }

      // A month view in the current month starts on the first of the month unless it already does.
      if (durationSelected.ToLower().Equals("month"))
      {
        if (StartDate.Year == now.Year && StartDate.Month == now.Month && StartDate.Day != 1)
        {
          StartDate = new DateTime(now.Year, now.Month, 1);
          return;
        }
      }

      // A year view in the current year starts on January 1st unless it already does.
      if (durationSelected.ToLower().Equals("year"))
      {
        if (now.Year == StartDate.Year && (StartDate.Month != 1 || StartDate.Day != 1))
        {
          StartDate = new DateTime(now.Year, 1, 1);
          return;
        }
      }

      if (durationSelected.ToLower().Equals("lifetime") && StartDate != MinDate)
      {
        StartDate = MinDate;
        return;
      }
      
      // Reached only when the start date stays the same, so the chart is reloaded here for the new
      // duration.
      LoadChartAsync();
    }
  }
}
