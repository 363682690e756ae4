// Stand-in for the Plugin.Settings package (Xam.Plugins.Settings), which no package registry here
// serves. Values are kept in a file, so they last between runs: PLUGIN_SETTINGS_FILE names it,
// else settings.txt in the user's local application data folder, under PowerTrackMobile.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> _current = new Lazy<ISettings>(() => new FileSettings());

        public static ISettings Current => _current.Value;
    }

    /// <summary>
    /// One "key=value" line a setting; values are written with the invariant culture and
    /// escaped so a line break or backslash survives.
    /// </summary>
    class FileSettings : ISettings
    {
        readonly object _lock = new object();

        static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PLUGIN_SETTINGS_FILE");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PowerTrackMobile", "settings.txt");
                return path;
            }
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                string text;
                // Each call reads the whole file again, and each update rewrites all of it,
                // whereas the plugin keeps values in the platform's own preference store.
                if (!Read().TryGetValue(key, out text))
                    return defaultValue;
                try
                {
                    return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return defaultValue;
                }
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (_lock)
            {
                var values = Read();
                values[key] = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
                var lines = new List<string>();
                foreach (var pair in values)
                    lines.Add(pair.Key + "=" + pair.Value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r"));
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllLines(path, lines);
                return true;
            }
        }

        static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            var path = FilePath;
            if (!File.Exists(path))
                return values;
            foreach (var line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                    values[line.Substring(0, split)] = Unescape(line.Substring(split + 1));
            }
            return values;
        }

        static string Unescape(string text)
        {
            var result = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                    result.Append(text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i]);
                }
                else
                    result.Append(text[i]);
            }
            return result.ToString();
        }
    }
}
