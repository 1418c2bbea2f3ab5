using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace AquariusService.Models
{
    /// <summary>
    /// Client of the Aquarius web service (HTTP, JSON). The callers pass no address, so the host
    /// sets ServiceURL and BranchId once at start-up.
    /// </summary>
    public static class AquariusHelper
    {
        /// <summary>Base address of the web service, e.g. http://host:port.</summary>
        public static string ServiceURL { get; set; }

        /// <summary>Digits put in front of native script numbers (see ScriptInfo.GetScriptNumber).</summary>
        public static string BranchId { get; set; }

        /// <summary>Ids of the scripts dispensed on or after from.</summary>
        public static Scripts LoadScripts(DateTime from)
        {
            return Get<Scripts>("scripts?from=" + Uri.EscapeDataString(from.ToString("s", CultureInfo.InvariantCulture)));
        }

        /// <summary>Ids of the scripts with a native number above scriptNumber.</summary>
        public static Scripts GetScriptAfter(string scriptNumber)
        {
            return Get<Scripts>("scripts?after=" + Uri.EscapeDataString(scriptNumber));
        }

        /// <summary>One script by native id; null when the service does not know it.</summary>
        public static ScriptInfo GetScript(string id)
        {
            return Get<ScriptInfo>("scripts/" + Uri.EscapeDataString(id));
        }

        /// <summary>One drug by id; null when the service does not know it.</summary>
        public static DrugInfo GetDrug(string drugId)
        {
            return Get<DrugInfo>("drugs/" + Uri.EscapeDataString(drugId));
        }

        /// <summary>
        /// 404 gives null; any other failure status throws, and the caller logs it.
        /// </summary>
        private static T Get<T>(string path) where T : class
        {
            using (HttpClient client = new HttpClient())
            {
                var response = client.GetAsync(String.Format("{0}/{1}", ServiceURL.TrimEnd('/'), path)).Result;
                if (response.StatusCode == HttpStatusCode.NotFound)
                    return null;
                response.EnsureSuccessStatusCode();
                var stringResult = response.Content.ReadAsStringAsync().Result;
                return JsonConvert.DeserializeObject<T>(stringResult);
            }
        }
    }
}
