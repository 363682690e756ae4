/*
 * Models a site's details and the list of sites. SiteInfo can be filled by Json.NET from a JSON
 * object using its attribute keys and date patterns. Its JObject constructor instead walks a
 * NameValueList of Name/Value pairs and parses each value itself with the current culture.
 * SiteItem holds one row of the site list, and SiteList builds its Sites by deserializing each
 * entry of Dataset.table into a SiteItem.
 */
namespace PowerTrackMobile.Models
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Holds a single site & its data
    /// </summary>
    class SiteInfo
    {
        /// <summary>
        /// The JsonProperty and JsonConverter attributes on these properties apply only when
        /// Json.NET deserializes a whole object into SiteInfo. The JObject constructor below
        /// ignores them and parses each value by hand.
        /// </summary>
        [JsonProperty(PropertyName = "maxacamps")]
        public double MaxACAmps { get; set; }
        [JsonProperty(PropertyName = "maxacvolts")]
        public double MaxACVolts { get; set; }
        [JsonProperty(PropertyName = "maxdcamps")]
        public double MaxDCAmps { get; set; }
        [JsonProperty(PropertyName = "maxdcvolts")]
        public double MaxDCVolts { get; set; }
        [JsonProperty(PropertyName = "sitephotos")]
        public String SitePhotosURL { get; set; }
        [JsonProperty(PropertyName = "sitename")]
        public String SiteName { get; set; }
        [JsonProperty(PropertyName = "sitelifetime")]
        public String SiteLifeTime { get; set; }
        /// <summary>
        /// IsoDateTimeConverter reads this pattern with the current culture unless its Culture is
        /// set. The pattern is full weekday name, full month name, two-digit day, four-digit year,
        /// then a 12-hour time with an AM/PM designator.
        /// </summary>
        [JsonProperty(PropertyName = "sitelastupdate")]
        [JsonConverter(typeof(IsoDateTimeConverter), "dddd, MMMM dd, yyyy h:mm tt")]
        public DateTime SiteLastUpdate { get; set; }
        /// <summary>
        /// "HH" is 24-hour, so "2016-03-07 14:00:00" reads as 2 PM.
        /// </summary>
        [JsonProperty(PropertyName = "sitetimelastupdate")]
        [JsonConverter(typeof(IsoDateTimeConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime SiteTimeLastUpdate { get; set; }
        /// <summary>
        /// Uses the same weekday-and-month pattern as SiteLastUpdate.
        /// </summary>
        [JsonProperty(PropertyName = "sitelastupload")]
        [JsonConverter(typeof(IsoDateTimeConverter), "dddd, MMMM dd, yyyy h:mm tt")]
        public DateTime SiteLastUpload { get; set; }
        /// <summary>
        /// Kept as the server's text, while PowerNowkW below holds the same reading parsed into a
        /// double.
        /// </summary>
        [JsonProperty(PropertyName = "powernow")]
        public String PowerNow { get; set; }
        [JsonProperty(PropertyName = "powernowkwplain")]
        public double PowerNowkW { get; set; }
        [JsonProperty(PropertyName = "powerlifetime")]
        public String PowerLifeTime { get; set; }
        [JsonProperty(PropertyName = "powerthismonth")]
        public String PowerThisMonth { get; set; }
        [JsonProperty(PropertyName = "powerthisyear")]
        public String PowerThisYear { get; set; }
        [JsonProperty(PropertyName = "powertoday")]
        public String PowerToday { get; set; }
        [JsonProperty(PropertyName = "sitethisyear")]
        public String SiteThisYear { get; set; }
        [JsonProperty(PropertyName = "sitethismonth")]
        public String SiteThisMonth { get; set; }
        [JsonProperty(PropertyName = "siteyesterday")]
        public String SiteYesterday { get; set; }
        [JsonProperty(PropertyName = "sitetoday")]
        public String SiteToday { get; set; }
        [JsonProperty(PropertyName = "sitecurrent")]
        public String SiteCurrent { get; set; }
        [JsonProperty(PropertyName = "sitesizekw")]
        public String SiteSizekW { get; set; }
        /// <summary>
        /// Numeric twin of the SiteSizekW text, parsed as a float.
        /// </summary>
        [JsonProperty(PropertyName = "sitesizekw_plain")]
        public float SiteSizekWPlain { get; set; }
        /// <summary>
        /// Date-only pattern, so a value read through this converter has a midnight time.
        /// </summary>
        [JsonProperty(PropertyName = "siteopdate")]
        [JsonConverter(typeof(IsoDateTimeConverter), "dddd, MMMM dd, yyyy")]
        public DateTime SiteOpDate { get; set; }
        /// <summary>
        /// Whole hours only, because the constructor parses this with int.Parse.
        /// </summary>
        [JsonProperty(PropertyName = "site_timezone_offsethours")]
        public int SiteTimezoneOffsetHours { get; set; }
        [JsonProperty(PropertyName = "site_timezone_abbreviation")]
        public String SiteTimezoneAbbreviation { get; set; }
        [JsonProperty(PropertyName = "site_timezone_fullname")]
        public String SiteTimezoneFullName { get; set; }
        [JsonProperty(PropertyName = "site_logo_url")]
        public String SiteLogoURL { get; set; }
        [JsonProperty(PropertyName = "site_address_street")]
        public String SiteAddressStreet { get; set; }
        [JsonProperty(PropertyName = "site_address_city")]
        public String SiteAddressCity { get; set; }
        [JsonProperty(PropertyName = "site_address_state")]
        public String SiteAddressState { get; set; }
        [JsonProperty(PropertyName = "site_address_country")]
        public String SiteAddressCountry { get; set; }
        [JsonProperty(PropertyName = "site_address_postalcode")]
        public String SiteAddressPostalCode { get; set; }

        [JsonProperty(PropertyName = "sitenewsrss")]
        public String SiteNewsRSS { get; set; }

        /// <summary>
        /// Parameterless constructor for Json.NET and for callers that set properties themselves;
        /// every property keeps its default.
        /// </summary>
        public SiteInfo() { }

        /// <summary>
        /// Site Info parser that processes a JSON string with site data for a given site.
        /// </summary>
        /// <param name="json">The JSON string</param>
        public SiteInfo(JObject json)
        {
            // Each entry must carry Name and Value keys, or the indexer returns null and ToString
            // throws. Unknown names are ignored, and a later duplicate name overwrites an earlier
            // one. A property whose name never appears keeps its default: null, 0 or
            // DateTime.MinValue.
            foreach (JToken jsonitem in json["NameValueList"].Children())
            {
                // Reset for every entry. TryParseExact always writes its out argument, so a failed
                // parse stores DateTime.MinValue rather than an earlier entry's date.
                DateTime resultTime = new DateTime();
                // A C# string switch compares exactly and case-sensitively, so "SiteName" would
                // match no case.
                switch (jsonitem["Name"].ToString())
                {
                    case "sitenewsrss":
                        SiteNewsRSS = jsonitem["Value"].ToString();
                        break;
                    case "maxacamps":
                        // NumberStyles.Any with the current culture accepts group separators,
                        // currency symbols, parentheses and exponents. Under en-US "1,5" reads as
                        // 15, because the comma is a group separator, while a comma-decimal
                        // culture reads 1.5. A Value that still fails to parse throws
                        // FormatException and aborts the constructor.
                        MaxACAmps = double.Parse(jsonitem["Value"].ToString() ?? "0", NumberStyles.Any);
                        break;
                    case "maxacvolts":
                        MaxACVolts = double.Parse(jsonitem["Value"].ToString() ?? "0", NumberStyles.Any);
                        break;
                    case "maxdcamps":
                        MaxDCAmps = double.Parse(jsonitem["Value"].ToString() ?? "0", NumberStyles.Any);
                        break;
                    case "maxdcvolts":
                        MaxDCVolts = double.Parse(jsonitem["Value"].ToString() ?? "0", NumberStyles.Any);
                        break;
                    case "sitephotos":
                        SitePhotosURL = jsonitem["Value"].ToString();
                        break;
                    case "sitename":
                        SiteName = jsonitem["Value"].ToString();
                        break;
                    case "sitelifetime":
                        SiteLifeTime = jsonitem["Value"].ToString();
                        break;
                    case "sitelastupdate":
                        // "f" is the current culture's long date plus short time, which in en-US
                        // is "dddd, MMMM d, yyyy h:mm tt". The return value is ignored, so text in
                        // another shape stores DateTime.MinValue.
                        DateTime.TryParseExact(jsonitem["Value"].ToString(),
                            "f",
                            CultureInfo.CurrentCulture,
                            DateTimeStyles.None,
                            out resultTime);
                        SiteLastUpdate = resultTime;
                        break;
                    case "sitetimelastupdate":
                        // Same 24-hour pattern as the attribute above; parsing uses the current
                        // culture's separators.
                        DateTime.TryParseExact(jsonitem["Value"].ToString(),
                            "yyyy-MM-dd HH:mm:ss",
                            CultureInfo.CurrentCulture,
                            DateTimeStyles.None,
                            out resultTime);
                        SiteTimeLastUpdate = resultTime;
                        break;
                    case "sitelastupload":
                        // Same "f" pattern and failure result as sitelastupdate.
                        DateTime.TryParseExact(jsonitem["Value"].ToString(),
                            "f",
                            CultureInfo.CurrentCulture,
                            DateTimeStyles.None,
                            out resultTime);
                        SiteLastUpload = resultTime;
                        break;
                    case "powernow":
                        PowerNow = jsonitem["Value"].ToString();
                        break;
                    case "powernowkwplain":
                        // Parsed with the same culture-dependent NumberStyles.Any rules as
                        // maxacamps.
                        PowerNowkW = double.Parse(jsonitem["Value"].ToString() ?? "0", NumberStyles.Any);
                        break;
                    case "powerlifetime":
                        PowerLifeTime = jsonitem["Value"].ToString();
                        break;
                    case "powerthismonth":
                        PowerThisMonth = jsonitem["Value"].ToString();
                        break;
                    case "powerthisyear":
                        PowerThisYear = jsonitem["Value"].ToString();
                        break;
                    case "powertoday":
                        PowerToday = jsonitem["Value"].ToString();
                        break;
                    case "sitethismonth":
                        SiteThisMonth = jsonitem["Value"].ToString();
                        break;
                    case "sitethisyear":
                        SiteThisYear = jsonitem["Value"].ToString();
                        break;
                    case "siteyesterday":
                        SiteYesterday = jsonitem["Value"].ToString();
                        break;
                    case "sitetoday":
                        SiteToday = jsonitem["Value"].ToString();
                        break;
                    case "sitecurrent":
                        SiteCurrent = jsonitem["Value"].ToString();
                        break;
                    case "sitesizekw":
                        SiteSizekW = jsonitem["Value"].ToString();
                        break;
                    case "sitesizekw_plain":
                        // Parsed like the other numbers but into a float. Under en-US "12.5" gives
                        // 12.5f, while a culture using '.' as its group separator gives 125.
                        SiteSizekWPlain = float.Parse(jsonitem["Value"].ToString() ?? "0.0", NumberStyles.Any);
                        break;
                    case "siteopdate":
                        // "D" is the current culture's long date pattern, "dddd, MMMM d, yyyy" in
                        // en-US. The result therefore has a midnight time, and a failed parse
                        // gives DateTime.MinValue.
                        DateTime.TryParseExact(jsonitem["Value"].ToString(),
                            "D",
                            CultureInfo.CurrentCulture,
                            DateTimeStyles.None,
                            out resultTime);
                        SiteOpDate = resultTime;
                        break;
                    case "site_timezone_offsethours":
                        // AllowLeadingSign alone means "-5" parses to -5. Leading spaces, a
                        // decimal point or a form such as "+05:30" throw FormatException.
                        SiteTimezoneOffsetHours = int.Parse(jsonitem["Value"].ToString() ?? "0", NumberStyles.AllowLeadingSign);
                        break;
                    case "site_timezone_abbreviation":
                        SiteTimezoneAbbreviation = jsonitem["Value"].ToString();
                        break;
                    case "site_timezone_fullname":
                        SiteTimezoneFullName = jsonitem["Value"].ToString();
                        break;
                    case "site_logo_url":
                        SiteLogoURL = jsonitem["Value"].ToString();
                        break;
                    case "site_address_street":
                        SiteAddressStreet = jsonitem["Value"].ToString();
                        break;
                    case "site_address_city":

                        SiteAddressCity = jsonitem["Value"].ToString();
                        break;
                    case "site_address_state":
                        SiteAddressState = jsonitem["Value"].ToString();
                        break;
                    case "site_address_country":
                        SiteAddressCountry = jsonitem["Value"].ToString();
                        break;
                    case "site_address_postalcode":
                        SiteAddressPostalCode = jsonitem["Value"].ToString();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Holds a single site's id, name and alert count
    /// </summary>
    public class SiteItem
    {
        /// <summary>
        /// These are UInt32, so Json.NET fails deserialization when the JSON holds a negative
        /// number or one above 4294967295.
        /// </summary>
        [JsonProperty(PropertyName = "alertcount")]
        public UInt32 AlertCount { get; set; }
        [JsonProperty(PropertyName = "siteid")]
        public UInt32 SiteID { get; set; }
        [JsonProperty(PropertyName = "sitename")]
        public String SiteName { get; set; }

        /// <summary>
        /// Parameterless constructor that Json.NET uses when SiteList deserializes each entry.
        /// </summary>
        public SiteItem() { }
    }

    /// <summary>
    /// Holds a list of individual sites not bothering with the data that they carry. Used for populating site list
    /// </summary>
    public class SiteList
    {
        public IList<SiteItem> Sites { get; set; }

        public SiteList() { Sites = new List<SiteItem>(); }
        /// <summary>
        /// Stores the caller's list reference itself, so later changes to that list show up in
        /// Sites.
        /// </summary>
        public SiteList(IList<SiteItem> sites) { Sites = sites; }

        /// <summary>
        /// Processes a JSON string holding a dataset of names and the alert count of each site
        /// </summary>
        public SiteList(JObject json)
        {
            // Starts empty so an empty table still yields a usable, empty list.
            Sites = new List<SiteItem>();
            // A missing Dataset or table key makes the indexer return null and the Children call
            // throw. DeviceList, by contrast, falls back to an empty list through its
            // null-conditional reads.
            foreach (JToken jsonitem in json["Dataset"]["table"].Children())
            {
                // Each entry is turned back into JSON text and deserialized into a SiteItem. Keys
                // without a matching JsonProperty are ignored by default.
                SiteItem siteItem = JsonConvert.DeserializeObject<SiteItem>(jsonitem.ToString());
                Sites.Add(siteItem);
            }
        }
    }
}
