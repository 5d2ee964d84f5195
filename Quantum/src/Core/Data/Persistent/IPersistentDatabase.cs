/*
 * Persistent store with an asynchronous load, a merge into a transient by persistent id, and two
 * record lists: scriptable-object and TSV.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quantum.Core.Data.Persistent {
    public interface IPersistentDatabase {
        Task load();
        void mergeAttributes(Transient.ITransient _transient, int _persistentId);
        List<ISerializableObjectPersistent> getScriptableObjectData();
        List<IGenericPersistent> getTsvData();
    }
}
