/*
 * Inventory contract with matching server and client add, update and remove events, plus a
 * Server_OnTransfer that has no client twin. Direct methods add, update, transfer and remove
 * items, while cmd-prefixed twins take the same arguments, except that cmdTransfer targets a
 * NetworkIdentity instead of an IInventorySystem. getItems returns the current items as
 * ITransient.
 */
using System;
using System.Collections.Generic;
using Mirror;
using Quantum.Core.Data.Transient;

namespace Quantum.Seed.Modules.Inventory {
    public interface IInventorySystem {
        
        event Action<ITransient> Client_OnAdd;
        event Action<ITransient> Client_OnUpdate;
        event Action<ITransient> Client_OnRemove;

        event Action<ITransient> Server_OnAdd;
        event Action<ITransient> Server_OnUpdate;
        event Action<ITransient> Server_OnTransfer;
        event Action<ITransient> Server_OnRemove;

        void add(ITransient _item, bool _sendRelations);
        ITransient update(ITransient _item, bool _sendRelations);
        void transfer(ITransient _item, IInventorySystem _target, bool _transferRelations);
        /// <summary>
        /// remove returns a bool result, while its twin cmdRemoveItem returns nothing.
        /// </summary>
        bool remove(ITransient _item, bool _destroyItem, bool _destroyRelations);


        void cmdAddItem(ITransient _item, bool _sendRelations);
        void cmdUpdateItem(ITransient _item, bool _sendRelations);
        void cmdTransfer(ITransient _item, NetworkIdentity _target, bool _transferRelations);
        void cmdRemoveItem(ITransient _item, bool _destroyItem, bool _destroyRelations);

        List<ITransient> getItems();
    }
}
