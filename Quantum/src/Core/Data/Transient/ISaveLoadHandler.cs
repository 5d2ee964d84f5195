/*
 * Hooks that shape how a transient is saved and loaded: skip flags, a save key, whether relations
 * are saved, JSON mutation steps around save and load, and metadata.
 */
using Newtonsoft.Json.Linq;

namespace Quantum.Core.Data.Transient {
    public interface ISaveLoadHandler {
        bool skipSaveLoad { get; }
        string saveDataKey { get; }
        
        bool saveRelations { get; }
        
        bool skipSaveLoadIfConnectAsClient { get; }
        
        JObject mutateDataBeforeSave(ITransient _transient, JObject _data);
        JObject mutateDataBeforeLoad(JObject _data);
        
        /// <summary>
        /// Unlike the two mutation hooks above, this one returns nothing and gets the loaded
        /// transient along with the data.
        /// </summary>
        void mutateDataAfterLoad(ITransient _transient, JObject _data);
        
        JObject getSaveDataMetadata();
    }
}
