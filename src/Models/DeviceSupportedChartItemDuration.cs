/*
 * Holds one duration a chart offers, read by Json.NET from each entry of a chart's
 * TranslatedDurations array.
 */
namespace PowerTrackMobile.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;

    public class DeviceSupportedChartItemDuration
    {
        [JsonProperty(PropertyName = "Duration")]
        public string Duration { get; set; }
        [JsonProperty(PropertyName = "TranslatedDuration")]
        public string TranslatedDuration { get; set; }
    }
}
