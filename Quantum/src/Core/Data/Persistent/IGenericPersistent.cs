/*
 * Extends IPersistent with typed attribute lookup by string id and raw JObject access.
 */
using Newtonsoft.Json.Linq;

namespace Quantum.Core.Data.Persistent {
    public interface IGenericPersistent : IPersistent {
        T getAttribute<T>(string _id);
        JObject getAttributes();
    }
}
