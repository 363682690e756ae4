using System;

namespace PowerTrackMobile.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Holds a single data item belong to a device,
    /// used by the DeviceInfo class
    /// </summary>
    class DeviceDataItem
    {
        /// <summary>
        /// Not in the JSON; DeviceInfo fills it with the tab name after deserializing, so it is
        /// null otherwise.
        /// </summary>
        public String TableName { get; set; }
        [JsonProperty(PropertyName = "name")]
        public String Name { get; set; }
        /// <summary>
        /// A non-numeric "adr" makes the whole item fail deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "adr")]
        public int Address { get; set; }
        [JsonProperty(PropertyName = "value")]
        public String Value { get; set; }
        [JsonProperty(PropertyName = "value2")]
        public String Value2 { get; set; }
    };
}
