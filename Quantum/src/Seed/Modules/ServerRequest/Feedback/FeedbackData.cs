/*
 * Holds one feedback submission and its outcome. FeedbackManager fills the text fields already
 * Base64-encoded twice and then sets Status and ErrorMessage; toJson serializes the properties as
 * the request body.
 */
using Newtonsoft.Json.Linq;
using Quantum.Core.Data;
using Quantum.Core.Data.Extensions;

namespace Quantum.Seed.Modules.ServerRequest.Feedback {
    public class FeedbackData : IData {

        public string ProductId   { get; set; }
        public string Version     { get; set; }
        public string SenderName  { get; set; }
        public string SenderEmail { get; set; }
        public string Content     { get; set; }
        public string SavedData   { get; set; }
        public string Status      { get; set; }

        public string ErrorMessage  { get; set; }

        public JObject toJson() {
            return new JObject().fillAttributesFromProperties(this);
        }
    }
}
