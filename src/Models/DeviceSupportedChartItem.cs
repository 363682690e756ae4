/*
 * Describes one chart a device can show, read by Json.NET from each entry of a DeviceItem's
 * supportedcharts array, together with the durations it offers.
 */
using System.Collections.Generic;

namespace PowerTrackMobile.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;

    public class DeviceSupportedChartItem
    {
        [JsonProperty(PropertyName = "ChartType")]
        public string ChartType { get; set; }
        [JsonProperty(PropertyName = "TranslatedChartType")]
        public string TranslatedChartType { get; set; }
        [JsonProperty(PropertyName = "TranslatedDurations")]
        public IList<DeviceSupportedChartItemDuration> Durations { get; set; }
    }
}
