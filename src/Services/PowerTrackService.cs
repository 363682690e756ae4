/*
 * Sends the app's requests to the monitoring server and turns each JSON reply into a typed
 * ResponseObject. Every public method builds a fresh HttpClient, configures it through
 * SetUpHttpClient, posts a JSON body carrying the credentials plus any ids, then parses the reply.
 * A transport failure or non-success status short-circuits to a ResponseObject with OK false and
 * Code 0. Otherwise the envelope fields OK, result, description and Code are copied from the
 * reply, and the payload is built by the matching model constructor or plot helper. LoginAsync
 * reuses GetSiteListAsync as its credential check, and most calls add the current locale as a lang
 * query parameter.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;
using PowerTrackMobile.Models;
using PowerTrackMobile.Utilities;
using System.Net.Http.Headers;
using PowerTrackMobile.Helpers;
using OxyPlot;
using Xamarin.Forms;
using PowerTrackMobile.Localization;
using System.Text;
namespace PowerTrackMobile.Services
{
	class PowerTrackService
	{
		//To Test if can LogIn
		public static async Task<ResponseObject<bool>> LoginAsync(string username, string password)
		{
			// Starts with Data false and Code 0, and both keep those values if the site-list call
			// throws.
			ResponseObject<bool> returnResponse = new ResponseObject<bool>();

			try {
				// A site-list request doubles as the credential check, and its status code decides
				// whether login succeeded.
				ResponseObject<SiteList> responseObject = await GetSiteListAsync (username, password);

				returnResponse.Code = responseObject.Code;
				returnResponse.OK = responseObject.OK;
				returnResponse.Result = responseObject.Result;
				returnResponse.Description = responseObject.Description;

				// Only server code 2000 counts as a successful login. A failed HTTP call comes
				// back from GetSiteListAsync with Code 0, so Data becomes false and the generic
				// description is passed through.
				if (responseObject.Code == 2000) {
					returnResponse.Data = true;
				} else {
					returnResponse.Data = false;
				}
			} catch {
				returnResponse.Data = false;
				returnResponse.Description = AppResources.LoginError;
			}

			// One timestamp is shared by the last-login and first-login values, so both record the
			// same instant.
			var updateTime = DateTime.UtcNow;

			// Analytics profile updates run only after a successful login. The calls are not
			// awaited, so login returns without waiting for them, and PeopleAddAsync adds 1 to
			// LoginCount on each success.
			if (returnResponse.Data) {
				Global.MixpanelClient.PeopleSetAsync (username, new { UTCLastLogin = updateTime, Username = username });
				Global.MixpanelClient.PeopleSetOnceAsync (username, new { UTCFirstLogin = updateTime });
				Global.MixpanelClient.PeopleAddAsync (username, new { LoginCount = 1 });
				Global.MixpanelClient.PeopleUnionAsync (username, new { Devices = Device.OS, DeviceTypes = Device.Idiom });
			} 


			return returnResponse;
		}

		//Get Sites in the current user
		public static async Task<ResponseObject<SiteList>> GetSiteListAsync(string username, string password)
		{
			// A new HttpClient is created and disposed per call, so the base address and headers
			// set by SetUpHttpClient apply to this request only.
			using (var client = new HttpClient ()) {

				SetUpHttpClient (client);

				// Credentials travel in the JSON request body, not in headers, and the body is
				// sent as StringContent with its default text/plain content type.
				JObject jsonObject = new JObject ();

				jsonObject.Add ("username", username);
				jsonObject.Add ("password", password);

				HttpContent content = new StringContent (jsonObject.ToString ());

				HttpResponseMessage response;

				try {
					// The lang parameter is joined with '&', so the configured endpoint string is
					// expected to already hold a query string. With Locale set to fr-FR the suffix
					// is &lang=fr-FR, and "en" is used when Locale is null.
					response = await client.PostAsync (Global.APIGetSiteListEndpoint + "&lang=" + ((Settings.Locale != null) ? (Settings.Locale.ToString ()) : ("en")), content);

					// A non-success status throws here and lands in the same catch as network
					// errors, so callers see one generic failure with OK false and Code 0.
					response.EnsureSuccessStatusCode();
				}
				catch {
					return new ResponseObject<SiteList>() {Description = "Something went wrong.", OK = false};
				}

				var body = await response.Content.ReadAsStringAsync ();

				// Parsing happens outside any try block, so a body that is not a JSON object
				// throws to the caller.
				JObject responseObject = JObject.Parse(body);

				ResponseObject<SiteList> siteListResponse = new ResponseObject<SiteList>();

				// The payload is built separately from the envelope. If SiteList cannot read the
				// reply, Data is null but OK, result, description and Code are still reported.
				try {
					SiteList data = new SiteList(responseObject);
					siteListResponse.Data = data;
				} catch {
					siteListResponse.Data = null;
				}

				// Keys are read with exact casing: OK and Code are capitalised, result and
				// description are lower case. A missing key makes the indexer yield null, and the
				// call then throws to the caller.
				siteListResponse.OK = responseObject["OK"].ToObject<bool> ();
				siteListResponse.Result = responseObject["result"].ToString();
				siteListResponse.Description = responseObject["description"].ToString();
				siteListResponse.Code = responseObject["Code"].ToObject<int>();

				return siteListResponse;
				}
		}

		//Get Site Information based on ID
		public static async Task<ResponseObject<SiteInfo>> GetSiteInfoAsync(string username, string password, string siteid)
		{
			// Follows the same request and parsing sequence as GetSiteListAsync, with siteid added
			// to the body to select the site.
			using (var client = new HttpClient ()) {

				SetUpHttpClient (client);

				JObject jsonObject = new JObject ();

				jsonObject.Add ("username", username);
				jsonObject.Add ("password", password);
				jsonObject.Add ("siteid", siteid);

				HttpContent content = new StringContent (jsonObject.ToString ());

				HttpResponseMessage response;

				try {
					response = await client.PostAsync (Global.APIGetSiteInfoEndpoint + "&lang=" + ((Settings.Locale != null) ? (Settings.Locale.ToString ()) : ("en")), content);

					response.EnsureSuccessStatusCode();
				}
				catch {
					return new ResponseObject<SiteInfo>() {Description = "Something went wrong.", OK = false};
				}

				var body = await response.Content.ReadAsStringAsync ();

				JObject responseObject = JObject.Parse(body);

				ResponseObject<SiteInfo> siteInfoResponse = new ResponseObject<SiteInfo>();

				try {
					// SiteInfo receives the whole reply object, so its constructor decides which
					// nested fields it needs, and any exception there only clears Data.
					SiteInfo data = new SiteInfo(responseObject);
					siteInfoResponse.Data = data;
				} catch {
					siteInfoResponse.Data = null;
				}

				siteInfoResponse.OK = responseObject["OK"].ToObject<bool> ();
				siteInfoResponse.Result = responseObject["result"].ToString();
				siteInfoResponse.Description = responseObject["description"].ToString();
				siteInfoResponse.Code = responseObject["Code"].ToObject<int>();

				return siteInfoResponse;
			}
		}

		/// <summary>
		/// Fetches weather data for one site. The body carries the credentials and siteid, and the
		/// payload is a WeatherList built from the full reply.
		/// </summary>
		public static async Task<ResponseObject<WeatherList>> GetWeatherListAsync(string username, string password, string siteid)
		{
			using (var client = new HttpClient ()) {

				SetUpHttpClient (client);

				JObject jsonObject = new JObject ();

				jsonObject.Add ("username", username);
				jsonObject.Add ("password", password);
				jsonObject.Add ("siteid", siteid);

				HttpContent content = new StringContent (jsonObject.ToString ());

				HttpResponseMessage response;

				try {
					response = await client.PostAsync (Global.APIGetSiteWeatherEndpoint + "&lang=" + ((Settings.Locale != null) ? (Settings.Locale.ToString ()) : ("en")), content);

					response.EnsureSuccessStatusCode();
				}
				catch {
					return new ResponseObject<WeatherList>() {Description = "Something went wrong.", OK = false};
				}

				var body = await response.Content.ReadAsStringAsync ();

				JObject responseObject = JObject.Parse(body);

				ResponseObject<WeatherList> weatherListResponse = new ResponseObject<WeatherList>();

				try {
					WeatherList data = new WeatherList(responseObject);
					weatherListResponse.Data = data;
				} catch {
					weatherListResponse.Data = null;
				}

				weatherListResponse.OK = responseObject["OK"].ToObject<bool> ();
				weatherListResponse.Result = responseObject["result"].ToString();
				weatherListResponse.Description = responseObject["description"].ToString();
				weatherListResponse.Code = responseObject["Code"].ToObject<int>();

				return weatherListResponse;
			}
		}
		/// <summary>
		/// Lists the devices of one site using the same pattern. A DeviceList constructor failure
		/// leaves Data null, while the envelope is still returned.
		/// </summary>
		public static async Task<ResponseObject<DeviceList>> GetSiteDeviceListAsync(string username, string password, string siteid)
		{
			using (var client = new HttpClient ()) {

				SetUpHttpClient (client);

				JObject jsonObject = new JObject ();

				jsonObject.Add ("username", username);
				jsonObject.Add ("password", password);
				jsonObject.Add ("siteid", siteid);

				HttpContent content = new StringContent (jsonObject.ToString ());

				HttpResponseMessage response;

				try {
					response = await client.PostAsync (Global.APIGetSiteDeviceListEndpoint + "&lang=" + ((Settings.Locale != null) ? (Settings.Locale.ToString ()) : ("en")), content);

					response.EnsureSuccessStatusCode();
				}
				catch {
					return new ResponseObject<DeviceList>() {Description = "Something went wrong.", OK = false};
				}

				var body = await response.Content.ReadAsStringAsync ();

				JObject responseObject = JObject.Parse(body);

				ResponseObject<DeviceList> deviceListResponse = new ResponseObject<DeviceList>();

				try {
					DeviceList data = new DeviceList(responseObject);
					deviceListResponse.Data = data;
				} catch (Exception) {
					deviceListResponse.Data = null;
				}

				deviceListResponse.OK = responseObject["OK"].ToObject<bool> ();
				deviceListResponse.Result = responseObject["result"].ToString();
				deviceListResponse.Description = responseObject["description"].ToString();
				deviceListResponse.Code = responseObject["Code"].ToObject<int>();

				return deviceListResponse;
			}
		}

		/// <summary>
		/// Fetches one device, whose id is sent in the body under the key hardwareid.
		/// </summary>
		public static async Task<ResponseObject<DeviceInfo>> GetSiteDeviceInfoAsync(string username, string password, string siteid, string deviceid)
		{
			using (var client = new HttpClient ()) {

				SetUpHttpClient (client);

				JObject jsonObject = new JObject ();

				jsonObject.Add ("username", username);
				jsonObject.Add ("password", password);
				jsonObject.Add ("siteid", siteid);
				jsonObject.Add ("hardwareid", deviceid);

				HttpContent content = new StringContent (jsonObject.ToString ());

				HttpResponseMessage response;

				try {
					response = await client.PostAsync (Global.APIGetSiteDeviceInfoEndpoint + "&lang=" + ((Settings.Locale != null) ? (Settings.Locale.ToString ()) : ("en")), content);

					response.EnsureSuccessStatusCode();
				}
				catch {
					return new ResponseObject<DeviceInfo>() {Description = "Something went wrong.", OK = false};
				}

				var body = await response.Content.ReadAsStringAsync ();

				JObject responseObject = JObject.Parse(body);

				ResponseObject<DeviceInfo> deviceInfoResponse = new ResponseObject<DeviceInfo>();

				try {
					DeviceInfo data = new DeviceInfo(responseObject);
					deviceInfoResponse.Data = data;
				} catch {
					deviceInfoResponse.Data = null;
				}

				deviceInfoResponse.OK = responseObject["OK"].ToObject<bool> ();
				deviceInfoResponse.Result = responseObject["result"].ToString();
				deviceInfoResponse.Description = responseObject["description"].ToString();
				deviceInfoResponse.Code = responseObject["Code"].ToObject<int>();

				return deviceInfoResponse;
			}
		}
		/// <summary>
		/// Requests the images of one device for a given day, with ryear, rmonth and rday sent in
		/// the JSON body as numbers.
		/// </summary>
		public static async Task<ResponseObject<DeviceImages>> GetSiteDeviceImagesAsync(string username, string password, string siteid, string deviceid, int quantity, int year, int month, int day)
		{
			using (var client = new HttpClient ()) {

				SetUpHttpClient (client);

				JObject jsonObject = new JObject ();

				jsonObject.Add ("username", username);
				jsonObject.Add ("password", password);
				jsonObject.Add ("siteid", siteid);
				jsonObject.Add ("hardwareid", deviceid);
				// qty is sent only for a positive quantity. With 0 or a negative value the key is
				// left out of the body entirely.
				if(quantity>0){
					jsonObject.Add ("qty", quantity);	
				}
				jsonObject.Add ("ryear", year);
				jsonObject.Add ("rmonth", month);
				jsonObject.Add ("rday", day);

				HttpContent content = new StringContent (jsonObject.ToString ());

				HttpResponseMessage response;

				try {
					response = await client.PostAsync (Global.APIGetSiteDeviceImagesEndpoint + "&lang=" + ((Settings.Locale != null) ? (Settings.Locale.ToString ()) : ("en")), content);

					response.EnsureSuccessStatusCode();
				}
				catch {
					return new ResponseObject<DeviceImages>() {Description = "Something went wrong.", OK = false};
				}

				var body = await response.Content.ReadAsStringAsync ();

				JObject responseObject = JObject.Parse(body);

				ResponseObject<DeviceImages> deviceImagesResponse = new ResponseObject<DeviceImages>();

				try {
					DeviceImages data = new DeviceImages(responseObject);
					deviceImagesResponse.Data = data;
				} catch (Exception){
					deviceImagesResponse.Data = null;
				}

				deviceImagesResponse.OK = responseObject["OK"].ToObject<bool> ();
				deviceImagesResponse.Result = responseObject["result"].ToString();
				deviceImagesResponse.Description = responseObject["description"].ToString();
				deviceImagesResponse.Code = responseObject["Code"].ToObject<int>();

				return deviceImagesResponse;
			}
		}
		/// <summary>
		/// Gets the chart info async. Giving the charttype, day,month,year,duration,siteid,deviceid,username,password.
		/// </summary>
		/// <returns>The chart info async.</returns>
		/// <param name="type">Type.</param>
		/// <param name="day">Day.</param>
		/// <param name="month">Month.</param>
		/// <param name="year">Year.</param>
		/// <param name="duration">Duration.</param>
		/// <param name="siteid">Siteid.</param>
		/// <param name="deviceid">Deviceid.</param>
		/// <param name="username">Username.</param>
		/// <param name="password">Password.</param>
		public static async Task<ResponseObject<PlotModel>> GetChartInfoAsync(string type, int day, int month, int year, string duration, string siteid, string deviceid, string username, string password)
		{
			// Unlike the other calls, only the credentials go in the body, and every chart
			// parameter travels in the query string.
			using (var client = new HttpClient ()) {

				SetUpHttpClient (client);

				JObject jsonObject = new JObject ();

				jsonObject.Add ("username", username);
				jsonObject.Add ("password", password);

				HttpContent content = new StringContent (jsonObject.ToString ());
				// Parameters are appended to the chart endpoint with '&' and without URL encoding,
				// so values containing '&' or spaces would change the query. For example, day 5
				// and month 3 become &day=5&month=3.
				var stringBuilder = new StringBuilder (Global.APIGetChartInfoEndpoint);

				stringBuilder.Append ("&getrawdata=true");
				stringBuilder.Append ("&day=" + day);
				stringBuilder.Append ("&month=" + month);
				stringBuilder.Append ("&year=" + year);
				stringBuilder.Append ("&duration=" + duration);
				stringBuilder.Append ("&siteid=" + siteid);
				stringBuilder.Append ("&charttype=" + type);
				// hardwareid is added only when a device id is given. With null or empty, the
				// request names only the site.
				if (!string.IsNullOrEmpty (deviceid)) {
					stringBuilder.Append ("&hardwareid=" + deviceid);
				}
				stringBuilder.Append ("&lang=" + ((Settings.Locale != null) ? (Settings.Locale.ToString ()) : ("en")));

				HttpResponseMessage response;

				try {

					response = await client.PostAsync (stringBuilder.ToString(), content);

					response.EnsureSuccessStatusCode();

				}
				catch {
					return new ResponseObject<PlotModel>() {Description = "Something went wrong.", OK = false};
				}

				var body = await response.Content.ReadAsStringAsync ();

				JObject responseObject = JObject.Parse(body);

				ResponseObject<PlotModel> chartInfoResponse = new ResponseObject<PlotModel>();

				try {
					// OxyPlotHelper.SetUpPlot turns the reply, requested with getrawdata=true,
					// into a PlotModel. If it throws, Data is null.
					PlotModel data = OxyPlotHelper.SetUpPlot(responseObject);
					chartInfoResponse.Data = data;
				} catch {
					chartInfoResponse.Data = null;
				}

				chartInfoResponse.OK = responseObject["OK"].ToObject<bool> ();
				chartInfoResponse.Result = responseObject["result"].ToString();
				chartInfoResponse.Description = responseObject["description"].ToString();
				chartInfoResponse.Code = responseObject["Code"].ToObject<int>();

				return chartInfoResponse;
			}
		}

		/// <summary>
		/// Sends an alert's ack, resolved and ignore flags together with its notes. No lang
		/// parameter is appended for this endpoint.
		/// </summary>
		public static async Task<ResponseObject<bool>> UpdateAlertAsync(int alertid, bool ack, bool resolved, bool ignore, string notes, string username, string password)
		{
			using (var client = new HttpClient ()) {

				SetUpHttpClient (client);

				JObject jsonObject = new JObject ();

				jsonObject.Add ("username", username);
				jsonObject.Add ("password", password);
				jsonObject.Add ("alertid", alertid);
				jsonObject.Add ("ack", ack);
				jsonObject.Add ("resolved", resolved);
				jsonObject.Add ("ignore", ignore);
				jsonObject.Add ("notes", notes);

				HttpContent content = new StringContent (jsonObject.ToString ());

				HttpResponseMessage response;

				try {
					response = await client.PostAsync (Global.APIUpdateAlertEndpoint, content);

					response.EnsureSuccessStatusCode();
				}
				catch {
					return new ResponseObject<bool>() {Description = "Something went wrong.", OK = false};
				}

				var body = await response.Content.ReadAsStringAsync ();

				JObject responseObject = JObject.Parse(body);

				// Data mirrors the server's OK flag, so a true Data means the server accepted the
				// update.
				return new ResponseObject<bool>() {OK = responseObject["OK"].ToObject<bool>(), Result = responseObject["result"].ToString(), Description = responseObject["description"].ToString(), Code = responseObject["Code"].ToObject<int>(), Data = responseObject["OK"].ToObject<bool>()};
			}
		}
		/// <summary>
		/// Sets up http client when making calls to the server
		/// </summary>
		/// <param name="client">Client.</param>
		private static void SetUpHttpClient(HttpClient client)
		{
			// Relative endpoint strings passed to PostAsync resolve against this base address from
			// the stored server setting. HttpClient allows BaseAddress to be set only before its
			// first request, which is why this runs right after construction.
			client.BaseAddress = new Uri (Settings.Server.BaseAddress);

			// Accept is cleared and then set to application/json, so exactly one media type is
			// requested.
			client.DefaultRequestHeaders.Accept.Clear ();
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));


			// A user agent is added only when none is present, so running setup twice on one
			// client would not add a duplicate entry.
			if (client.DefaultRequestHeaders.UserAgent.Count == 0) {
				client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(new ProductHeaderValue(Global.DefaultUserAgent)));
			}
		}
	}
}
