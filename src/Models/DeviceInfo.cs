namespace PowerTrackMobile.Models
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;
    using System.Linq;

    /// <summary>
    /// Device detail split into three lists: readings tagged by tab, settings, and configuration.
    /// </summary>
    class DeviceInfo
    {
        public IList<DeviceDataItem> DeviceDataTabItems { get; set; }
        public IList<DeviceAttribute> DeviceSettings { get; set; }
        public IList<DeviceAttribute> DeviceConfig { get; set; }

        /// <summary>
        /// Starts all lists empty so views can bind without null checks.
        /// </summary>
        public DeviceInfo()
        {
            DeviceDataTabItems = new List<DeviceDataItem>();
            DeviceSettings = new List<DeviceAttribute>();
            DeviceConfig = new List<DeviceAttribute>();
        }

        /// <summary>
        /// Model holding all data concerning device info.
        /// </summary>
        /// <param name="json">Data that comes from the device info server.</param>
        public DeviceInfo(JObject json)
        {
            // Lists are created before parsing so any item already added survives if a later
            // lookup throws.
            DeviceDataTabItems = new List<DeviceDataItem>();
            DeviceSettings = new List<DeviceAttribute>();
            DeviceConfig = new List<DeviceAttribute>();

            //Holds tab names 
            IList<JToken> deviceDataTabsList = json["Dataset"]["hwrawdatatabs"].Children().ToList();

            /* start - expand Device Settings tab section */
            //Holds settings
            JObject deviceSettingsObj = (JObject)json["Collections"]["hwsettings"];

            //Iterates through a list of key-value pairs in the Device Settings and adds them to the DeviceSettings list.
            foreach (KeyValuePair<string, JToken> pair in deviceSettingsObj)
            {
                // Json looks like this
                //"hwsettings": {
                //                  {
                //                      "key": "setting config 1",
                //                      "value": 10
                //                  },
                //                  {
                //                      "key": "setting config 2",
                //                      "value": 20
                //                  }
                //               }
                // We can't use Deserialize because we don't know what key we are dealing with next

                //Holds the key for a given setting
                String settingKey = pair.Key;
                //Holds the key value
                String settingValue = pair.Value.ToString();

                // Each setting becomes a Name/Value pair in JSON order; nested objects or arrays
                // become their JSON text.
                DeviceAttribute deviceSetting = new DeviceAttribute();
                deviceSetting.Name = settingKey;
                deviceSetting.Value = settingValue;

                DeviceSettings.Add(deviceSetting);
            }
            /* end - expand Device Settings tab section */

            /* start - expand Device Config tab section */
            //Holds all configurations
            JObject deviceConfigObj = (JObject)json["Collections"]["hwconfig"];

            //Iterates through a list of key-value pairs and adds them to the DeviceConfig list.
            foreach (KeyValuePair<string, JToken> pair in deviceConfigObj)
            {
                // Json looks like this
                //"hwconfig": {
                //                  {
                //                      "key": "config 1",
                //                      "value": 10
                //                  },
                //                  {
                //                      "key": "config field 2",
                //                      "value": 20
                //                  }
                //               }
                // We cannot use Deserialize because we don't know what key we are dealing with next

                //Holds the key for a given config
                String configKey = pair.Key;
                //Holds the key value
                String configValue = pair.Value.ToString();

                //Adds the key and value both into the DeviceAttribute object
                DeviceAttribute deviceConfig = new DeviceAttribute();
                // Same shape as settings, so the same DeviceAttribute type holds both.
                deviceConfig.Name = configKey;                   
                deviceConfig.Value = configValue;

                //Adds the DeviceAttribute object to the DeviceConfig list
                DeviceConfig.Add(deviceConfig);
            }
            /* end - expand Device Config tab section */

            //Iterates through the device tabs and takes the tab names
            foreach (JToken jsonItem in deviceDataTabsList)
            {
                // "tabname" is the label shown; "datatable" names a sibling array under "Dataset"
                // holding that tab's rows.
                String itemTabName = jsonItem["tabname"].ToString();
                String itemName = jsonItem["datatable"].ToString();

                //For each category, store its list of values inside the tableItemDataList
                IList<JToken> tableItemDataList = json["Dataset"][itemName].Children().ToList();
                //Takes each JSON list and parses each item and stores it in DeviceDataItem
                foreach (JToken jsonitem in tableItemDataList)
                {
                    // Each row is deserialized on its own so the tab name can be stamped on it
                    // afterwards; a tab naming a missing table throws.
                    DeviceDataItem tableItem = JsonConvert.DeserializeObject<DeviceDataItem>(jsonitem.ToString());
                    //Adds the tab name to the TableName attribute of a given data tab
                    tableItem.TableName = itemTabName;
                    //Adds the JSON object DeviceDataItem to the DeviceDataTabItems list for the view to use
                    DeviceDataTabItems.Add(tableItem);
                }
            }
        }
    }
}
