using System.Collections.Generic;

namespace PowerTrackMobile.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;
    using System.Linq;

    /// <summary>
    /// Processes the JSON data and accumulates a list of items from the server's device list
    /// as well as the device's alert count
    /// </summary>
    class DeviceList
    {
        public IList<DeviceItem> DeviceItems { get; set; }

        public DeviceList() { DeviceItems = new List<DeviceItem>(); }
        public DeviceList(IList<DeviceItem> DeviceItems) { this.DeviceItems = DeviceItems; }

        /// <summary>
        /// Processes the JSON data and accumulates a list of items from the server's device list
        /// as well as the device's alert count
        /// </summary>
        /// <param name="json">JSON data containing each item</param>
        public DeviceList(JObject json)
        {
            DeviceItems = new List<DeviceItem>();

            // A missing "Dataset" or "hwlist" gives an empty loop instead of throwing.
            foreach (JToken jsonitem in json["Dataset"]?["hwlist"]?.Children().ToList() ?? new List<JToken>())
            {
                DeviceItem deviceItem = JsonConvert.DeserializeObject<DeviceItem>(jsonitem.ToString());
                DeviceItems.Add(deviceItem);
            }

            // Get Alarm data
            foreach (JToken jsonitem in json["Dataset"]?["hwalertlist"]?.Children().ToList() ?? new List<JToken>())
            {
                // Devices must be loaded first, since each alert is attached by scanning the
                // device list.
                AlertItem hwAlert = JsonConvert.DeserializeObject<AlertItem>(jsonitem.ToString());

                foreach (DeviceItem d in DeviceItems)
                {
                    // An alert goes to every device with the same id; one with no match, or a null
                    // id on both sides, behaves as string equality dictates.
                    if (d.DeviceID == hwAlert.DeviceID)
                    {
                        d.AlertList.Add(hwAlert);
                    }
                }
            }
        }
    }
}
