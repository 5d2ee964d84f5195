/*
 * Holder of sub-item transients: add, remove, look up by integer id, read or replace the whole
 * list, and remove all.
 */
using System.Collections.Generic;
using Quantum.Core.Data.Transient;

namespace Quantum.Seed.Modules.Inventory.Data {
    public interface ICarrierTransient {
        void addSubItem(ITransient _transient);
        void removeSubItem(ITransient _transient);
        ITransient findSubItem(int _id);
        List<ITransient> getSubItems();
        void setSubItems(List<ITransient> _subItems);
        void removeSubItems();
    }
}
