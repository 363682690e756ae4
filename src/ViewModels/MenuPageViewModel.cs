/*
 * Builds the side menu, which holds a single entry leading to the site list, and supplies a
 * version label for the menu page.
 */
using PowerTrackMobile.ViewModels;
using Xamarin.Forms;
using PowerTrackMobile.Models;
using System.Collections.ObjectModel;
using PowerTrackMobile.Services;
using PowerTrackMobile.Localization;
using MenuItem = PowerTrackMobile.Models.MenuItem;

namespace PowerTrackMobile.ViewModels
{
    class MenuPageViewModel : BaseViewModel
    {
        #region Fields

        private ObservableCollection<MenuItem> _menuItems;

        #endregion

        #region Public Properties

        public string VersionNumberText
        {
            // The app version name comes from the platform's IInfoService, looked up through
            // DependencyService each time this property is read.
            get { return AppResources.VersionPrefix + DependencyService.Get<IInfoService>().AppVersionName; }
        }

        public ObservableCollection<MenuItem> MenuOptions
        {
            get { return _menuItems; }
            set
            {
                if (value != _menuItems)
                {
                    _menuItems = value;
                    OnPropertyChanged("MenuOptions");
                }
            }
        }

        #endregion

        #region Constructor

        public MenuPageViewModel()
        {
            var items = new ObservableCollection<MenuItem>();

            var sitesMenuItem = new MenuItem();
            sitesMenuItem.Title = AppResources.MenuSitesTitle;
            sitesMenuItem.Detail = AppResources.MenuSitesDetail;
            // This stores the page type, not a page instance, so the page can be created when the
            // entry is chosen.
            sitesMenuItem.TargetType = typeof(SiteListPage);
            items.Add(sitesMenuItem);

            // Assigned through the property so that a change notification is raised.
            MenuOptions = items;
        }

        #endregion
    }
}
