using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Common
{
    /// <summary>
    /// The pharmacy's DoseAid presentation settings, kept as JSON in the pharmacy's settings row
    /// or, before that row exists, in a JSON file in the company working folder.
    /// </summary>
    public class DoseAidConfig
    {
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
        /// The settings are complete when every text setting holds a value.
        /// </summary>
        public bool IsSettingComplete()
        {
            return GetType().GetProperties()
                .Where(p => p.PropertyType == typeof(string))
                .All(p => !string.IsNullOrEmpty((string)p.GetValue(this)));
        }
    }
}
