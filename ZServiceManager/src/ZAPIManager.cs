/*
 * Talks to the Z API over HTTP: it logs in for a bearer token and posts batch dispensing requests.
 * GetToken derives a daily password from the vendor and store keys, posts it as a form, and
 * returns the token field of the JSON reply. Both BatchDispensing overloads build a
 * DoseAdminAidRequest with a UTC creation time and every script flagged as a combination. They
 * pass it to SendBatchDispensing, which sends it as JSON with the token and returns the raw
 * response body.
 */
using Common;
using Common.Helper;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ZService.Model;


namespace ZService.Manager
{
    public class ZAPIManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Exceptions from the request or from deserializing are not caught here and reach the
        /// caller, and a reply whose JSON lacks a token field returns null.
        /// </summary>
        public static string GetToken(string serviceURL, string username, string vendorKey, string storeKey)
        {
            // get password from vendor key and store key
            string password = ZAPIPassword(vendorKey, storeKey);

            // prepare request
            var loginParams = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password)
            };

            var content = new FormUrlEncodedContent(loginParams);            
            using (var httpClient = new HttpClient())
            {
                string url = string.Format("{0}/{1}", serviceURL, "Api/Login/user");

                // Blocks on both the post and the body read. The HTTP status is not checked, so an
                // error body goes straight to the deserializer.
                string json = httpClient.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result;
                Token response = JsonConvert.DeserializeObject<Token>(json);

                return response.token;
            }
        }


        /// <summary>
        /// Maps local script numbers to Z script ids by querying the Scripts table on the given
        /// open connection, one query per number. A number with no matching row, or whose lookup
        /// throws, is skipped after logging, so the posted batch can hold fewer scripts than
        /// requested, or none.
        /// </summary>
        public static string BatchDispensing(SqlConnection zconn, string serviceURL, string token, string batchId, string userName, List<int> scriptNumbers)
        {
            DoseAdminAidRequest request = new DoseAdminAidRequest()
            {
                batchId = batchId,
                createdDate = DateTime.Now.ToUniversalTime(),
                userName = userName,
                notes = ""
            };

            request.scripts = new List<Script>();
            foreach (var scriptNumber in scriptNumbers)
            {
                try
                {
                    string zScriptId = "";

                    var zcmd = zconn.CreateCommand();
                    var query = "select ScriptID from Scripts where ScriptNo = @scriptNo";
                    zcmd.CommandText = query;
                    zcmd.Parameters.AddWithValue("@scriptNo", scriptNumber.ToString());
                    var zAdapter = new SqlDataAdapter(zcmd);
                    var zSet = new DataSet();
                    zAdapter.Fill(zSet, "T");
                    var data = zSet.Tables["T"];

                    if (data.Rows.Count > 0)
                    {
                        // If several rows share a ScriptNo, only the first row's first column is
                        // used.
                        zScriptId = data.Rows[0][0].ToZ();

                        request.scripts.Add(
                            new Script()
                            {
                                isCombination = true,
                                scriptId = zScriptId
                            }
                        );
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }

            return SendBatchDispensing(serviceURL, token, request);
        }

        /// <summary>
        /// Takes Z script ids directly with no lookup, and each id becomes one script entry in the
        /// same order.
        /// </summary>
        public static string BatchDispensing(string serviceURL, string token, string batchId, string userName,  List<string> scriptIds)
        {
            DoseAdminAidRequest request = new DoseAdminAidRequest()
            {
                batchId = batchId,
                createdDate = DateTime.Now.ToUniversalTime(),
                userName = userName,
                notes = "",
                scripts = scriptIds.Select(x => new Script {
                    isCombination = true,
                    scriptId = x
                }).ToList()
            };

            return SendBatchDispensing(serviceURL, token, request);
        }

        /// <summary>
        /// Builds the login password: the current UTC date as ddMMyyyy is prefixed to storeKey and
        /// hashed with SHA-256. The hash is written as 64 uppercase hex characters without dashes,
        /// and vendorKey is appended unhashed. Because of the date, the password changes at UTC
        /// midnight.
        /// </summary>
        private static string ZAPIPassword(string vendorKey, string storeKey)
        {
            string timestamp = DateTime.UtcNow.ToString("ddMMyyyy");
            string password = timestamp + storeKey;

            using (SHA256Managed sha = new SHA256Managed())
            {
                byte[] data = Encoding.UTF8.GetBytes(password);
                password = BitConverter.ToString(sha.ComputeHash(data)).Replace("-", string.Empty);
                return password + vendorKey;
            }
        }

        /// <summary>
        /// Returns the response body as text whatever the HTTP status. On any exception it logs and
        /// returns an empty string, so a failed send and an empty reply look the same to the
        /// caller.
        /// </summary>
        private static string SendBatchDispensing(string serviceURL, string token, DoseAdminAidRequest request)
        {
            string json = "";
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // With a blank token, the request goes out with no Authorization header.
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        httpClient.DefaultRequestHeaders.Clear();
                        httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }
                    string data = JsonConvert.SerializeObject(request);

                    byte[] byteData = Encoding.UTF8.GetBytes(data);

                    MemoryStream stream = new MemoryStream(byteData);
                    using (StreamContent content = new StreamContent(stream))
                    {
                        string url = string.Format("{0}/{1}", serviceURL, "Api/BatchDispensing/Post");

                        // Content length comes from the UTF-8 byte count rather than the character
                        // count, because the stream carries the encoded bytes.
                        content.Headers.ContentLength = byteData.Length;
                        content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                        json = httpClient.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result;

                        logger.Debug(json);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return json;
        }
    }
}
