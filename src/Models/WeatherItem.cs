using System;
using Xamarin.Forms;

namespace PowerTrackMobile.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Converters;

    /** 
     * Holds weather data: an image (such as Cloudy, Rainy etc.) , High temperature, Low temperature, and actual temperature
    */ 
    class WeatherItem
    {
        [JsonProperty(PropertyName = "condition")]
        public String Condition { get; set; }
        [JsonProperty(PropertyName = "conditionimg")]
        public String ConditionImgURL { get; set; }
        /// <summary>
        /// Nullable because the temperature may be absent, unlike the high and low, which must be
        /// numbers.
        /// </summary>
        [JsonProperty(PropertyName = "temp")]
        public float? CurrentTemperature { get; set; }
        [JsonProperty(PropertyName = "hightemp")]
        public float HighTemperature { get; set; }
        [JsonProperty(PropertyName = "lowtemp")]
        public float LowTemperature { get; set; }
        [JsonProperty(PropertyName = "date")]
        public DateTime DayOfWeather { get; set; }
        
        //if the current day is equal to the day you are trying to extract, return today
        public Boolean IsCurrent { get { return DayOfWeather.Date == DateTime.Now.Date; } }
    };
}
