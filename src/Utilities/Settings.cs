using Xamarin.Forms;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using PowerTrackMobile.Localization;
using System.Globalization;

namespace PowerTrackMobile.Utilities
{
	/// <summary>
	/// This is the Settings static class that can be used in your Core solution or in any
	/// of your client applications. All settings are laid out the same exact way with getters
	/// and setters.
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// The current theme key.
		/// </summary>
		const string themeKey = "theme";
		/// <summary>
		/// The username key.
		/// </summary>
		const string usernameKey = "username";
		/// <summary>
		/// The password key.
		/// </summary>
		const string passwordKey = "password";
		/// <summary>
		/// The current SessionID key.
		/// </summary>
		const string sessionIDKey = "sessionID";
		/// <summary>
		/// The current stayLoggedIn key, used to check if user just never closed the app.
		/// </summary>
		const string stayLoggedInKey = "stayLoggedIn";
		/// <summary>
		/// The temperature units key.
		/// </summary>
		const string temperatureUnitsKey = "temperatureUnits";
		/// <summary>
		/// The Server Information key.
		/// </summary>
		const string serverKey = "server";

		/// <summary>
		/// The Locale key.
		/// </summary>
		const string localeKey = "locale";
		const string appVersionNumberKey = "appVersion";

		/// <summary>
		/// Holds the default value of the theme.
		/// </summary>
		static readonly string themeDefault = Device.OnPlatform<string>("Light", "Dark", "Dark");
		/// <summary>
		/// Holds the default value for the username
		/// </summary>
		static readonly string usernameDefault = "";
		/// <summary>
		/// Holds the default value for the password
		/// </summary>
		static readonly string passwordDefault = "";
		/// <summary>
		/// Holds te default value for the session ID
		/// </summary>
		static readonly string sessionIDDefault = "";
		/// <summary>
		/// Holds the default value for the stay logged in.
		/// </summary>
		static readonly bool stayLoggedInDefault = false;
		/// <summary>
		/// Holds the default value for the temperature units setting.
		/// </summary>
		static readonly string temperatureUnitsDefault = DependencyService.Get<ILocalize>().GetCurrentRegionInfo().IsMetric ? "C" : "F";
		/// <summary>
		/// The default server value.
		/// </summary>
		static readonly string serverDefault = Global.AvaliableServers[0].ToString(); 

		/// <summary>
		/// Holds the default value for the locale setting.
		/// </summary>
		static readonly string localeDefault = DependencyService.Get<ILocalize>().GetCurrentCultureInfo().ToString();

		static readonly double appVersionNumberDefault = 0.0;
		/// <summary>
		/// Gets the app settings.
		/// </summary>
		/// <value>The app settings.</value>
		static ISettings AppSettings
		{
			get
			{
				// Values live in the platform's persistent settings store and survive app
				// restarts.
				return CrossSettings.Current;
			}
		}

		/// <summary>
		/// Gets or sets the current theme, "Light" or "Dark".
		/// </summary>
		/// <value>The theme.</value>
		public static string Theme
		{
			get
			{
				// OnPlatform takes iOS, Android, WinPhone in that order, so the default is Light
				// on iOS and Dark elsewhere.
				return AppSettings.GetValueOrDefault<string>(themeKey, themeDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue<string>(themeKey, value); 
			}
		}

		/// <summary>
		/// The username
		/// </summary>
		/// <value>The username</value>
		public static string Username
		{
			get
			{
				return AppSettings.GetValueOrDefault<string>(usernameKey, usernameDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue<string>(usernameKey, value); 
			}
		}

		/// <summary>
		/// The password
		/// </summary>
		/// <value>The password</value>
		public static string Password
		{
			get
			{
				return AppSettings.GetValueOrDefault<string>(passwordKey, passwordDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue<string>(passwordKey, value); 
			}
		}

		/// <summary>
		/// The session ID
		/// </summary>
		/// <value>The session ID</value>
		public static string SessionID
		{
			get
			{
				return AppSettings.GetValueOrDefault<string>(sessionIDKey, sessionIDDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue<string>(sessionIDKey, value); 
			}
		}

		/// <summary>
		/// Whether the user stays logged in
		/// </summary>
		/// <value>The stay logged in flag</value>
		public static bool StayLoggedIn
		{
			get
			{
				return AppSettings.GetValueOrDefault<bool>(stayLoggedInKey, stayLoggedInDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue<bool>(stayLoggedInKey, value); 
			}
		}
		/// <summary>
		/// Gets or sets the temperature units setting, C or F.
		/// </summary>
		/// <value>The temperature units.</value>
		public static string TemperatureUnits
		{
			get
			{
				// The default is fixed once, at class load, from the device region: C when metric,
				// otherwise F.
				return AppSettings.GetValueOrDefault<string>(temperatureUnitsKey, temperatureUnitsDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue<string>(temperatureUnitsKey, value); 
			}
		}

		/// <summary>
		/// Stored as a string. The getter parses it with the ServerInfo string constructor and the
		/// setter writes value.ToString(), so those two must round-trip. The default is the first
		/// entry of Global.AvaliableServers. A null value throws in the setter.
		/// </summary>
		public static ServerInfo Server
		{
			get { 
				return new ServerInfo(AppSettings.GetValueOrDefault<string>(serverKey, serverDefault)); 
			}
			set { 
				AppSettings.AddOrUpdateValue<string>(serverKey, value.ToString()); 
			}
		}

		public static CultureInfo Locale
		{
			get { 
				// Returns a new CultureInfo on each read, never null. A stored name that isn't a
				// valid culture makes the constructor throw.
				return new CultureInfo (AppSettings.GetValueOrDefault<string>(localeKey, localeDefault));
			}
			set { 
				// The setter first persists the value. It then pushes the culture to the platform,
				// to resource lookups via AppResources.Culture, and as the default for threads
				// that have not set their own culture.
				AppSettings.AddOrUpdateValue<string>(localeKey, value.ToString()); 
				DependencyService.Get<ILocalize> ().SetLocale (value);
				AppResources.Culture = value;
				CultureInfo.DefaultThreadCurrentCulture = value;
				CultureInfo.DefaultThreadCurrentUICulture = value;
			}
		}

		/// <summary>
		/// Defaults to 0.0 until a version has been stored.
		/// </summary>
		public static double AppVersionNumber
		{
			get { 
				return AppSettings.GetValueOrDefault<double>(appVersionNumberKey, appVersionNumberDefault);
			}
			set { 
				AppSettings.AddOrUpdateValue<double>(appVersionNumberKey, value); 
			}
		}
	}
}
