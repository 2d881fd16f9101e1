/*
 * Fetches JSON text from a URL and returns its top-level "download_url" string. GetMsiUrl hands
 * the response body to DeserializeJsonObject, which returns an empty string when parsing fails or
 * the value is absent.
 */
using System.Net.Http;
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace WebInstaller
{
    class MsiUrlGetter
    {
        public static string GetMsiUrl(string url)
        {
            using HttpClient client = new HttpClient();
            // Blocks the calling thread on both the request and the body read.
            string jsonObjectText = client.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return DeserializeJsonObject(jsonObjectText);
        }

        private static string DeserializeJsonObject(string jsonString)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {
                object deserializedObject = serializer.DeserializeObject(jsonString);
                if (deserializedObject != null)
                {
                    // JSON objects deserialize to this dictionary type, while arrays or plain
                    // values make the cast null.
                    var dictionary = deserializedObject as Dictionary<string, object>;
                    if (dictionary != null && dictionary.ContainsKey("download_url"))
                    {
                        // A non-string value such as a number yields null here and falls through
                        // to the empty result.
                        string downloadUrl = dictionary["download_url"] as string;
                        if (downloadUrl != null)
                        {
                            return downloadUrl;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }
}
