/*
 * Describes one entry of the server's hwlist array, which DeviceList deserializes with Json.NET
 * into this class. The alert list is not read from that entry; DeviceList fills it afterwards from
 * the separate hwalertlist array.
 */
using System;
using System.Collections.Generic;

namespace PowerTrackMobile.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Holds a single item from the server's device list
    /// Used by the DeviceList class
    /// </summary>
    class DeviceItem
    {
        [JsonProperty(PropertyName = "hardwareid")]
        public String DeviceID { get; set; }
        [JsonProperty(PropertyName = "desc")]
        public String DeviceDescription { get; set; }
        [JsonProperty(PropertyName = "minutessince")]
        public float MinutesSinceLastUpdate { get; set; }
        [JsonProperty(PropertyName = "alertcount")]
        public int AlertCount { get; set; }
        [JsonProperty(PropertyName = "functioncode")]
        public String FunctionCode { get; set; }
        [JsonProperty(PropertyName = "thumburl")]
        public String ThumbnailUrl { get; set; }
        [JsonProperty(PropertyName = "supportedcharts")]
        public IList<DeviceSupportedChartItem> SupportedCharts { get; set; }
        /// <summary>
        /// Has no JsonProperty attribute. DeviceList fills it after deserialization by matching
        /// each alert's DeviceID to this item's DeviceID.
        /// </summary>
        public IList<AlertItem> AlertList { get; set; }

        /// <summary>
        /// Json.NET runs this constructor before reading, so both lists start empty. A missing
        /// supportedcharts key therefore leaves an empty list rather than null, and callers can
        /// iterate without null checks.
        /// </summary>
        public DeviceItem() 
        {
            AlertList = new List<AlertItem>();
            SupportedCharts = new List<DeviceSupportedChartItem>();
        }
    };
}
