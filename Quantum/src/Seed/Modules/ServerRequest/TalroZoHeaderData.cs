/*
 * Supplies the product token header for FeedbackManager requests, either as a dictionary through
 * getData or as a JObject through toJson.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Quantum.Core.Data;
using Quantum.Core.Data.Extensions;

namespace Quantum.Seed.Modules.ServerRequest {
    public class TalroZoHeaderData : IData {
        const string DefaultHeaderKey = "X-TalroZo-Product-Token";
        const string DefaultHeaderValue = "YOUR_PRODUCT_TOKEN";
        public string HeaderKey { get; set; } = DefaultHeaderKey;
        public string HeaderValue { get; set; } = DefaultHeaderValue;
        
        /// <summary>
        /// Built on the first getData call and then reused, so later changes to HeaderKey or
        /// HeaderValue do not reach getData. toJson, by contrast, reads the current values on each
        /// call.
        /// </summary>
        Dictionary<string, string> header;

        public Dictionary<string, string> getData() {
            if(header == null) {
                header = new Dictionary<string, string>();
                header[HeaderKey] = HeaderValue;
            }

            return header;
        }

        public JObject toJson() {
            JObject json = new JObject();
            json.Add(HeaderKey, HeaderValue);

            return json;
        }
    }
}
