/*
 * Holds where feedback is sent: a base URL and an endpoint path with a {product_id} token, both
 * defaulting to constants. FeedbackManager reads both and fills the token.
 */
using Newtonsoft.Json.Linq;
using Quantum.Core.Data;
using Quantum.Core.Data.Extensions;

namespace Quantum.Seed.Modules.ServerRequest.Feedback {
    public class FeedbackRequestData : IData {
        
        const string DefaultBaseUrl  = "https://products.example";
        const string DefaultEndpoint = "/api/v1/products/{product_id}/feedback";
        public string BaseUrl  { get; set; } = DefaultBaseUrl;
        public string Endpoint { get; set; } = DefaultEndpoint;

        public JObject toJson() {
            return new JObject().fillAttributesFromProperties(this);
        }
    }
}
