/*
 * Posts a JSON payload to the NXTQ queue endpoint and hands back the raw response body.
 */
using dispenseSolreniaNXTService.Models;
using NorviDor.Data.DomainModels;
using Newtonsoft.Json;
using NLog;
using System.Data;
using System.Net.Http;
using System.Text;
using System.Web;

namespace dispenseSolreniaNXTService
{
    public class SolreniaNXTQQueueManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sends jsonBody as UTF-8 to URL + "/nxtq/queue", blocking until the reply arrives. It
        /// returns the body whatever the status code, so callers must inspect it for errors. The
        /// three headers are added only when accessToken is non-blank.
        /// </summary>
        public static string PostSCIDToNXTQ(string URL, string accessToken, string subscription_key, string jsonBody)
        {
            using (var client = new HttpClient())
            {
                if (!string.IsNullOrWhiteSpace(accessToken))
                {
                    client.DefaultRequestHeaders.Clear();
                    client.DefaultRequestHeaders.Add("SolreniaAccessKey", accessToken);
                    client.DefaultRequestHeaders.Add("SourceSystem", "MyPak");
                    client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", subscription_key);
                }

                string apiUrl = URL + "/nxtq/queue";
                                 
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(jsonBody);
                using (var content = new StreamContent(new System.IO.MemoryStream(buffer)))
                {
                    // Content-Length is the UTF-8 byte count, not the character count, so a
                    // two-byte character such as "é" adds 2.
                    content.Headers.ContentLength = buffer.Length;
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    var result = client.PostAsync(apiUrl, content).Result;
                    return result.Content.ReadAsStringAsync().Result;

                }
            }
        }

    }
}
