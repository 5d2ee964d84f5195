/*
 * Callback-based HTTP contract built on UnityWebRequest. Each verb method is generic over the
 * result type T and reports through an Action that receives T and the request itself. _needAuth
 * defaults to false throughout, and the WithHeaders variants add a header dictionary as their
 * first parameter. A base URL and an IUnityAuthVerificator are supplied by setters, and
 * isTokenNull lets callers check for a token before sending.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Quantum.Libraries.Internal.Rest.UnityAuth;
using UnityEngine;
using UnityEngine.Networking;

namespace Quantum.Libraries.Internal.Rest.UnityRequest {
    public interface IUnityAPIRequest {
        /// <summary>
        /// _fullURL, default false, appears only on the two GET methods.
        /// </summary>
        void sendGet<T>(string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth = false, bool _fullURL = false);
        void sendGetWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth = false, bool _fullURL = false);
        

        void sendPost<T>(string _endpoint, JObject _requestBody, Action<T, UnityWebRequest> _callback, bool _needAuth = false);
        void sendPostWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, JObject _requestBody, Action<T, UnityWebRequest> _callback, bool _needAuth = false);
        /// <summary>
        /// Sends a list of IMultipartFormSection parts in place of a JObject body.
        /// </summary>
        void sendMultipartPostWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, List<IMultipartFormSection> _formData, Action<T, UnityWebRequest> _callback, bool _needAuth = false);
        void sendPut<T>(string _endpoint, JObject _requestBody, Action<T, UnityWebRequest> _callback, bool _needAuth = false);
        void sendDelete<T>(string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth = false);
        void sendDeleteWithHeaders<T>(Dictionary<string, string> _headers, string _endpoint, Action<T, UnityWebRequest> _callback, bool _needAuth = false);
        void setUnityAuthVerificator(IUnityAuthVerificator _unityAuthVerificator);
        bool isTokenNull();
        void setBaseUrl(string _url);
        
    }
}
