using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Common
{
    /// <summary>
    /// The pharmacy's DoseAid presentation settings, kept as JSON in the pharmacy's settings row
    /// or, before that row exists, in a JSON file in the company working folder. No caller here
    /// reads a setting by name, so they are kept as they were stored and written back whole.
    /// </summary>
    public class DoseAidConfig
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Settings { get; set; } = new Dictionary<string, JToken>();

        /// <summary>
        /// Reads the settings from a JSON file; a missing file gives default settings.
        /// </summary>
        public static DoseAidConfig LoadConfigFromFile(string path)
        {
            if (!File.Exists(path))
                return new DoseAidConfig();
            return JsonConvert.DeserializeObject<DoseAidConfig>(File.ReadAllText(path)) ?? new DoseAidConfig();
        }

        /// <summary>
        /// The settings are complete when there are some and every one holds a value.
        /// </summary>
        public bool IsSettingComplete()
        {
            return Settings.Count > 0 && Settings.Values.All(v => v != null && v.Type != JTokenType.Null && v.ToString() != "");
        }
    }
}
