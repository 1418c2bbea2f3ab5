using dispenseSolreniaNXTService.Models;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

namespace dispenseSolreniaNXTService
{
    class HttpHelper
    {
        /// <summary>
        /// Creates a new HttpClient every call, and the caller owns and disposes it. When
        /// isSolreniaApiKey is true the key is sent as SolreniaApiKey, otherwise as SolreniaAccessKey.
        /// </summary>
        internal static HttpClient GetHttpClient(string solreniaAccessKey, string subscriptionKey, bool isSolreniaApiKey)
        {
            // This sets the protocol for the whole process and replaces any other enabled
            // protocols, not just this client's.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpClient client = new HttpClient();

            if (isSolreniaApiKey)
                client.DefaultRequestHeaders.Add("SolreniaApiKey", solreniaAccessKey);
            else
                client.DefaultRequestHeaders.Add("SolreniaAccessKey", solreniaAccessKey);
            // The subscription key is added on every request, alongside the access key.
            client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", subscriptionKey);
            client.DefaultRequestHeaders.Add("Accept", "application/json");

            // Set timeout to 10 mins
            client.Timeout = TimeSpan.FromMinutes(10);

            return client;
        }
    }
}
