/*
 * UnityWebRequest counterpart of ITokenAuth: holds a string token and returns the request to send
 * after identity verification.
 */
using UnityEngine.Networking;

namespace Quantum.Libraries.Internal.Rest.UnityAuth {
    public interface IUnityAuthVerificator {
        void setToken(string _token);
        string getToken();
        UnityWebRequest verifyIdentity(UnityWebRequest _unityWebRequest); 
    }
}
