/*
 * Sends JSON and multipart HTTP requests through one shared RestSharp client. initBaseUrl must run
 * before the first getInstance, which creates the singleton together with a client using
 * Newtonsoft JSON serialization. Each send method builds a request, sets its HTTP method and
 * returns the executed response. When auth is requested, the request first passes through the
 * stored IAuthVerificator, which BearerLoginRegister installs after a successful login.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Quantum.Libraries.Internal.Rest.Auth;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

namespace Quantum.Libraries.Internal.Rest.Request
{
    public class APIClient : IAPIRequest
    {
        /// <summary>
        /// Static and shared process-wide; only authVerificator is per instance, and the private
        /// constructor leaves getInstance as the only way to get an instance.
        /// </summary>
        private static string? baseAPIURL;
        private static RestClient? restClient;
        private static APIClient? instance;
        private IAuthVerificator? authVerificator;
        private APIClient()
        {
        }

        public static APIClient getInstance()
        {
            if (instance == null)
            {
                if (baseAPIURL == null)
                {
                    throw new Exception("Please call APIClient.initBaseUrl() first");
                }
                instance = new APIClient();
                restClient = new RestClient(baseAPIURL);
                restClient.UseNewtonsoftJson();
            }
            return instance;
        }

        public static void initBaseUrl(string _baseApiUrl)
        {
            // The URL is read only when the first instance is built, so a later call doesn't
            // retarget the existing client.
            baseAPIURL = _baseApiUrl;
        }

        public async Task<IRestResponse<T>> sendGetAsync<T>(string _endpoint, bool _needAuth = false)
        {
            // Build request
            var _restRequest = buildRestRequest(_endpoint, null, _needAuth);
            _restRequest.Method = Method.GET;
            // restClient is always set here, because it is created in the same step as the only
            // instance callers can obtain.
            return await restClient!.ExecuteAsync<T>(_restRequest);
        }

        public async Task<IRestResponse<T>> sendPostAsync<T>(string _endpoint, JObject _requestBody, bool _needAuth = false)
        {
            // Build request
            var _restRequest = buildRestRequest(_endpoint, _requestBody, _needAuth);
            _restRequest.Method = Method.POST;
            return await restClient!.ExecuteAsync<T>(_restRequest);
        }

        /// <summary>
        /// A call with just an endpoint resolves to this overload, since the JSON overload needs a
        /// body.
        /// </summary>
        public async Task<IRestResponse<T>> sendPostAsync<T>(string _endpoint, Dictionary<string, object>? _requestBody = null, List<RequestFile>? _requestFile = null, bool _needAuth = false)
        {
            // Build request
            var _restRequest = buildMultiPartRequest(_endpoint, _requestFile, _requestBody, _needAuth);
            _restRequest.Method = Method.POST;
            return await restClient!.ExecuteAsync<T>(_restRequest);
        }

        public async Task<IRestResponse<T>> sendPutAsync<T>(string _endpoint, JObject _requestBody, bool _needAuth = false)
        {
            // Build request
            var _restRequest = buildRestRequest(_endpoint, _requestBody, _needAuth);
            _restRequest.Method = Method.PUT;
            return await restClient!.ExecuteAsync<T>(_restRequest);
        }

        public async Task<IRestResponse<T>> sendDeleteAsync<T>(string _endpoint, bool _needAuth = false)
        {
            // Build request
            var _restRequest = buildRestRequest(_endpoint, null, _needAuth);
            _restRequest.Method = Method.DELETE;
            return await restClient!.ExecuteAsync<T>(_restRequest);
        }

        private IRestRequest buildRestRequest(string _endpoint, JObject? _requestBody = null, bool _needAuth = false)
        {
            IRestRequest _restRequest = new RestRequest(_endpoint, DataFormat.Json);
            if (_requestBody != null)
            {
                // The JObject goes in as the raw request body under content type application/json.
                _restRequest.AddParameter("application/json", _requestBody, ParameterType.RequestBody);
            }
            _restRequest = checkAuth(_restRequest, _needAuth);
            return _restRequest;
        }

        private IRestRequest buildMultiPartRequest(string _endpoint, List<RequestFile>? _requestFiles, Dictionary<string, object>? _requestBody, bool _needAuth)
        {
            IRestRequest _restRequest = new RestRequest(_endpoint);
            // Forces multipart form encoding even when no files are given, so plain fields are
            // still sent as form parts.
            _restRequest.AlwaysMultipartFormData = true;

            // Build file parameters
            if (_requestFiles != null)
            {
                foreach (var _requestFile in _requestFiles)
                {
                    // Each file is read into memory starting from its stream's current position.
                    _restRequest.AddFile(_requestFile.getParamName(), _requestFile.getByteContent(), _requestFile.getFileName());
                }
            }
            if (_requestBody != null)
            {
                foreach (var item in _requestBody)
                {
                    _restRequest.AddParameter(item.Key, item.Value);
                }
            }

            // Auth is applied last, after the body and files are in place.
            _restRequest = checkAuth(_restRequest, _needAuth);
            return _restRequest;
        }

        private IRestRequest checkAuth(IRestRequest _restRequest, bool _needAuth)
        {
            if (_needAuth)
            {
                if (authVerificator == null)
                {
                    // Because the send methods are async, this exception surfaces when the
                    // returned task is awaited, and nothing is sent.
                    throw new NullReferenceException("Please login first or manually set AuthVerificator");
                }
                _restRequest = authVerificator.verifyIdentity(_restRequest);
            }
            return _restRequest;
        }

        public void setAuthVerificator(IAuthVerificator _authVerificator)
        {
            // Replaces any earlier authenticator; every later request with _needAuth uses this
            // one.
            authVerificator = _authVerificator;
        }
    }
}
