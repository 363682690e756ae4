using System.Collections.Generic;
using System.Globalization;
using Mixpanel;
using PowerTrackMobile.Utilities;

namespace PowerTrackMobile
{
	/// <summary>
	/// App-wide values: the servers and languages offered at sign-in, the service endpoints,
	/// the analytics client and chart defaults.
	/// </summary>
	public static class Global
	{
		/// <summary>
		/// The analytics client every tracked step goes through.
		/// </summary>
		public static readonly MixpanelClient MixpanelClient = new MixpanelClient("powertrackmobile");

		/// <summary>
		/// A stored app version below this one forgets the password at start, so users of an
		/// outdated version must sign in again.
		/// </summary>
		public static readonly double ForceUpdateVersion = 2.0;

		/// <summary>
		/// The servers offered at sign-in; the first is the default.
		/// </summary>
		public static readonly List<ServerInfo> AvaliableServers = new List<ServerInfo> {
			new ServerInfo("Local", "http://localhost:5080/")
		};

		/// <summary>
		/// The languages offered at sign-in.
		/// </summary>
		public static readonly List<CultureInfo> AvailableLocales = new List<CultureInfo> {
			new CultureInfo("en-US"),
			new CultureInfo("es-ES")
		};

		#region Endpoints
		// Relative to the server's base address. Each ends in '?' because callers append
		// "&name=value" parameters.
		public const string APIGetSiteListEndpoint = "api/sitelist?";
		public const string APIGetSiteInfoEndpoint = "api/siteinfo?";
		public const string APIGetSiteWeatherEndpoint = "api/siteweather?";
		public const string APIGetSiteDeviceListEndpoint = "api/devicelist?";
		public const string APIGetSiteDeviceInfoEndpoint = "api/deviceinfo?";
		public const string APIGetSiteDeviceImagesEndpoint = "api/deviceimages?";
		public const string APIGetChartInfoEndpoint = "api/chart?";
		public const string APIUpdateAlertEndpoint = "api/updatealert?";
		#endregion

		/// <summary>
		/// The product name sent as the User-Agent of every request.
		/// </summary>
		public const string DefaultUserAgent = "PowerTrackMobile";

		/// <summary>
		/// Whether a newly built chart shows its legend.
		/// </summary>
		public static bool IsLegendOn = true;

		/// <summary>
		/// The outline width of chart columns.
		/// </summary>
		public static double ColumnSeriesStrokeThickness = 1.0;
	}
}
