/*
 * Loads every site the stored credentials can see and shows them as a filtered list, grouped
 * alphabetically. Both a finished load and any change to SearchText go through SearchCommand,
 * which rebuilds Sites from the unfiltered _searchableSites list. Because of this, a refresh keeps
 * the current filter. Until a load has filled _searchableSites, a search produces an empty Sites
 * collection.
 */
using PowerTrackMobile.ViewModels;
using Xamarin.Forms;
using System;
using PowerTrackMobile.Models;
using PowerTrackMobile.Services;
using System.Linq;
using System.Collections.ObjectModel;
using PowerTrackMobile.Helpers;
using System.Collections.Generic;
using PowerTrackMobile.Utilities;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace PowerTrackMobile.ViewModels
{
    class SiteListViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Holds the last reply's data, which can be null if the service returned none.
        /// </summary>
        private SiteList sList;
        /// <summary>
        /// The unfiltered source that every search filters. It is rebuilt on each successful load.
        /// </summary>
        private List<SiteItemViewModel> _searchableSites;
        /// <summary>
        /// The grouped, filtered result that the page binds to. It is replaced as a whole on each
        /// search.
        /// </summary>
        private ObservableCollection<Grouping<string, SiteItemViewModel>> _sites;
        #endregion

        #region Public Properties

        public ObservableCollection<Grouping<string, SiteItemViewModel>> Sites
        {
            get { return _sites; }
            set
            {
                if (value != _sites)
                {
                    _sites = value;
                    OnPropertyChanged("Sites");
                }
            }
        }

        private string _searchText = string.Empty;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (value != _searchText)
                {
                    // A null value becomes empty text, and empty text matches every site name.
                    _searchText = value != null ? value : string.Empty;
                    OnPropertyChanged("SearchText");
                    // Each change of the text, such as each keystroke, re-runs the search right
                    // away.
                    if (SearchCommand.CanExecute(null))
                        SearchCommand.Execute(_searchText);
                }
            }
        }
        #endregion

        #region Constructor

        public SiteListViewModel()
        {
            //Initializes this viewmodel's site list and populates it
            LoadListAsync();
			//Sets the command to run when refreshing the list
			RefreshCommand = new Command(LoadListAsync);
            //Sets the command to run when searching
            SearchCommand = new Command<string>((string sText) => { SearchCommandExecute(sText); });
        }
        #endregion

        #region Commands
        /// <summary>
        /// Gets the search command.
        /// </summary>
        /// <value>The search command.</value>
        public ICommand SearchCommand { get; protected set; }

        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        /// <value>The refresh command.</value>
        public ICommand RefreshCommand { get; protected set; }
        #endregion

        #region Private Methods

        /// <summary>
        /// On a fetch failure, it returns early and leaves the previous sites and groups in place.
        /// </summary>
        private async void LoadListAsync()
        {
            IsLoading = true;
            try
            {
                //Try to get the site list from the powertrack service
                var getlistresp = await PowerTrackService.GetSiteListAsync(Settings.Username, Settings.Password);
                sList = getlistresp.Data;
            }
            catch {
                IsLoading = false;
                return;
            }

            //Sets the site list to the response data, then bundles each of the sites into a view model instance
            _searchableSites = new List<SiteItemViewModel>();
            // With no data, _searchableSites is left empty and the search is not re-run, so Sites
            // keeps whatever groups it already showed.
            if (sList != null)
            {

                foreach (SiteItem site in sList.Sites)
                {
                    _searchableSites.Add(new SiteItemViewModel(site));
                }
                // Re-applies the current SearchText, so a refreshed list stays filtered the way
                // the user left it.
                if (SearchCommand.CanExecute(null))
                    SearchCommand.Execute(SearchText);
            }
            IsLoading = false;
        }

        private void SearchCommandExecute(string searchText)
        {
            if (searchText == null)
                searchText = string.Empty;

            // If no load has filled the source yet, it shows an empty list instead of filtering.
            if (_searchableSites == null)
            {
                Sites = new ObservableCollection<Grouping<string, SiteItemViewModel>>();
                return;
            }

            // Filters by a case-insensitive substring match, sorts by name, groups by ShortName,
            // then orders the groups by key. Names keep their sorted order inside each group. For
            // example, "Beta", "alpha" and "Bravo" searched with "a" give group "A" holding
            // [alpha] and group "B" holding [Beta, Bravo].
            var orderedGroups = from site in _searchableSites
                                                      where (site.SiteName.ToLower().Contains(searchText.ToLower()))
                                                      orderby site.SiteName
                                                      group site by site.ShortName into siteGroup
                                                      orderby siteGroup.Key
                                                      select new Grouping<string, SiteItemViewModel>(siteGroup.Key, siteGroup);

            // The assignment goes through the Sites setter, so the page is notified of the new
            // groups.
            Sites = new ObservableCollection<Grouping<string, SiteItemViewModel>>(orderedGroups);
        }
        #endregion
    }
}
