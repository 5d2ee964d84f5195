/*
 * Sends the gallery requests. Each public method fills an APIEndpoint template, attaches the token
 * header built by getConsoleEvdeviaHeaders and hands the request to one UnityAPIClient created on
 * the base API URL. Nothing is returned directly: the parsed JSON and the finished UnityWebRequest
 * go to the caller's callback. Uploads carry type gallery in their metadata, the same value the
 * three listing queries filter on, so both sides must agree on it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Quantum.Core.Common;
using Quantum.Libraries.Internal.Rest.UnityAuth;
using Quantum.Libraries.Internal.Rest.UnityRequest;
using UnityEngine;
using UnityEngine.Networking;

namespace Quantum.Seed.Modules.ServerRequest {
    public class CommonServerRequest : Singleton<CommonServerRequest>, IServerRequest {

        /// <summary>
        /// Created once with the base API URL and shared by every request this singleton sends.
        /// </summary>
        readonly IUnityAPIRequest unityAPIRequest = new UnityAPIClient(APIEndpoint.BaseApiUrl);
        
        IServerRequest instance;
        IUnityLoginRegister unityLoginRegister;
        const string ConsoleEvdeviaHeaderKey = "X-Evdevia-Token";
        const string ConsoleEvdeviaHeaderValue = "YOUR_GALLERY_TOKEN";
        

        static JObject getInfo(){
            return new JObject();
        }

        static JObject getJiPlayer(){
            return new JObject();
        }
        
        public void sendGallery(string _identifier, string _photoName, Texture2D _texture,
                                Action<JObject, UnityWebRequest> _onRequestCompleted){
            // Serialized into the metadata form field; its type value matches the type|gallery
            // filter of the listing queries.
            JObject metadata = JObject.FromObject(new {
                type              = "gallery",
            });

            List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
            formData.Add(new MultipartFormDataSection("identifier", _identifier));
            formData.Add(new MultipartFormDataSection("group", APIEndpoint.GalleryGroup));
            formData.Add(new MultipartFormDataSection("name", _photoName));

            // The file part is named after the photo and carries the texture as JPEG bytes; for
            // example, "sunset" becomes sunset.jpeg.
            string fileName = _photoName + ".jpeg";
            formData.Add(new MultipartFormFileSection("file", _texture.EncodeToJPG(), fileName, "image/jpeg"));
            formData.Add(new MultipartFormDataSection("metadata", metadata.ToString()));

            string url = APIEndpoint.PostGallery;
            unityAPIRequest.sendMultipartPostWithHeaders(
                getConsoleEvdeviaHeaders(), 
                url, 
                formData, 
                _onRequestCompleted, 
                false
            );
        }

        public void removeGallery(int _idOnServer, Action<JObject, UnityWebRequest> _onRequestCompleted){
            // The integer id replaces {ID}; for example, 12 yields a path ending in objects/12.
            string url = APIEndpoint.DeleteGallery.Replace("{ID}", _idOnServer.ToString());
            unityAPIRequest.sendDeleteWithHeaders(
                getConsoleEvdeviaHeaders(),
                url, 
                _onRequestCompleted,
                false
            );
        }

        public void getPublicGalleries(string _identifier, int _limitData, Action<JObject, UnityWebRequest> _onGetGalleries){
            // The group comes from the constant. The identifier is escaped with
            // Uri.EscapeDataString so that characters such as &, = or spaces cannot break the
            // query string. The limit is written as a plain integer.
            string url = APIEndpoint.GetGallery
                .Replace("{GROUP}", APIEndpoint.GalleryGroup)
                .Replace("{IDENTIFIER}", Uri.EscapeDataString(_identifier))
                .Replace("{LIMIT}", _limitData.ToString());

            unityAPIRequest.sendGetWithHeaders(
                getConsoleEvdeviaHeaders(),
                url,
                _onGetGalleries
            );
        }

        public void getFeaturedGalleries(Action<JObject, UnityWebRequest> _onGetGalleries){
            string url = APIEndpoint.GetFeaturedGellery
                .Replace("{GROUP}", APIEndpoint.GalleryGroup);
            unityAPIRequest.sendGetWithHeaders(
                getConsoleEvdeviaHeaders(),
                url,
                _onGetGalleries
            );
        }

        public void getEditorChoiceGalleries(Action<JObject, UnityWebRequest> _onGetGalleries){
            string url = APIEndpoint.GetEditorChoiceGellery
                .Replace("{GROUP}", APIEndpoint.GalleryGroup);
            unityAPIRequest.sendGetWithHeaders(
                getConsoleEvdeviaHeaders(),
                url,
                _onGetGalleries
            );
        }
        
        public void sendConfirmAdminChoice(int _idOnServer, Action<JObject, UnityWebRequest> _onConfirmAdminChoice){
            string url = APIEndpoint.PostGalleryConfirmAdminChoice.Replace("{ID}", _idOnServer.ToString());
            // The confirm endpoint receives an empty JSON object as body; the id in the URL alone
            // selects the object.
            JObject emptyFormData = new JObject();
            unityAPIRequest.sendPostWithHeaders(
                getConsoleEvdeviaHeaders(), 
                url, 
                emptyFormData, 
                _onConfirmAdminChoice
            );
        }

        /// <summary>
        /// Builds a new one-entry dictionary on every call, so a caller that changes the returned
        /// headers affects only its own request.
        /// </summary>
        Dictionary<string, string> getConsoleEvdeviaHeaders() {
            Dictionary<string, string> headers = new Dictionary<string, string>() {
                { ConsoleEvdeviaHeaderKey, ConsoleEvdeviaHeaderValue },
            };

            return headers;
        }
    }
}
