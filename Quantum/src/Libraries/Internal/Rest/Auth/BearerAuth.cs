/*
 * Holds a bearer token and adds it as an Authorization header to outgoing RestSharp requests.
 */
using System;
using RestSharp;

namespace Quantum.Libraries.Internal.Rest.Auth
{
    public class BearerAuth : ITokenAuth
    {
        private string? bearerToken;
        public void setToken(string _token)
        {
            bearerToken = _token;
        }

        public string? getToken()
        {
            return bearerToken;
        }

        public IRestRequest verifyIdentity(IRestRequest _restRequest)
        {
            // A null, empty or whitespace-only token throws before any header is added; for
            // example, "  " trims to "" and is rejected.
            if (bearerToken == null || bearerToken.Trim().Equals(""))
            {
                throw new NullReferenceException("Auth token can't be null or empty.");
            }
            _restRequest.AddHeader("Authorization", "Bearer " + bearerToken);
            return _restRequest;
        }
    }
}
