/*
 * Slot-based save and load with JObject events before and after each, a swappable ISaveLoadConfig,
 * per-slot existence and deprecation checks, and a last-updated timestamp.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Quantum.Seed.Modules.SaveLoad {
    public interface ISaveLoadSystem {
        event Action<JObject> OnBeforeSave;
        event Action<JObject> OnAfterSave;
        event Action<JObject> OnBeforeLoad;
        event Action<JObject> OnAfterLoad;
        void setConfig(ISaveLoadConfig _config);

        DateTime getLastUpdatedAt();
        
        void save(string _slotName);

        void load(string _slotName);
        bool isSaveDataExists(string _slotName);
        bool isSaveDataDeprecated(string _slotName);
        
        /// <summary>
        /// Takes the concrete DeprecationConfig type rather than the IDeprecationConfig interface.
        /// </summary>
        void addDeprecationConfig(DeprecationConfig _deprecationConfig);
    }
}
