/*
 * Describes one alert record that Json.NET fills from the server's JSON, with each property bound
 * to a lowercase key by its attribute. DeviceList deserializes each entry of the hwalertlist array
 * into this class. It then adds the alert to the AlertList of every DeviceItem whose DeviceID
 * equals this alert's DeviceID.
 */
using System;

namespace PowerTrackMobile.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Holds a single alert item from the server's alert list
    /// Used by DeviceItem and DeviceList
    /// </summary>
    class AlertItem
    {
        [JsonProperty(PropertyName = "timestamp")]
        public DateTime Timestamp { get; set; }
        [JsonProperty(PropertyName = "alertcode")]
        public int AlertCode { get; set; }
        [JsonProperty(PropertyName = "message")]
        public String Message { get; set; }
        [JsonProperty(PropertyName = "title")]
        public String Title { get; set; }
        /// <summary>
        /// Nullable, so a JSON null here deserializes to null, where a plain DateTime property
        /// would make Json.NET throw.
        /// </summary>
        [JsonProperty(PropertyName = "timestampresolved")]
        public DateTime? TimestampResolved { get; set; }
        [JsonProperty(PropertyName = "level")]
        public AlertLevel Level { get; set; }
        [JsonProperty(PropertyName = "impact")]
        public float Impact { get; set; }
        [JsonProperty(PropertyName = "ack")]
        public Boolean Acknowledged { get; set; }
        [JsonProperty(PropertyName = "resolved")]
        public Boolean Resolved { get; set; }
        [JsonProperty(PropertyName = "ignore")]
        public Boolean Ignore { get; set; }
        [JsonProperty(PropertyName = "notes")]
        public String Notes { get; set; }
        [JsonProperty(PropertyName = "alertid")]
        public int AlertID { get; set; }
        /// <summary>
        /// Json.NET reads a TimeSpan from its text form, so a value such as "01:30:00" becomes one
        /// and a half hours.
        /// </summary>
        [JsonProperty(PropertyName = "duration")]
        public TimeSpan Duration { get; set; }
        /// <summary>
        /// DeviceList matches alerts to devices by comparing this value with DeviceItem.DeviceID. A
        /// JSON null is skipped when reading, and a null value is left out when writing.
        /// </summary>
        [JsonProperty(PropertyName = "hardwareid", NullValueHandling = NullValueHandling.Ignore)]
        public String DeviceID { get; set; }
        [JsonProperty(PropertyName = "siteid", NullValueHandling = NullValueHandling.Ignore)]
        public String SiteID { get; set; }
    };
}
