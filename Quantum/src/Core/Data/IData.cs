/*
 * Contract for any data object that can render itself as a Json.NET JObject.
 */
using Newtonsoft.Json.Linq;

namespace Quantum.Core.Data {
    public interface IData {
        JObject toJson();
    }
}
