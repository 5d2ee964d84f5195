/*
 * Submits player feedback to a product endpoint. The chainable setters store the product id,
 * header data and request data, and send reads them at call time, so the setters must run first to
 * take effect. send rejects an empty name or email locally. Otherwise it double-encodes the text
 * fields, posts them and returns the same FeedbackData object, with Status set, through the
 * success or error callback.
 */
using Newtonsoft.Json.Linq;
using Quantum.Core.Common;
using Quantum.Core.Converters;
using Quantum.Libraries.Internal.Rest.UnityRequest;
using Quantum.Seed.Facades;
using UnityEngine.Networking;

namespace Quantum.Seed.Modules.ServerRequest.Feedback {
    public class FeedbackManager : Singleton<FeedbackManager> {

        readonly IUnityAPIRequest unityRequest;
        
        int productId;
        TalroZoHeaderData talroZoHeaderData = new ();
        FeedbackRequestData   requestData           = new ();
        
        /// <summary>
        /// The client starts on the default request data's base URL; setRequestData switches it
        /// when new request data is supplied.
        /// </summary>
        public FeedbackManager(){
            unityRequest = new UnityAPIClient(requestData.BaseUrl);
        }


        public FeedbackManager setProductId(int _productId){
            productId = _productId;
            return this;
        }

        public FeedbackManager setHeaderData(TalroZoHeaderData _talroZoHeaderData){
            talroZoHeaderData = _talroZoHeaderData;
            return this;
        }

        public FeedbackManager setRequestData(FeedbackRequestData _requestData){
            requestData = _requestData;
            unityRequest.setBaseUrl(_requestData.BaseUrl);
            return this;
        }


        /// <summary>
        /// Fills {product_id} with the stored id. For example, id 7 with the default endpoint gives
        /// /api/v1/products/7/feedback, and an id that was never set gives 0.
        /// </summary>
        string getEndpoint() {
            return requestData.Endpoint.Replace("{product_id}", productId.ToString());
        }

        public void send(string _senderName, string _senderEmail, string _feedbackContent, string _gameSavedData = null, 
            System.Action<FeedbackData> _onComplete = null, 
            System.Action<FeedbackData> _onError = null
        ) {

            // Only empty strings are rejected here. With no error callback, the call returns
            // quietly and nothing is sent.
            if(_senderName == "" || _senderEmail == ""){
                if (_onError == null) {
                    return;
                }

                FeedbackData _errorFeedbackData = new FeedbackData() {
                    Status = EFeedbackStatus.ERROR_CONTENT,
                };

                // When both fields are empty, the name message is used because it is checked
                // first.
                if(_senderName == ""){
                    _errorFeedbackData.ErrorMessage = "Sender Name tidak boleh kosong.";
                } else if(_senderEmail == ""){
                    _errorFeedbackData.ErrorMessage = "Sender Email tidak boleh kosong.";
                }

                _onError?.Invoke(_errorFeedbackData);
                return;
            }
            
            // Each text field is Base64-encoded and the result is encoded again. SavedData stays
            // null when no saved data is passed, thanks to the null-conditional calls.
            FeedbackData _feedbackData = new FeedbackData() {
                ProductId     = productId.ToString(),
                Version       = Seed.Facades.Seed.Version.getVersion().toBase64().toBase64(),
                SenderName    = _senderName.toBase64().toBase64(),
                SenderEmail   = _senderEmail.toBase64().toBase64(),
                Content       = _feedbackContent.toBase64().toBase64(),
                SavedData     = _gameSavedData?.toBase64()?.toBase64(),
            };

            unityRequest.sendPostWithHeaders<JObject>(
                talroZoHeaderData.getData(),
                getEndpoint(),
                _feedbackData.toJson(),
                (result, request) => {
                    
                    // Any non-success result is reported as ERROR_CONNECTION with the response
                    // code in brackets before the error text; for example, code 404 gives a
                    // message starting with [404].
                    if (request.result != UnityWebRequest.Result.Success) {
                        _feedbackData.Status = EFeedbackStatus.ERROR_CONNECTION;
                        _feedbackData.ErrorMessage = $"[{request.responseCode}] {request.error}";
                        _onError?.Invoke(_feedbackData);
                        return;
                    }

                    _feedbackData.Status = EFeedbackStatus.SUCCEED_FEEDBACK_SUBMITTED;
                    _onComplete?.Invoke(_feedbackData);
                }
            );
        }

    }
}
