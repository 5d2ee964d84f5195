/*
 * Asks a remote service whether this app key is enabled and reports the answer as a bool through a
 * callback. One lazily created instance owns a RestSharp client bound to the base URL, and
 * isAppEnabled sends a blocking GET on it before the callback runs.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace Quantum.Libraries.Internal.Rest.RTSnapper
{
    public class RTSnapper
    {
        private static RTSnapper instance;
        private RestClient restClient;

        private string RT_SNAPPER_BASE_URL = "https://snapper.example/api";
        private string APP_KEY = "YOUR_APP_KEY";

        private RTSnapper()
        {
            restClient = new RestClient(RT_SNAPPER_BASE_URL);
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards.
        /// </summary>
        public static RTSnapper getInstance()
        {
            if (instance == null)
            {
                instance = new RTSnapper();
            }

            return instance;
        }

        public void isAppEnabled(Action<bool> _callback)
        {
            try
            {
                RestRequest _request = new RestRequest("check/{appKey}");
                // Slashes become dashes so the key stays inside one path segment.
                _request.AddParameter("appKey", APP_KEY.Replace('/', '-'), ParameterType.UrlSegment);
                IRestResponse<string> _response = restClient.Get<string>(_request);
                if (_response.IsSuccessful)
                {
                    Dictionary<string, bool> _x = JsonConvert.DeserializeObject<Dictionary<string, bool>>(_response.Data);
                    // Only a true "status" gives true; a failed response, a false status, a
                    // missing key, bad JSON or any other exception ends in false.
                    if (_x["status"])
                    {
                        _callback.Invoke(true);
                        return;
                    }
                }
            }
            catch
            {
                _callback.Invoke(false);
                return;
            }
            _callback.Invoke(false);
        }
    }
}
