// Stand-in for the solar monitoring server that the app's service client talks to: the data it
// keeps (users, sites, devices, alerts, forecasts) and the sun model its power and energy come
// from. Read from data.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PowerTrackServer
{
    public class Data
    {
        public List<User> Users { get; set; } = new List<User>();
        public List<Site> Sites { get; set; } = new List<Site>();

        public static Data Load(string path)
        {
            var data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(path));
            var now = DateTime.UtcNow;
            foreach (var site in data.Sites)
                foreach (var device in site.Devices)
                    foreach (var alert in device.Alerts)
                    {
                        alert.Timestamp = now.AddHours(-alert.HoursAgo);
                        if (alert.ResolvedHoursAgo.HasValue)
                            alert.TimestampResolved = now.AddHours(-alert.ResolvedHoursAgo.Value);
                    }
            return data;
        }
    }

    public class User
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public List<int> Sites { get; set; } = new List<int>();
    }

    public class Site
    {
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public DateTime OpDate { get; set; }
        public int TimezoneOffsetHours { get; set; }
        public string TimezoneAbbreviation { get; set; }
        public string TimezoneName { get; set; }
        public List<Forecast> Forecast { get; set; } = new List<Forecast>();
        public List<Device> Devices { get; set; } = new List<Device>();

        /// <summary>
        /// The time now at the site.
        /// </summary>
        public DateTime LocalNow => DateTime.SpecifyKind(DateTime.UtcNow.AddHours(TimezoneOffsetHours), DateTimeKind.Unspecified);

        /// <summary>
        /// How clear the sky is on a day, from 0 to 1: from the forecast's condition where the day
        /// has one, else a fixed value drawn from the date.
        /// </summary>
        public double Clearness(DateTime day)
        {
            var forecast = Forecast.Find(f => LocalNow.Date.AddDays(f.Day) == day.Date);
            switch (forecast?.Condition)
            {
                case "Sunny": return 1.0;
                case "Partly Cloudy": return 0.7;
                case "Cloudy": return 0.45;
                case "Rain": return 0.25;
            }
            double noise = Math.Sin(day.Date.Ticks / TimeSpan.TicksPerDay * 12.9898) * 43758.5453;
            return 0.35 + 0.65 * (noise - Math.Floor(noise));
        }

        /// <summary>
        /// Power (or irradiance) of a device at a site-local time: its peak times the day's
        /// clearness times the sine over daylight hours, 06:00 to 18:00.
        /// </summary>
        public double Power(Device device, string chartType, DateTime time)
        {
            double hour = time.TimeOfDay.TotalHours;
            if (hour <= 6 || hour >= 18)
                return 0;
            return device.Peak(chartType) * Clearness(time) * Math.Sin(Math.PI * (hour - 6) / 12);
        }

        /// <summary>
        /// Energy of a device on a day up to a site-local time (the integral of Power), in hours
        /// times the power's unit.
        /// </summary>
        public double Energy(Device device, string chartType, DateTime day, DateTime until)
        {
            if (until <= day.Date)
                return 0;
            double hour = Math.Min(18, until >= day.Date.AddDays(1) ? 24 : until.TimeOfDay.TotalHours);
            if (hour <= 6)
                return 0;
            return device.Peak(chartType) * Clearness(day) * 12 / Math.PI * (1 - Math.Cos(Math.PI * (hour - 6) / 12));
        }
    }

    public class Forecast
    {
        public int Day { get; set; }
        public string Condition { get; set; }
        public double? Temp { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
    }

    public class Device
    {
        public string HardwareId { get; set; }
        public string Desc { get; set; }
        public string FunctionCode { get; set; }
        public double RatedKw { get; set; }
        public double MinutesSince { get; set; }
        public bool Camera { get; set; }
        public List<string> Charts { get; set; } = new List<string>();
        public JObject Config { get; set; } = new JObject();
        public JObject Settings { get; set; } = new JObject();
        public List<Tab> Tabs { get; set; } = new List<Tab>();
        public List<Alert> Alerts { get; set; } = new List<Alert>();

        /// <summary>
        /// The peak of a chart type: rated kW for production, 1000 W/m² for irradiance.
        /// </summary>
        public double Peak(string chartType) => chartType == "Irradiance" ? 1000 : RatedKw;
    }

    public class Tab
    {
        public string TabName { get; set; }
        public string DataTable { get; set; }
        public JArray Rows { get; set; } = new JArray();
    }

    public class Alert
    {
        public int AlertId { get; set; }
        public int AlertCode { get; set; }
        public int Level { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public double HoursAgo { get; set; }
        public double? ResolvedHoursAgo { get; set; }
        public double Impact { get; set; }
        public bool Ack { get; set; }
        public bool Resolved { get; set; }
        public bool Ignore { get; set; }
        public string Notes { get; set; }

        [JsonIgnore]
        public DateTime Timestamp { get; set; }

        [JsonIgnore]
        public DateTime? TimestampResolved { get; set; }
    }
}
