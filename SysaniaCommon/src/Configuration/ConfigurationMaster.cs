/*
 * Settings store in settings.ini beside the program: Get and Set each reread the whole file, and
 * Set also rewrites the whole file. One lock keeps calls from different threads of this process
 * from overlapping.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SysaniaCommon.Configuration
{
    /// <summary>
    /// Settings kept as key=value lines in settings.ini in the program's folder, read afresh on each Get.
    /// </summary>
    public static class ConfigurationMaster
    {
        private static readonly object _lock = new object();

        public static string SettingsFile => Path.Combine(ApplicationFilePath.excutePath, "settings.ini");

        /// <summary>
        /// The stored value, or null when the key was never set.
        /// </summary>
        public static string Get(string key)
        {
            lock (_lock)
            {
                // A missing file or a missing key leaves value at null.
                read().TryGetValue(key, out string value);
                return value;
            }
        }

        public static void Set(string key, string value)
        {
            lock (_lock)
            {
                Dictionary<string, string> values = read();
                // A null is stored as an empty string, so a later Get returns "" and not null.
                values[key] = value ?? string.Empty;
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, string> pair in values)
                {
                    lines.Add(pair.Key + "=" + pair.Value);
                }
                // Lines that read skipped, those with no '=' or starting with '=', are not written
                // back, so each Set removes them from the file.
                File.WriteAllLines(SettingsFile, lines);
            }
        }

        private static Dictionary<string, string> read()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(SettingsFile))
            {
                foreach (string line in File.ReadAllLines(SettingsFile))
                {
                    // The split is at the first '=', so "a=b=c" gives key "a" and value "b=c".
                    // When a key appears twice, the later line wins.
                    int index = line.IndexOf('=');
                    if (index > 0)
                    {
                        values[line.Substring(0, index)] = line.Substring(index + 1);
                    }
                }
            }
            return values;
        }
    }
}
