/*
 * Builds a swipeable carousel with one alert page per item in the bound view model's alert list.
 * The binding context must be set before InitalizePage is called, since the constructor only loads
 * the XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PowerTrackMobile.Localization;
using PowerTrackMobile.ViewModels;

namespace PowerTrackMobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlertListPage : CarouselPage
	{
        public AlertListPage()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Rebuilds the carousel from the current alert items. With no binding context or an empty
        /// list, the existing pages are left unchanged.
        /// </summary>
        public void InitalizePage()
        {
            if (BindingContext != null)
            {
                var vm = BindingContext as AlertListViewModel;
                if (vm.AlertItems.Count > 0)
                {
                    // Clearing first keeps repeated calls from stacking duplicate pages.
                    Children.Clear();
                    foreach (var item in vm.AlertItems)
                    {
                        AlertPage alert = new AlertPage();
                        alert.Title = item.Title;
                        // Each page binds to its own alert item.
                        alert.BindingContext = item;
                        alert.Title = item.ParentTitle;
                        Children.Add(alert);
                    }
                }
            }
        }
    }
}
