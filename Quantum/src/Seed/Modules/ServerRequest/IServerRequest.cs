/*
 * Callback-based gallery requests, each reporting a JObject with its UnityWebRequest. Public
 * galleries are fetched by identifier and a data limit, and uploads send an identifier, a name and
 * a Texture2D. Removal and admin-choice confirmation use the integer id on the server, and the
 * featured and editor-choice lists take no arguments.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Quantum.Seed.Modules.ServerRequest {
    public interface IServerRequest {
        void getPublicGalleries(string _identifier, int _limitData, System.Action<JObject, UnityWebRequest> _onGetGalleries);
        void sendGallery(string _identifier, string _name, Texture2D _texture,
            System.Action<JObject, UnityWebRequest> _onRequestCompleted);
        
        void removeGallery(int _idOnServer, System.Action<JObject, UnityWebRequest> _onRequestCompleted);

        void getFeaturedGalleries(System.Action<JObject, UnityWebRequest> _onGetGalleries);
        void getEditorChoiceGalleries(System.Action<JObject, UnityWebRequest> _onGetGalleries);
        void sendConfirmAdminChoice(int _idOnServer, System.Action<JObject, UnityWebRequest> _onConfirmAdminChoice);
    }
}
