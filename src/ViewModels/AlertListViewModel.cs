using PowerTrackMobile.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace PowerTrackMobile.ViewModels
{
  /// <summary>
  /// This class manages a list of alerts for a device. It is not view nor user-specific.
  /// </summary>
  internal class AlertListViewModel : BaseViewModel
  {
    #region Fields

    private ObservableCollection<AlertItemViewModel> _alertItems;
    private string _parentTitle;

    #endregion

    #region Properties
    
    /// <summary>
    /// An <see cref="ObservableCollection{T}"/> of <see cref="AlertItemViewModel"/>
    /// containing the list of alerts.
    /// </summary>
    public ObservableCollection<AlertItemViewModel> AlertItems
    {
      get
      {
        return _alertItems;
      }
      set
      {
        if (value != _alertItems)
        {
          _alertItems = value;
          OnPropertyChanged();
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

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="AlertListViewModel"/> class.
    /// </summary>
    public AlertListViewModel()
    {
      // Starts with an empty collection so bindings never see a null list.
      _alertItems = new ObservableCollection<AlertItemViewModel>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AlertListViewModel"/> class.
    /// </summary>
    /// <param name="alerts">An <see cref="IList{T}"/> of <see cref="AlertItemViewModel"/>
    /// to populate the <see cref="AlertItems"/> property.</param>
    public AlertListViewModel(IList<AlertItemViewModel> alerts)
    {
      // The collection is built from a copy of the given list, so later changes to that list do
      // not reach AlertItems.
      _alertItems = new ObservableCollection<AlertItemViewModel>(alerts);
    }

    public AlertListViewModel(IList<AlertItemViewModel> alerts, string parentTitle)
    {
      _alertItems = new ObservableCollection<AlertItemViewModel>(alerts);
      _parentTitle = parentTitle;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AlertListViewModel"/> class.
    /// </summary>
    /// <param name="alerts">An <see cref="IList{T}"/> of <see cref="AlertItem"/>
    /// objects to populate a list of alerts.</param>
    public AlertListViewModel(IList<AlertItem> alerts)
    {
      // Each alert is wrapped in its own view model; an empty list gives an empty collection, and
      // a null list throws in the foreach.
      List<AlertItemViewModel> viewModels = new List<AlertItemViewModel>();
      foreach (AlertItem alert in alerts)
      {
        viewModels.Add(new AlertItemViewModel(alert));
      }
      _alertItems = new ObservableCollection<AlertItemViewModel>(viewModels);
    }

    /// <summary>
    /// Every wrapped alert gets the same parent title as the list, so each item page can show which
    /// device it belongs to.
    /// </summary>
    public AlertListViewModel(IList<AlertItem> alerts, string parentTitle)
    {
      List<AlertItemViewModel> viewModels = new List<AlertItemViewModel>();
      foreach (AlertItem alert in alerts)
      {
        // The parent title is passed to each item as well as stored on the list.
        viewModels.Add(new AlertItemViewModel(alert, parentTitle));
      }
      _alertItems = new ObservableCollection<AlertItemViewModel>(viewModels);
      _parentTitle = parentTitle;
    }
  }
}
