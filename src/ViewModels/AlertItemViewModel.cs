using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using PowerTrackMobile.Helpers;
using PowerTrackMobile.Models;
using PowerTrackMobile.Services;
using PowerTrackMobile.Utilities;

using Xamarin.Forms;
using AppResources = PowerTrackMobile.Localization.AppResources;
using Settings = PowerTrackMobile.Utilities.Settings;

namespace PowerTrackMobile.ViewModels
{
  /// <summary>
  /// This class manages an alert item that has been selected from a list of alerts.
  /// </summary>
  internal class AlertItemViewModel : BaseViewModel
  {
    #region Fields

    private AlertItem _alertItem;
    private string _parentTitle;
    private string _updateFailed;

    #endregion

    #region Properties

    /// <summary>
    /// The <see cref="DateTime"/> indicating when the alert occurred.
    /// </summary>
    public DateTime Timestamp
    {
      get
      {
        return _alertItem.Timestamp;
      }
    }

    /// <summary>
    /// A <see cref="string"/> indicating when the alert occurred.
    /// </summary>
    public string TimestampString
    {
      get
      {
        // The "f" pattern gives the full date with a short time in the current culture.
        return _alertItem.Timestamp.ToString("f");
      }
    }

    /// <summary>
    /// The <see cref="int"/> indicating the code for the alert. For known alerts, use 
    /// the <see cref="Models.AlertKey"/> class.
    /// </summary>
    public int AlertCode
    {
      get
      {
        return _alertItem.AlertCode;
      }
    }

    /// <summary>
    /// The <see cref="string"/> describing the alert.
    /// </summary>
    public string Message
    {
      get
      {
        return _alertItem.Message;
      }
    }

    /// <summary>
    /// The <see cref="string"/> title of the alert.
    /// </summary>
    public string Title
    {
      get
      {
        return _alertItem.Title;
      }
    }

    /// <summary>
    /// The <see cref="AlertLevel"/> enum indicating the level of severity of the alert.
    /// </summary>
    public AlertLevel Level
    {
      get
      {
        return _alertItem.Level;
      }
      set
      {
        if (value != _alertItem.Level)
        {
          _alertItem.Level = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A <see cref="string"/> indicating the level of severity of the alert.
    /// </summary>
    public string LevelName
    {
      get
      {
        // Reads the localized text of the current Level, so it follows any change made through the
        // Level setter.
        return Level.GetLocalizedDescription();
      }
    }

    /// <summary>
    /// A <see cref="string"/> indicating the impact of the alert.
    /// </summary>
    public string Impact
    {
      get
      {
        // Impact is stored as a whole percentage, so it is divided by 100 before the "P" format
        // multiplies it back; an Impact of 25 becomes 0.25 and shows as "25.00 %" (culture
        // dependent).
        return (_alertItem.Impact / 100.0).ToString("P");
      }
    }

    /// <summary>
    /// A <see cref="bool"/> indicating whether or not the user has acknowledged the alert.
    /// </summary>
    public bool Acknowledged
    {
      get
      {
        return _alertItem.Acknowledged;
      }
      set
      {
        if (value != _alertItem.Acknowledged)
        {
          _alertItem.Acknowledged = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A <see cref="bool"/> indicating whether or not the user has resolved the 
    /// alert.
    /// </summary>
    public bool Resolved
    {
      get
      {
        return _alertItem.Resolved;
      }
      set
      {
        if (value != _alertItem.Resolved)
        {
          _alertItem.Resolved = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A <see cref="bool"/> indicating whether or not the user has marked the alert 
    /// to be ignored.
    /// </summary>
    public bool Ignore
    {
      get
      {
        return _alertItem.Ignore;
      }
      set
      {
        if (value != _alertItem.Ignore)
        {
          _alertItem.Ignore = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A <see cref="string"/> containing any notes the user has added to the alert.
    /// </summary>
    public string Notes
    {
      get
      {
        return _alertItem.Notes;
      }
      set
      {
        if (value != _alertItem.Notes)
        {
          _alertItem.Notes = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// The <see cref="TimeSpan"/> length of time of the alert.
    /// </summary>
    public TimeSpan Duration
    {
      get
      {
        return _alertItem.Duration;
      }
    }

    /// <summary>
    /// A <see cref="string"/> describing the length of time of the alert.
    /// </summary>
    public string DurationString
    {
      get
      {
        // Under one day the length is shown in minutes, otherwise in days, both rounded to two
        // places; 90 seconds shows as 1.5 minutes and 36 hours as 1.5 days.
        if (_alertItem.Duration.TotalDays < 1.0)
        {
          return string.Format(AppResources.TimeInMinutes, Math.Round(_alertItem.Duration.TotalMinutes, 2));
        }
        else
        {
          return string.Format(AppResources.TimeInDays, Math.Round(_alertItem.Duration.TotalDays, 2));
        }
      }
    }

    public string ParentTitle
    {
      get
      {
        return _parentTitle;
      }
      set
      {
        if (value != _parentTitle)
        {
          _parentTitle = value;
          OnPropertyChanged();
        }
      }
    }

    public string UpdateFailed
    {
      get
      {
        return _updateFailed;
      }
      set
      {
        if (value != _updateFailed)
        {
          _updateFailed = value;
          OnPropertyChanged();
        }
      }
    }

    public int AlertID
    {
      get
      {
        return _alertItem.AlertID;
      }
    }
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="AlertItemViewModel"/> class. 
    /// </summary>
    public AlertItemViewModel()
    {
      // The default constructor uses an empty AlertItem so the property getters have an item to
      // read.
      _alertItem = new AlertItem();
      SaveCommand = new Command(UpdateAlert);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AlertItemViewModel"/> class.
    /// </summary>
    /// <param name="alert">An <see cref="AlertItem"/> object to select and populate 
    /// the view model.</param>
    public AlertItemViewModel(AlertItem alert)
    {
      // The given item is held, not copied, so setters here change the caller's AlertItem.
      _alertItem = alert;
      SaveCommand = new Command(UpdateAlert);
    }

    public AlertItemViewModel(AlertItem alert, string parentTitle)
    {
      _alertItem = alert;
      _parentTitle = parentTitle;
      SaveCommand = new Command(UpdateAlert);
    }

    /// <summary>
    /// A command that can be bound to the save button in the selected alert page.
    /// </summary>
    public ICommand SaveCommand { get; protected set; }

    /// <summary>
    /// Update the notes for the alert.
    /// </summary>
    public async void UpdateAlert()
    {
      try
      {
        // IsLoading is set before the call and cleared in finally, so the busy state ends on
        // success, failure or exception.
        IsLoading = true;
        // Acknowledged, Resolved, Ignore and Notes are all sent together, so edits made through
        // the setters are only stored remotely when this runs.
        ResponseObject<bool> result = await PowerTrackService.UpdateAlertAsync(
          _alertItem.AlertID,
          Acknowledged,
          Resolved,
          Ignore,
          Notes,
          Settings.Username,
          Settings.Password);

        // A reply that is not OK keeps the service's own description; UpdateFailed is never
        // cleared on success, so an earlier message stays until it is replaced.
        if (!result.OK)
        {
          // alert failed to update
          UpdateFailed = result.Description;
        }
      }
      catch (Exception)
      {
        UpdateFailed = AppResources.UpdateAlertError;
      }
      finally
      {
        IsLoading = false;
      }
    }
  }
}
