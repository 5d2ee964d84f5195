/*
 * Carries the settings for event tracking requests: a base URL, an endpoint path whose
 * {product_id} token is left for the sender to fill, and the JSON key names for environment,
 * target, content and user. Every property starts at its default constant and can be overridden.
 * toJson turns the properties into a JObject through the fillAttributesFromProperties extension.
 */
using Newtonsoft.Json.Linq;
using Quantum.Core.Data;
using Quantum.Core.Data.Extensions;

namespace Quantum.Seed.Modules.ServerRequest.EventTracker {
    public class EventTrackerData : IData {
        
        const string DefaultBaseUrl  = "https://products.example";
        const string DefaultEndpoint = "/api/v1/products/{product_id}/track";
        
        const string DefaultKeyEnvironment = "environment";
        const string DefaultKeyTarget      = "target";
        const string DefaultKeyContent     = "content";
        const string DefaultKeyUser        = "user";
        
        public string BaseUrl       { get; set; } = DefaultBaseUrl;
        public string Endpoint      { get; set; } = DefaultEndpoint;
        public string EnvironmentKey{ get; set; } = DefaultKeyEnvironment;
        public string TargetKey     { get; set; } = DefaultKeyTarget;
        public string ContentKey    { get; set; } = DefaultKeyContent;
        public string UserKey       { get; set; } = DefaultKeyUser;

        public JObject toJson() {
            return new JObject().fillAttributesFromProperties(this);
        }
    }
}
