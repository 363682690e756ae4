/*
 * Sets up the app at launch and keeps login state and culture in step across its lifecycle. The
 * constructor configures Mixpanel globally to serialize with Json.NET and post over HttpClient,
 * then clears the stored password for installs whose saved version is below the forced-update
 * version. It then chooses MainPage or LoginPage from StayLoggedIn and the stored password.
 * OnStart and OnResume reapply the saved locale and, when still logged in, attach a new MenuPage
 * to MainPage. OnSleep clears the password unless the user chose to stay logged in, so the next
 * resume shows LoginPage.
 */
using System;
using System.Globalization;
using System.Net.Http;
using Mixpanel;
using Newtonsoft.Json;
using PowerTrackMobile.Localization;
using PowerTrackMobile.Services;
using PowerTrackMobile.Utilities;
using Xamarin.Forms;

namespace PowerTrackMobile
{
    public partial class App : Application
    {        
        public App()
        {
            InitializeComponent();

            // create static configuration to avoid setting globals on individual instances
            // specify how to serialize JSON string for MixpanelClient
            MixpanelConfig.Global.SerializeJsonFn = JsonConvert.SerializeObject;

            // specify how to POST requests for MixpanelClient
            MixpanelConfig.Global.AsyncHttpPostFn = async (url, stringContent) =>
            {
                using (var client = new HttpClient())
                {
                    // A post counts as sent only when the status is a success and the body is
                    // exactly "1"; any other body, such as an error text, returns false.
                    var response = await client.PostAsync(url, new StringContent(stringContent));
                    if (!response.IsSuccessStatusCode)
                        return false;

                    var responseContent = await response.Content.ReadAsStringAsync();
                    return responseContent == "1";
                }
            };
            
            // specify Mixpanel properties be sent in title case
            MixpanelConfig.Global.MixpanelPropertyNameFormat = MixpanelPropertyNameFormat.TitleCase;

            //logs out users if they are using an old version of the app            
            if (Settings.AppVersionNumber < Global.ForceUpdateVersion)
            {
                // The version check runs before the stored version is overwritten below. An empty
                // password then fails the check that follows, so an outdated install opens on
                // LoginPage.
                Settings.Password = string.Empty;
            }

            //save version number in settings            
            Settings.AppVersionNumber = double.Parse(DependencyService.Get<IInfoService>().AppVersionName, CultureInfo.InvariantCulture);

            if (Settings.StayLoggedIn && !string.IsNullOrEmpty(Settings.Password))
            {
                MainPage = new MainPage();
            }
            else
            {
                MainPage = new LoginPage();
            }
        }

        protected override void OnStart()
        {
            //localization updates
            var currentCulture = Settings.Locale;
            // The same culture goes to the resource strings, the platform localize service and the
            // default thread cultures, so text and number formatting agree.
            AppResources.Culture = currentCulture;

            var localizeService = DependencyService.Get<ILocalize>();
            localizeService.SetLocale(currentCulture);

            CultureInfo.DefaultThreadCurrentCulture = currentCulture;
            CultureInfo.DefaultThreadCurrentUICulture = currentCulture;

            if (Settings.StayLoggedIn && !string.IsNullOrEmpty(Settings.Password))
            {
                // The cast relies on the constructor having picked MainPage under this same
                // condition.
                var mainPage = (MainPage) MainPage;
                
                mainPage.Master = new MenuPage();
                var master = (MenuPage)mainPage.Master;
                master.MenuOptions.ItemSelected += mainPage.OnItemSelected;
                master.LogoutButton.Clicked += mainPage.OnLogoutButtonClicked;
            }
        }

        protected override void OnSleep()
        {
            // With StayLoggedIn set, the password survives sleep and OnResume reopens the menu
            // instead of the login page.
            if (!Settings.StayLoggedIn)
            {
                Settings.Password = string.Empty;
            }
        }

        protected override void OnResume()
        {
            //localization updates
            var currentCulture = Settings.Locale;
            AppResources.Culture = currentCulture;

            var localizeService = DependencyService.Get<ILocalize>();
            localizeService.SetLocale(currentCulture);

            CultureInfo.DefaultThreadCurrentCulture = currentCulture;
            CultureInfo.DefaultThreadCurrentUICulture = currentCulture;

            if (Settings.StayLoggedIn && !string.IsNullOrEmpty(Settings.Password))
            {
                var mainPage = (MainPage)MainPage;                
                
                // Each resume builds a fresh MenuPage, so the handlers are attached once to the
                // new menu and never stack on an old one.
                mainPage.Master = new MenuPage();
                var master = (MenuPage)mainPage.Master;
                master.MenuOptions.ItemSelected += mainPage.OnItemSelected;
                master.LogoutButton.Clicked += mainPage.OnLogoutButtonClicked;
            }
            else
            {
                // Reached when OnSleep cleared the password or the user never chose to stay logged
                // in.
                MainPage = new LoginPage();                
            }
        }

    }
}
