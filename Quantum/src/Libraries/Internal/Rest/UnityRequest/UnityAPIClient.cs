/*
 * Sends JSON HTTP requests with UnityWebRequest and hands the deserialized response to a callback.
 * Each public send method only starts a coroutine on the MonoProcess singleton and returns; the
 * coroutine builds the request, adds auth through checkAuth when asked, waits for SendWebRequest
 * and finishes in invokeCallback. Two fields are shared by all requests: baseApiUrl, joined with
 * relative endpoints, and the auth verificator, which must be set through setUnityAuthVerificator,
 * as the bearer login does, before any request with needAuth. POST, PUT and DELETE bodies come
 * from getUnityWebRequest; GET, multipart and DELETE-with-headers requests are assembled in place.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quantum.Core.Processes;
using Quantum.Libraries.Internal.Rest.UnityAuth;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace Quantum.Libraries.Internal.Rest.UnityRequest
{
    public class UnityAPIClient : IUnityAPIRequest
    {
        /// <summary>
        /// Applied only to requests built by getUnityWebRequest: POST, POST with headers, PUT and
        /// DELETE; the other requests set no timeout.
        /// </summary>
        private const int DefaultTimeoutSeconds = 5;

        /// <summary>
        /// Read when each request is built, so setBaseUrl affects only requests built after it.
        /// </summary>
        private string baseApiUrl;
        /// <summary>
        /// Null until setUnityAuthVerificator runs; checkAuth throws for needAuth requests while it
        /// is null.
        /// </summary>
        private IUnityAuthVerificator unityAuthVerificator;

        public UnityAPIClient(string _baseApiUrl)
        {
            baseApiUrl = _baseApiUrl;
        }

        public bool isTokenNull()
        {
            // With no verificator or no token set, the token counts as missing.
            return unityAuthVerificator?.getToken() == null || unityAuthVerificator.getToken().Trim() == string.Empty || unityAuthVerificator.getToken().Trim() == "";
        }

        public void setBaseUrl(string _url)
        {
            baseApiUrl = _url;
        }

        /// <summary>
        /// Returns at once; the callback receives default(T) on connection or protocol errors. With
        /// _fullURL true, _endpoint is used as the whole URL.
        /// </summary>
        public void sendGet<T>(string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth = false, bool _fullURL = false)
        {
            MonoProcess monoProcess = MonoProcess.getInstance();
            // StartCoroutine runs the coroutine up to its first yield immediately, so the request
            // is built and sent before sendGet returns.
            monoProcess.StartCoroutine(this.executeGetRequest(_endpoint, _callback, _needAuth, _fullURL));
        }

        private IEnumerator executeGetRequest<T>(string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth, bool _fullURL = false)
        {
            UnityWebRequest _unityWebRequest = UnityWebRequest.Get(_fullURL ? _endpoint : getCombinedUrl(baseApiUrl, _endpoint));

            _unityWebRequest = checkAuth(_unityWebRequest, _needAuth);

            // Wait until the coroutine is done
            yield return _unityWebRequest.SendWebRequest();

            invokeCallback(_callback, _unityWebRequest);
        }

        public void sendGetWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth = false, bool _fullURL = false)
        {
            MonoProcess monoProcess = MonoProcess.getInstance();
            monoProcess.StartCoroutine(this.executeGetRequestWithHeaders(_headers, _endpoint, _callback, _needAuth, _fullURL));
        }

        private IEnumerator executeGetRequestWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth, bool _fullURL = false)
        {
            UnityWebRequest _unityWebRequest = UnityWebRequest.Get(_fullURL ? _endpoint : getCombinedUrl(baseApiUrl, _endpoint));

            _unityWebRequest = checkAuth(_unityWebRequest, _needAuth);

            // Caller headers are set after checkAuth, so an Authorization entry here is the last
            // value written for that header.
            foreach (var _header in _headers)
            {
                _unityWebRequest.SetRequestHeader(_header.Key, _header.Value);
            }

            // Wait until the coroutine is done
            yield return _unityWebRequest.SendWebRequest();

            invokeCallback(_callback, _unityWebRequest);
        }

        /// <summary>
        /// Body and headers come from getUnityWebRequest, so the request has JSON headers and the
        /// five-second timeout; _endpoint is always joined through getCombinedUrl.
        /// </summary>
        public void sendPost<T>(string _endpoint, JObject _requestBody, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            MonoProcess monoProcess = MonoProcess.getInstance();
            monoProcess.StartCoroutine(this.executePostRequest(_endpoint, _requestBody, _callback, _needAuth));
        }

        private IEnumerator executePostRequest<T>(string _endpoint, JObject _requestBody, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            UnityWebRequest _unityWebRequest = this.getUnityWebRequest("POST", _endpoint, _requestBody, _needAuth);

            // Wait until the coroutine is done
            yield return _unityWebRequest.SendWebRequest();

            invokeCallback(_callback, _unityWebRequest);
        }

        public void sendPostWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, JObject _requestBody, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            MonoProcess monoProcess = MonoProcess.getInstance();
            monoProcess.StartCoroutine(this.executePostRequestWithHeaders(_headers, _endpoint, _requestBody, _callback, _needAuth));
        }

        private IEnumerator executePostRequestWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, JObject _requestBody, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            UnityWebRequest _unityWebRequest = this.getUnityWebRequest("POST", _endpoint, _requestBody, _needAuth);

            // Set after the JSON headers, so an entry such as Content-Type here is written last.
            foreach (var _header in _headers)
            {
                _unityWebRequest.SetRequestHeader(_header.Key, _header.Value);
            }

            // Wait until the coroutine is done
            yield return _unityWebRequest.SendWebRequest();

            invokeCallback(_callback, _unityWebRequest);
        }

        public void sendMultipartPostWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, List<IMultipartFormSection> _formData, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            MonoProcess monoProcess = MonoProcess.getInstance();
            monoProcess.StartCoroutine(this.executeMultipartPostRequestWithHeaders(_headers, _endpoint, _formData, _callback, _needAuth));
        }

        private IEnumerator executeMultipartPostRequestWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, List<IMultipartFormSection> _formData, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            // _endpoint goes straight to UnityWebRequest.Post without getCombinedUrl, so it must
            // be a complete URL.
            UnityWebRequest _unityWebRequest = UnityWebRequest.Post(_endpoint, _formData);
            _unityWebRequest = checkAuth(_unityWebRequest, _needAuth);
            // Accept is set before the caller headers, which are written after it.
            _unityWebRequest.SetRequestHeader("Accept", "application/json");

            foreach (var _header in _headers)
            {
                _unityWebRequest.SetRequestHeader(_header.Key, _header.Value);
            }

            // Wait until the coroutine is done
            yield return _unityWebRequest.SendWebRequest();

            invokeCallback(_callback, _unityWebRequest);
        }

        /// <summary>
        /// Only ConnectionError and ProtocolError count as failure; they give the callback
        /// default(T), null for JObject, plus the request so its error and responseCode can be
        /// read. Any other result deserializes downloadHandler.text into T: a 404 lands in the
        /// default branch, while a 200 with body {"id":1} read as JObject yields that object. JSON
        /// that cannot be parsed throws from the deserializer before the callback runs.
        /// </summary>
        private static void invokeCallback<T>(Action<T, UnityWebRequest> _callback, UnityWebRequest _unityWebRequest)
        {
            if (_unityWebRequest.result != UnityWebRequest.Result.ConnectionError && _unityWebRequest.result != UnityWebRequest.Result.ProtocolError)
            {
                var _result = JsonConvert.DeserializeObject<T>(_unityWebRequest.downloadHandler.text);
                _callback.Invoke(_result, _unityWebRequest);
            }
            else
            {
                _callback.Invoke(default, _unityWebRequest);
            }
        }

        /// <summary>
        /// With _needAuth false the request is returned untouched. Otherwise the verificator
        /// decorates it, and with UnityBearerAuth an empty token also throws.
        /// </summary>
        private UnityWebRequest checkAuth(UnityWebRequest _unityWebRequest, bool _needAuth)
        {
            if (_needAuth)
            {
                if (unityAuthVerificator == null)
                {
                    throw new NullReferenceException("Please login first or manually set AuthVerificator");
                }

                _unityWebRequest = unityAuthVerificator.verifyIdentity(_unityWebRequest);
            }

            return _unityWebRequest;
        }

        public void setUnityAuthVerificator(IUnityAuthVerificator _unityAuthVerificator) => unityAuthVerificator = _unityAuthVerificator;

        private string getCombinedUrl(string _baseUrl, string _endpoint)
        {
            if (_endpoint.Contains("http://") || _endpoint.Contains("https://"))
            {
                return _endpoint;
            }

            _baseUrl = _baseUrl.TrimEnd('/');
            _endpoint = _endpoint.TrimStart('/');
            return _baseUrl + "/" + _endpoint;
        }

        /// <summary>
        /// Same as sendPost but sent with the PUT method.
        /// </summary>
        public void sendPut<T>(string _endpoint, JObject _requestBody, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            MonoProcess monoProcess = MonoProcess.getInstance();
            monoProcess.StartCoroutine(this.executePutRequest(_endpoint, _requestBody, _callback, _needAuth));
        }

        private IEnumerator executePutRequest<T>(string _endpoint, JObject _requestBody, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            UnityWebRequest _unityWebRequest = this.getUnityWebRequest("PUT", _endpoint, _requestBody, _needAuth);

            // Wait until the coroutine is done
            yield return _unityWebRequest.SendWebRequest();

            invokeCallback(_callback, _unityWebRequest);
        }

        /// <summary>
        /// Sends an empty JSON object, {}, as the DELETE body through getUnityWebRequest.
        /// </summary>
        public void sendDelete<T>(string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            MonoProcess monoProcess = MonoProcess.getInstance();

            var _requestData = new
            {
            };
            JObject _requestBody = JObject.FromObject(_requestData);
            monoProcess.StartCoroutine(this.executeDeleteRequest(_endpoint, _requestBody, _callback, _needAuth));
        }

        private IEnumerator executeDeleteRequest<T>(string _endpoint, JObject _requestBody, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            UnityWebRequest _unityWebRequest = this.getUnityWebRequest("DELETE", _endpoint, _requestBody, _needAuth);

            // Wait until the coroutine is done
            yield return _unityWebRequest.SendWebRequest();

            invokeCallback(_callback, _unityWebRequest);
        }

        public void sendDeleteWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            MonoProcess monoProcess = MonoProcess.getInstance();
            monoProcess.StartCoroutine(this.executeDeleteRequestWithHeaders(_headers, _endpoint, _callback, _needAuth));
        }

        /// <summary>
        /// Built by hand, so it gets no Accept or Content-Type header and no timeout, and the URL
        /// is always joined through getCombinedUrl.
        /// </summary>
        private IEnumerator executeDeleteRequestWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth = false)
        {
            // https://forum.unity.com/threads/best-practices-for-api-calls-e-g-delete-put-get-and-post.518580/
            UnityWebRequest _unityWebRequest = UnityWebRequest.Delete(getCombinedUrl(baseApiUrl, _endpoint));

            var _requestData = new
            {
            };
            JObject _requestBody = JObject.FromObject(_requestData);
            string _jsonString = _requestBody.ToString(Newtonsoft.Json.Formatting.None);
            // UnityWebRequest.Delete creates a request with no upload or download handler; {} is
            // uploaded here, and the buffer handler is needed because invokeCallback reads
            // downloadHandler.text.
            _unityWebRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(_jsonString));
            _unityWebRequest.downloadHandler = new DownloadHandlerBuffer();
            _unityWebRequest.method = "DELETE";

            _unityWebRequest = checkAuth(_unityWebRequest, _needAuth);

            foreach (var _header in _headers)
            {
                _unityWebRequest.SetRequestHeader(_header.Key, _header.Value);
            }

            // Wait until the coroutine is done
            yield return _unityWebRequest.SendWebRequest();

            invokeCallback(_callback, _unityWebRequest);
        }

        /// <summary>
        /// Shared builder for JSON bodies. UnityWebRequest.Put is only a starting point: its
        /// handlers are replaced and its method is overwritten with _method, so the same code
        /// serves POST, PUT and DELETE.
        /// </summary>
        private UnityWebRequest getUnityWebRequest(string _method, string _endpoint, JObject _requestBody, bool _needAuth = false)
        {
            // Compact form, so a body with a = 1 becomes {"a":1} and is uploaded as UTF-8 bytes.
            string _jsonData = _requestBody.ToString(Newtonsoft.Json.Formatting.None);

            UnityWebRequest _unityWebRequest = UnityWebRequest.Put(getCombinedUrl(baseApiUrl, _endpoint), _jsonData);
            _unityWebRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(_jsonData));
            _unityWebRequest.downloadHandler = new DownloadHandlerBuffer();
            _unityWebRequest.method = _method;

            // Auth is added before the JSON headers and timeout; a verificator that throws stops
            // the request from being built.
            _unityWebRequest = checkAuth(_unityWebRequest, _needAuth);

            _unityWebRequest.SetRequestHeader("Accept", "application/json");
            _unityWebRequest.SetRequestHeader("Content-Type", "application/json");

            _unityWebRequest.timeout = DefaultTimeoutSeconds;

            return _unityWebRequest;
        }
    }
}
