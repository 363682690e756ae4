namespace PowerTrackMobile.Models
{
    using System;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;

    /** 
    * Holds key-value pairs that are common to device attributes: 
    * device settings, device data and device config for a specific device.
    * Example: the device configuration has a key called "modbusadr" and a value of "3404" which we put in an instance of the DeviceAttribute class.
    */ 
    class DeviceAttribute
    {
        /// <summary>
        /// Key name as sent by the server, for example "modbusadr".
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// Always text, even when the JSON value was a number.
        /// </summary>
        public String Value { get; set; }
    }
}
