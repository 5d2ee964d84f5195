/*
 * Merges attributes into an ITransient given a persistent id, with its IPersistentDatabase
 * supplied through a setter.
 */
using Quantum.Core.Data.Transient;

namespace Quantum.Core.Data.Persistent {
    public interface IPersistentDataMerger {
        void setPersistentDatabase(IPersistentDatabase _persistentDatabase);
        void mergeAttributes(ITransient _transient, int _persistentId);
    }
}
