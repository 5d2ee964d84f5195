/*
 * Converts either a whole Json.NET attribute object or a single attribute value token.
 */
using Newtonsoft.Json.Linq;

namespace Quantum.Core.Data.Attribute {
    public interface IAttributeConverter {
        JObject convert(JObject _attributes);
        JToken convertAttribute(JToken _value);
    }
}
