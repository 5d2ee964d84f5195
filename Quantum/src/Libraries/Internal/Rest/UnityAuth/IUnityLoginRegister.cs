/*
 * Callback-based login-or-register: the result arrives as a JObject together with the
 * UnityWebRequest instead of as a returned task.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

namespace Quantum.Libraries.Internal.Rest.UnityAuth {
    public interface IUnityLoginRegister {
        void loginOrRegister(string _endpoint, JObject _requestData, Action<JObject, UnityWebRequest> _callback);
        
    }
}
