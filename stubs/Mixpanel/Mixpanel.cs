// Stand-in for the Mixpanel analytics client, which no package registry here serves. It builds
// each message, renames its properties as configured, serializes it with SerializeJsonFn and
// posts it with AsyncHttpPostFn to {MIXPANEL_API_URL}/track or /engage. With MIXPANEL_API_URL
// unset it sends nothing and returns false, so nothing ever goes to the real service.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Mixpanel
{
    /// <summary>
    /// How property names are rewritten before sending.
    /// </summary>
    public enum MixpanelPropertyNameFormat
    {
        None,
        TitleCase
    }

    public class MixpanelConfig
    {
        /// <summary>
        /// The configuration every client uses.
        /// </summary>
        public static MixpanelConfig Global { get; } = new MixpanelConfig();

        public Func<object, string> SerializeJsonFn { get; set; }

        /// <summary>
        /// Posts (url, body) and tells whether the service took the message.
        /// </summary>
        public Func<string, string, Task<bool>> AsyncHttpPostFn { get; set; }

        public MixpanelPropertyNameFormat MixpanelPropertyNameFormat { get; set; }
    }

    public class MixpanelClient
    {
        readonly string _token;

        public MixpanelClient(string token)
        {
            _token = token;
        }

        public Task<bool> TrackAsync(string @event, object properties)
        {
            var props = Rename(properties);
            props["token"] = _token;
            props["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return SendAsync("track", new Dictionary<string, object> { { "event", @event }, { "properties", props } });
        }

        public Task<bool> PeopleSetAsync(object distinctId, object properties) => EngageAsync("$set", distinctId, properties);

        public Task<bool> PeopleSetOnceAsync(object distinctId, object properties) => EngageAsync("$set_once", distinctId, properties);

        public Task<bool> PeopleAddAsync(object distinctId, object properties) => EngageAsync("$add", distinctId, properties);

        public Task<bool> PeopleUnionAsync(object distinctId, object properties) => EngageAsync("$union", distinctId, properties);

        Task<bool> EngageAsync(string operation, object distinctId, object properties)
        {
            return SendAsync("engage", new Dictionary<string, object>
            {
                { "$token", _token },
                { "$distinct_id", distinctId },
                { operation, Rename(properties) }
            });
        }

        async Task<bool> SendAsync(string endpoint, object message)
        {
            var config = MixpanelConfig.Global;
            var apiUrl = Environment.GetEnvironmentVariable("MIXPANEL_API_URL");
            if (string.IsNullOrEmpty(apiUrl) || config.SerializeJsonFn == null || config.AsyncHttpPostFn == null)
                return false;
            try
            {
                return await config.AsyncHttpPostFn(apiUrl.TrimEnd('/') + "/" + endpoint, config.SerializeJsonFn(message));
            }
            catch
            {
                return false;
            }
        }

        static Dictionary<string, object> Rename(object properties)
        {
            var result = new Dictionary<string, object>();
            if (properties == null)
                return result;
            foreach (var property in properties.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                result[FormatName(property.Name)] = property.GetValue(properties);
            return result;
        }

        /// <summary>
        /// In title case, splits a name into words at underscores and case changes and
        /// capitalizes each: "Menu_Item" gives "Menu Item", "UTCLastLogin" gives "UTC Last Login".
        /// </summary>
        static string FormatName(string name)
        {
            if (MixpanelConfig.Global.MixpanelPropertyNameFormat != MixpanelPropertyNameFormat.TitleCase)
                return name;

            var words = new List<string>();
            var word = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool startsWord = char.IsUpper(c) && word.Length > 0 &&
                    (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1])));
                if ((c == '_' || startsWord) && word.Length > 0)
                {
                    words.Add(word.ToString());
                    word.Clear();
                }
                if (c != '_')
                    word.Append(word.Length == 0 ? char.ToUpperInvariant(c) : c);
            }
            if (word.Length > 0)
                words.Add(word.ToString());
            return string.Join(" ", words);
        }
    }
}
