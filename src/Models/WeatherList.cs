using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace PowerTrackMobile.Models
{
    /// <summary>
    /// Weather forecast rows for one site plus that site's name.
    /// </summary>
    class WeatherList
    {
        public String SiteName { get; set; }
        public IList<WeatherItem> WeatherItems { get; set; }

        public WeatherList() { WeatherItems = new List<WeatherItem>(); }
        public WeatherList(String SiteName, IList<WeatherItem> WeatherItems)
        {
            this.SiteName = SiteName;
            this.WeatherItems = WeatherItems;
        }

        /// <summary>
        /// Requires "Dataset.table" and "NameValueList"; either missing makes the loops throw.
        /// </summary>
        public WeatherList(JObject json)
        {
            WeatherItems = new List<WeatherItem>();
            //Parses weather data from Json which is a text format
            //We are converting it into C# objects for easier use
            // The 'Dataset' object has an object called table that has several key value pairs.
            foreach (JToken jsonitem in json["Dataset"]["table"].Children())
            {
                string data = jsonitem.ToString();

                // The converter reads dates such as "2016-03-07T14:00:00Z"; the Z is matched as a
                // literal in this format.
                WeatherItem weatherItem = JsonConvert.DeserializeObject<WeatherItem>(data,new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ" });
                WeatherItems.Add(weatherItem);
            }
            // The 'NameValueList' object contains key value pairs that reflect information about the status of your plant.
            foreach (var jsonitem in json["NameValueList"].Children())
            {
                // Only the "sitename" entry is used; if repeated, the last one wins.
                if (jsonitem["Name"].ToString().Equals("sitename"))
                {
                    SiteName = jsonitem["Value"].ToString();
                }
            }
        }
    }
}
