/*
 * Holds a bearer token and stamps it on outgoing UnityWebRequests as an Authorization header of
 * the form "Bearer <token>".
 */
using System;
using UnityEngine.Networking;

namespace Quantum.Libraries.Internal.Rest.UnityAuth
{
    public class UnityBearerAuth : IUnityTokenAuth
    {
        private string bearerToken;

        public void setToken(string _token)
        {
            bearerToken = _token;
        }

        public string getToken()
        {
            return bearerToken;
        }

        public UnityWebRequest verifyIdentity(UnityWebRequest _unityWebRequest)
        {
            // A null, empty or whitespace-only token throws instead of sending an empty header.
            if (bearerToken == null || bearerToken.Trim().Equals(""))
            {
                throw new NullReferenceException("Auth token can't be null or empty.");
            }

            _unityWebRequest.SetRequestHeader("Authorization", "Bearer " + bearerToken);

            return _unityWebRequest;
        }
    }
}
