/*
 * JSON-serializable rule that judges whether a save JObject is deprecated.
 */
using Newtonsoft.Json.Linq;
using Quantum.Core.Data;

namespace Quantum.Seed.Modules.SaveLoad {
    public interface IDeprecationConfig : IData{
        bool isDeprecated(JObject _saveData);
    }
}
