/*
 * Helpers for JSON over HTTP: one reads response content as a typed object, one posts an object
 * serialized as JSON, and the dictionary helpers fill a dictionary without nulls and render it as
 * a URL query string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Photon.Web.Api.Client
{
    public static class Extensions
    {
        #region HttpContent

        public static async Task<T> ReadAsAsync<T>(this HttpContent content)
        {
            // Reads the whole body as a string first, then deserializes it with default Json.NET
            // settings.
            var json = await content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(json);
        }

        #endregion 

        #region HttpClient Post

        public static Task<HttpResponseMessage> PostAsJsonAsync<T>(this HttpClient client, string requestUri, T content)
        {
            // The body is the JSON of content, UTF-8 encoded and typed application/json; the
            // client's default headers still apply.
            return client.SendAsync(
                new HttpRequestMessage(HttpMethod.Post, requestUri)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json"),
                });
        }
        #endregion

        #region IDictionary

        public static void NotNullAdd<T>(this IDictionary<string, T> dict, string key, T value) where T: class
        {
            // Null values are skipped; an existing key still reaches Add, which throws for a
            // Dictionary.
            if (value != null)
            {
                dict.Add(key, value);
            }
        }

        public static string ToQueryString<T>(this IDictionary<string, T> dict)
        {
            // An empty dictionary gives no "?" at all.
            if (!dict.Any())
            {
                return string.Empty;
            }

            // Keys and values are encoded separately, e.g. {"q":"a b","n":2} gives "?q=a+b&n=2" in
            // enumeration order.
            return "?" + string.Join("&",
                dict.Select(kv => WebUtility.UrlEncode(kv.Key) + "=" + WebUtility.UrlEncode(Convert.ToString(kv.Value))));
        }

        #endregion
    }
}
