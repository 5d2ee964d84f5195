/*
 * Posts login or registration data without auth. When the response succeeds and carries a string
 * token field, it installs a new BearerAuth on the shared request client, so later authenticated
 * requests send that token. The client must be supplied through the static inject before any
 * instance is constructed.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Quantum.Libraries.Internal.Rest.Request;
using RestSharp;
using Quantum.Core.Data;

namespace Quantum.Libraries.Internal.Rest.Auth
{
    public class BearerLoginRegister : ILoginRegister
{
        /// <summary>
        /// Static, so every instance shares one client, set once through inject.
        /// </summary>
        private static IAPIRequest? apiRequest;
        public BearerLoginRegister()
        {
            if (apiRequest == null)
            {
                throw new Exception("Please inject IAPIRequest first");
            }
        }

        public async Task<IRestResponse<JObject>> loginOrRegisterAsync(string _endpoint, JObject _requestData)
        {
            var _restResponse = await apiRequest!.sendPostAsync<JObject>(_endpoint, _requestData, false);
            // Trying to store token
            var _token = _restResponse.Data?["token"];
            // A failed response, or one without a token, is returned unchanged and keeps any
            // earlier authenticator in place.
            if (_restResponse.IsSuccessful && _token != null && _token.Value<string>() != null)
            {
                var _bearerAuth = new BearerAuth();
                _bearerAuth.setToken(_token.Value<string>());
                apiRequest.setAuthVerificator(_bearerAuth);
            }

            return _restResponse;
        }

        public static void inject(IAPIRequest _apiRequest)
        {
            apiRequest = _apiRequest;
        }
    }
}
