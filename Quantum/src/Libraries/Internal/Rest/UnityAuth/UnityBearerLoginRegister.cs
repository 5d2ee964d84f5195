/*
 * Logs in or registers through an injected request client and, on success, installs the returned
 * token as that client's bearer auth. The client is static, so inject must run before any instance
 * is built, and every instance shares it.
 */
using Newtonsoft.Json.Linq;
using Quantum.Libraries.Internal.Rest.UnityRequest;
using System;
using UnityEngine.Networking;

namespace Quantum.Libraries.Internal.Rest.UnityAuth
{
    public class UnityBearerLoginRegister : IUnityLoginRegister
    {
        private static IUnityAPIRequest unityApiRequest;

        public UnityBearerLoginRegister()
        {
            if (unityApiRequest == null)
            {
                throw new Exception("Please inject IAPIRequest first");
            }
        }

        public static void inject(IUnityAPIRequest _unityApiRequest) => unityApiRequest = _unityApiRequest;

        public void loginOrRegister(string _endpoint, JObject _requestData, Action<JObject, UnityWebRequest> _callback)
        {
            // The post itself sends no auth; T is JObject, inferred from the lambda's parameters.
            unityApiRequest.sendPost(_endpoint, _requestData, (JObject _result, UnityWebRequest _unityWebRequest) =>
            {
                if (_unityWebRequest.result != UnityWebRequest.Result.ConnectionError && _unityWebRequest.result != UnityWebRequest.Result.ProtocolError)
                {
                    JToken _token = _result["token"];
                    if (_token.Value<string>() != null)
                    {
                        UnityBearerAuth _bearerAuth = new UnityBearerAuth();
                        _bearerAuth.setToken(_token.Value<string>());

                        // Later requests sent with needAuth on this client carry the new bearer
                        // token.
                        unityApiRequest.setUnityAuthVerificator(_bearerAuth);
                    }
                }

                // Runs on success and failure alike, with the raw result and request.
                _callback.Invoke(_result, _unityWebRequest);
            });
        }
    }
}
