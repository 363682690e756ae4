namespace PowerTrackMobile.Models
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Holds an array of images and their date,
    /// used by the DeviceImages class
    /// </summary>
    class DeviceImage
    {
        [JsonProperty(PropertyName = "filedatetime")]
        public DateTime FileDateTime { get; set; }
        [JsonProperty(PropertyName = "imgurl")]
        public string ImageURL { get; set; }
        [JsonProperty(PropertyName = "fileid")]
        public string FileID { get; set; }
    }

    /// <summary>
    /// Holds all images pertaining to a specific device
    /// </summary>
    class DeviceImages
    {
        /// <summary>
        /// Uses the DeviceImage class to hold individual images
        /// </summary>
        [JsonProperty(PropertyName = "table")]
        public IList<DeviceImage> Images { get; set; }
        
        /// <summary>
        /// Initializes the DeviceImages object 
        /// </summary>
        public DeviceImages()
        {
            Images = new List<DeviceImage>();
        }

        /// <summary>
        /// DeviceImages parser that processes a JSON list of images for a device and its dates taken.
        /// </summary>
        /// <param name="jsonObject">The JSON data of the given device</param>
        public DeviceImages(JObject jsonObject)
        {
            // Expects both "Dataset" and "table" to exist; a missing key makes the indexer return
            // null and ToString throws.
            string imageJSON = jsonObject["Dataset"]["table"].ToString();
            // The converter makes date strings in this month-first, 12-hour form parse in any app
            // culture; "3/7/2016 2:05:09 PM" becomes 7 March 2016 14:05:09.
            Images = JsonConvert.DeserializeObject<IList<DeviceImage>>(imageJSON,
                                                    new IsoDateTimeConverter { DateTimeFormat = "M/d/yyyy h:mm:ss tt", Culture = CultureInfo.InvariantCulture });
        }
    }
}
