/*
 * Save contract: getSaveData yields a JSON token of the same type that loadSaveData accepts.
 */
using Newtonsoft.Json.Linq;

namespace Quantum.Core.Data {
    public interface ISaveable {
        JToken getSaveData();
        void loadSaveData(JToken _saveData);
    }
}
