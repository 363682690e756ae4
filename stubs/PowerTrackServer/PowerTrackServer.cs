// Stand-in for the solar monitoring server that the app's service client talks to, which can't
// be had here. It answers each endpoint the client calls, computing every reply from the request
// and its data: HTTP 200 with OK, Code (2000 success, 4010 bad login, 4040 unknown site, device
// or alert), result and description, as JSON sent as text/plain. Dates and numbers are written in
// the culture that the request's "lang" names, except chart values, written with a decimal point,
// and image times, written month first with AM or PM. It also takes analytics posts (/track,
// /engage) and serves blank images.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PowerTrackServer
{
    public class Server : IDisposable
    {
        static readonly string[] Durations = { "day", "fiveday", "week", "month", "year", "lifetime", "custom" };

        static readonly Dictionary<string, string> Spanish = new Dictionary<string, string>
        {
            { "Production", "Producción" }, { "Irradiance", "Irradiancia" },
            { "day", "Día" }, { "fiveday", "5 días" }, { "week", "Semana" }, { "month", "Mes" },
            { "year", "Año" }, { "lifetime", "Vida útil" }, { "custom", "Personalizado" }
        };

        static readonly Dictionary<string, string> English = new Dictionary<string, string>
        {
            { "Production", "Production" }, { "Irradiance", "Irradiance" },
            { "day", "Day" }, { "fiveday", "5 Days" }, { "week", "Week" }, { "month", "Month" },
            { "year", "Year" }, { "lifetime", "Lifetime" }, { "custom", "Custom" }
        };

        readonly HttpListener _listener = new HttpListener();
        readonly Data _data;
        readonly byte[] _blankImage;
        readonly object _lock = new object();

        public Server(int port, string dataDirectory = null)
        {
            dataDirectory = dataDirectory ?? AppContext.BaseDirectory;
            _data = Data.Load(Path.Combine(dataDirectory, "data.json"));
            _blankImage = File.ReadAllBytes(Path.Combine(dataDirectory, "blank.png"));
            BaseAddress = "http://localhost:" + port + "/";
            _listener.Prefixes.Add(BaseAddress);
        }

        public string BaseAddress { get; }

        public void Start()
        {
            _listener.Start();
            Task.Run(ListenAsync);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string path = request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();

                if (path.StartsWith("/images/"))
                {
                    Send(response, "image/png", _blankImage);
                    return;
                }
                if (path == "/track" || path == "/engage")
                {
                    Console.WriteLine("analytics " + path + ": " + body);
                    Send(response, "text/plain", Encoding.UTF8.GetBytes("1"));
                    return;
                }

                var query = request.QueryString;
                var culture = CultureOf(query["lang"]);
                var json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                JObject reply;
                lock (_lock)
                {
                    reply = Answer(path, json, query, culture, "http://" + request.Url.Authority + "/");
                }
                Send(response, "text/plain", Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)));
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                Send(response, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
        }

        static void Send(HttpListenerResponse response, string contentType, byte[] content)
        {
            response.ContentType = contentType;
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }

        static CultureInfo CultureOf(string lang)
        {
            try
            {
                return string.IsNullOrEmpty(lang) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(lang);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }

        static string Translate(string text, CultureInfo culture)
        {
            var words = culture.TwoLetterISOLanguageName == "es" ? Spanish : English;
            return words.TryGetValue(text, out var translated) ? translated : text;
        }

        static JObject Reply(bool ok, int code, string description)
        {
            return new JObject
            {
                ["OK"] = ok,
                ["Code"] = code,
                ["result"] = ok ? "Success" : "Failure",
                ["description"] = description
            };
        }

        static JObject Success() => Reply(true, 2000, string.Empty);

        JObject Answer(string path, JObject body, System.Collections.Specialized.NameValueCollection query, CultureInfo culture, string baseUrl)
        {
            var user = _data.Users.FirstOrDefault(u =>
                string.Equals(u.Username, (string)body["username"], StringComparison.OrdinalIgnoreCase) &&
                u.Password == (string)body["password"]);
            if (user == null)
                return Reply(false, 4010, "Invalid user name or password.");

            var sites = _data.Sites.Where(s => user.Sites.Contains(s.SiteId)).ToList();
            if (path == "/api/sitelist")
                return SiteList(sites);
            if (path == "/api/updatealert")
                return UpdateAlert(sites, body);

            var site = sites.FirstOrDefault(s => s.SiteId.ToString() == ((string)body["siteid"] ?? query["siteid"]));
            if (site == null)
                return Reply(false, 4040, "Unknown site.");

            switch (path)
            {
                case "/api/siteinfo": return SiteInfo(site, culture, baseUrl);
                case "/api/siteweather": return Weather(site, baseUrl);
                case "/api/devicelist": return DeviceList(site, culture, baseUrl);
            }

            string hardwareId = (string)body["hardwareid"] ?? query["hardwareid"];
            var device = site.Devices.FirstOrDefault(d => d.HardwareId == hardwareId);
            if (device == null && (path != "/api/chart" || !string.IsNullOrEmpty(hardwareId)))
                return Reply(false, 4040, "Unknown device.");

            switch (path)
            {
                case "/api/deviceinfo": return DeviceInfo(device);
                case "/api/deviceimages": return DeviceImages(site, device, body, baseUrl);
                case "/api/chart": return Chart(site, device, query, culture);
            }
            return Reply(false, 4040, "Unknown request.");
        }

        static JObject SiteList(List<Site> sites)
        {
            var reply = Success();
            reply["Dataset"] = new JObject
            {
                ["table"] = new JArray(sites.Select(s => new JObject
                {
                    ["siteid"] = s.SiteId,
                    ["sitename"] = s.SiteName,
                    ["alertcount"] = s.Devices.Sum(d => d.Alerts.Count(a => !a.Resolved))
                }))
            };
            return reply;
        }

        static JObject SiteInfo(Site site, CultureInfo culture, string baseUrl)
        {
            var now = site.LocalNow;
            var inverters = site.Devices.Where(d => d.Charts.Contains("Production")).ToList();
            double size = inverters.Sum(d => d.RatedKw);
            double powerNow = inverters.Sum(d => site.Power(d, "Production", now));
            double energyToday = inverters.Sum(d => site.Energy(d, "Production", now.Date, now));
            var lastUpload = now.AddMinutes(-site.Devices.Min(d => d.MinutesSince));

            var values = new Dictionary<string, string>
            {
                { "sitename", site.SiteName },
                { "sitelastupdate", now.ToString("f", culture) },
                { "sitelastupload", lastUpload.ToString("f", culture) },
                { "powernow", powerNow.ToString("0.0", culture) + " kW" },
                { "powernowkwplain", powerNow.ToString("0.###", culture) },
                { "sitecurrent", energyToday.ToString("0.0", culture) + " kWh" },
                { "powertoday", energyToday.ToString("0.0", culture) + " kWh" },
                { "sitesizekw", size.ToString("0.##", culture) + " kW" },
                { "sitesizekw_plain", size.ToString("0.##", culture) },
                { "siteopdate", site.OpDate.ToString("D", culture) },
                { "site_timezone_offsethours", site.TimezoneOffsetHours.ToString(CultureInfo.InvariantCulture) },
                { "site_timezone_abbreviation", site.TimezoneAbbreviation },
                { "site_timezone_fullname", site.TimezoneName },
                { "site_logo_url", baseUrl + "images/logo/" + site.SiteId + ".png" },
                { "site_address_street", site.Street },
                { "site_address_city", site.City },
                { "site_address_state", site.State },
                { "site_address_postalcode", site.PostalCode },
                { "site_address_country", site.Country }
            };
            var reply = Success();
            reply["NameValueList"] = new JArray(values.Select(v => new JObject { ["Name"] = v.Key, ["Value"] = v.Value }));
            return reply;
        }

        static JObject Weather(Site site, string baseUrl)
        {
            var today = site.LocalNow.Date;
            var reply = Success();
            reply["Dataset"] = new JObject
            {
                ["table"] = new JArray(site.Forecast.OrderBy(f => f.Day).Select(f => new JObject
                {
                    ["date"] = today.AddDays(f.Day).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "Z",
                    ["condition"] = f.Condition,
                    ["conditionimg"] = baseUrl + "images/weather/" + f.Condition.Replace(" ", "").ToLowerInvariant() + ".png",
                    ["temp"] = f.Day == 0 ? f.Temp : null,
                    ["hightemp"] = f.High,
                    ["lowtemp"] = f.Low
                }))
            };
            reply["NameValueList"] = new JArray(new JObject { ["Name"] = "sitename", ["Value"] = site.SiteName });
            return reply;
        }

        static JObject DeviceList(Site site, CultureInfo culture, string baseUrl)
        {
            var reply = Success();
            reply["Dataset"] = new JObject
            {
                ["hwlist"] = new JArray(site.Devices.Select(d => new JObject
                {
                    ["hardwareid"] = d.HardwareId,
                    ["desc"] = d.Desc,
                    ["minutessince"] = d.MinutesSince,
                    ["alertcount"] = d.Alerts.Count(a => !a.Resolved),
                    ["functioncode"] = d.FunctionCode,
                    ["thumburl"] = baseUrl + "images/thumbs/" + d.HardwareId + ".png",
                    ["supportedcharts"] = new JArray(d.Charts.Select(c => new JObject
                    {
                        ["ChartType"] = c,
                        ["TranslatedChartType"] = Translate(c, culture),
                        ["TranslatedDurations"] = new JArray(Durations.Select(duration => new JObject
                        {
                            ["Duration"] = duration,
                            ["TranslatedDuration"] = Translate(duration, culture)
                        }))
                    }))
                })),
                ["hwalertlist"] = new JArray(site.Devices.SelectMany(d => d.Alerts.Select(a => new JObject
                {
                    ["alertid"] = a.AlertId,
                    ["hardwareid"] = d.HardwareId,
                    ["siteid"] = site.SiteId.ToString(CultureInfo.InvariantCulture),
                    ["timestamp"] = a.Timestamp,
                    ["timestampresolved"] = a.TimestampResolved,
                    ["alertcode"] = a.AlertCode,
                    ["title"] = a.Title,
                    ["message"] = a.Message,
                    ["level"] = a.Level,
                    ["impact"] = a.Impact,
                    ["ack"] = a.Ack,
                    ["resolved"] = a.Resolved,
                    ["ignore"] = a.Ignore,
                    ["notes"] = a.Notes,
                    ["duration"] = ((a.TimestampResolved ?? DateTime.UtcNow) - a.Timestamp).ToString("c")
                })))
            };
            return reply;
        }

        static JObject DeviceInfo(Device device)
        {
            var dataset = new JObject
            {
                ["hwrawdatatabs"] = new JArray(device.Tabs.Select(t => new JObject { ["tabname"] = t.TabName, ["datatable"] = t.DataTable }))
            };
            foreach (var tab in device.Tabs)
                dataset[tab.DataTable] = tab.Rows;
            var reply = Success();
            reply["Dataset"] = dataset;
            reply["Collections"] = new JObject { ["hwsettings"] = device.Settings, ["hwconfig"] = device.Config };
            return reply;
        }

        /// <summary>
        /// A camera takes a picture every half hour from 06:00 to 18:00; the pictures of the asked
        /// day up to now, newest first, at most qty.
        /// </summary>
        static JObject DeviceImages(Site site, Device device, JObject body, string baseUrl)
        {
            var day = new DateTime((int)body["ryear"], (int)body["rmonth"], (int)body["rday"]);
            var times = new List<DateTime>();
            if (device.Camera)
                for (var time = day.AddHours(6); time <= day.AddHours(18) && time <= site.LocalNow; time = time.AddMinutes(30))
                    times.Add(time);
            times.Reverse();
            int quantity = (int?)body["qty"] ?? times.Count;

            var reply = Success();
            reply["Dataset"] = new JObject
            {
                ["table"] = new JArray(times.Take(quantity).Select(t => new JObject
                {
                    ["fileid"] = t.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture),
                    ["filedatetime"] = t.ToString("M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture),
                    ["imgurl"] = baseUrl + "images/" + site.SiteId + "/" + device.HardwareId + "/" + t.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture) + ".png"
                }))
            };
            return reply;
        }

        /// <summary>
        /// A chart of one device, or without one the sum of the site's devices with that chart
        /// type: a line of power over time for day, fiveday and week; columns of energy for month
        /// (days), year (months) and lifetime (years). A type no device has gives no axes.
        /// </summary>
        static JObject Chart(Site site, Device device, System.Collections.Specialized.NameValueCollection query, CultureInfo culture)
        {
            string chartType = query["charttype"];
            string duration = query["duration"];
            var devices = device != null ? new List<Device> { device } : site.Devices;
            devices = devices.Where(d => d.Charts.Contains(chartType)).ToList();
            var start = new DateTime(int.Parse(query["year"]), int.Parse(query["month"]), int.Parse(query["day"]));
            var now = site.LocalNow;
            var axes = new JArray();
            var series = new JArray();
            string unit = chartType == "Irradiance" ? "W/m²" : "kW";
            string title = device != null ? device.Desc : Translate(chartType, culture);

            int days = duration == "day" ? 1 : duration == "fiveday" ? 5 : duration == "week" ? 7 : 0;
            if (devices.Count > 0 && days > 0)
            {
                var end = start.AddDays(days);
                axes.Add(new JObject { ["AxisType"] = "DateTimeAxis", ["Key"] = "x", ["Position"] = "Bottom", ["IsAxisVisible"] = true, ["Minimum"] = start, ["Maximum"] = end });
                axes.Add(new JObject { ["AxisType"] = "LinearAxis", ["Key"] = "y", ["Position"] = "Left", ["IsAxisVisible"] = true, ["Minimum"] = 0, ["Title"] = unit });
                var step = TimeSpan.FromMinutes(days == 1 ? 15 : 60);
                var points = new JArray();
                for (var time = start; time <= end && time <= now; time += step)
                    points.Add(new JObject
                    {
                        ["x"] = time.ToString(culture),
                        ["y"] = devices.Sum(d => site.Power(d, chartType, time)).ToString("0.###", CultureInfo.InvariantCulture)
                    });
                series.Add(new JObject { ["SeriesType"] = "LineSeries", ["XAxisKey"] = "x", ["YAxisKey"] = "y", ["Title"] = title, ["Points"] = points });
            }
            else if (devices.Count > 0 && (duration == "month" || duration == "year" || duration == "lifetime"))
            {
                var periods = new List<Tuple<string, DateTime, DateTime>>();
                if (duration == "month")
                    for (var d = start.Date; d < start.Date.AddMonths(1) && d <= now; d = d.AddDays(1))
                        periods.Add(Tuple.Create(d.Day.ToString(culture), d, d.AddDays(1)));
                else if (duration == "year")
                    for (var m = new DateTime(start.Year, start.Month, 1); m < start.AddYears(1) && m <= now; m = m.AddMonths(1))
                        periods.Add(Tuple.Create(m.ToString("MMM yyyy", culture), m, m.AddMonths(1)));
                else
                    for (int year = site.OpDate.Year; year <= now.Year; year++)
                        periods.Add(Tuple.Create(year.ToString(CultureInfo.InvariantCulture), new DateTime(year, 1, 1), new DateTime(year + 1, 1, 1)));

                axes.Add(new JObject { ["AxisType"] = "CategoryAxis", ["Key"] = "x", ["Position"] = "Bottom", ["IsAxisVisible"] = true, ["Labels"] = new JArray(periods.Select(p => p.Item1)) });
                axes.Add(new JObject { ["AxisType"] = "LinearAxis", ["Key"] = "y", ["Position"] = "Left", ["IsAxisVisible"] = true, ["Minimum"] = 0, ["Title"] = unit + "h" });
                var items = new JArray();
                for (int i = 0; i < periods.Count; i++)
                {
                    double energy = 0;
                    for (var d = periods[i].Item2 < site.OpDate ? site.OpDate : periods[i].Item2; d < periods[i].Item3 && d <= now; d = d.AddDays(1))
                        energy += devices.Sum(dev => site.Energy(dev, chartType, d, now));
                    items.Add(new JObject { ["value"] = energy.ToString("0.#", CultureInfo.InvariantCulture), ["categoryIndex"] = i });
                }
                series.Add(new JObject { ["SeriesType"] = "ColumnSeries", ["XAxisKey"] = "x", ["YAxisKey"] = "y", ["Title"] = title, ["Items"] = items });
            }

            var reply = Success();
            reply["DataSet"] = new JObject { ["ChartAxes"] = axes, ["ChartSeries"] = series };
            return reply;
        }

        static JObject UpdateAlert(List<Site> sites, JObject body)
        {
            var alert = sites.SelectMany(s => s.Devices).SelectMany(d => d.Alerts).FirstOrDefault(a => a.AlertId == (int?)body["alertid"]);
            if (alert == null)
                return Reply(false, 4040, "Unknown alert.");

            alert.Ack = (bool?)body["ack"] ?? alert.Ack;
            alert.Ignore = (bool?)body["ignore"] ?? alert.Ignore;
            alert.Notes = (string)body["notes"];
            bool resolved = (bool?)body["resolved"] ?? alert.Resolved;
            if (resolved != alert.Resolved)
                alert.TimestampResolved = resolved ? DateTime.UtcNow : (DateTime?)null;
            alert.Resolved = resolved;
            return Success();
        }
    }
}
