/*
 * Keeps an inventory of transient items in a Mirror SyncList that the server changes and each
 * client mirrors. The server-side add, update, remove and transfer methods find items by getId,
 * change the synced list and raise the Server_ events. The list's change hooks, attached in
 * OnStartClient, then raise the Client_ events on each client. Subclasses must implement the cmd
 * entry points. Destroying an item is a separate step from removing it from the list, and it
 * reaches clients as an RPC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using Quantum.Core.Data.Transient;
using Quantum.Core.Objects;

namespace Quantum.Seed.Modules.Inventory
{
    public abstract class BaseOnlineInventorySystem : QuantumNetworkBehaviour, IInventorySystem
    {
        #region client
        
        /// <summary>
        /// Written by the [Server] methods below; Mirror replicates each change and fires the
        /// OnAdd, OnSet, OnInsert and OnRemove hooks on clients.
        /// </summary>
        private readonly SyncList<ITransient> items = new SyncList<ITransient>();
        
        public event Action<ITransient> Client_OnAdd;
        public event Action<ITransient> Client_OnUpdate;
        public event Action<ITransient> Client_OnRemove;

        #endregion

        #region server

        public event Action<ITransient> Server_OnAdd;
        public event Action<ITransient> Server_OnUpdate;
        public event Action<ITransient> Server_OnTransfer;
        public event Action<ITransient> Server_OnRemove;

        #endregion

        public override void OnStartClient()
        {
            base.OnStartClient();

            // The hooks are attached before existing items are replayed, so changes that arrive
            // later are also reported.
            this.items.OnAdd += this.client_onAddItem;
            this.items.OnSet += this.client_onUpdateItem;
            this.items.OnInsert += this.client_onInsertItem;
            this.items.OnRemove += this.client_onRemoveItem;

            this.client_deployExistingItems();
        }

        [Client]
        private void client_onAddItem(int _index)
        {
            ITransient item = this.items[_index];

            this.Client_OnAdd?.Invoke(item);
        }

        [Client]
        private void client_onUpdateItem(int _index, ITransient _oldItem)
        {
            ITransient item = this.items[_index];

            this.Client_OnUpdate?.Invoke(item);
        }

        [Client]
        private void client_onInsertItem(int _index)
        {
            // An insert is reported as an update, so subscribers see Client_OnUpdate, not
            // Client_OnAdd, for an item inserted at a position.
            this.client_onUpdateItem(_index, null);
        }

        [Client]
        private void client_onRemoveItem(int _index, ITransient _removedItem)
        {
            // The hook supplies the removed element because it is no longer in the list at this
            // index.
            this.Client_OnRemove?.Invoke(_removedItem);
        }

        [Client]
        private void client_deployExistingItems()
        {
            // Raises Client_OnAdd once per item already synced, in index order; for example, three
            // items give calls for indexes 0, 1 and 2.
            for (int i = 0; i < this.items.Count; i++)
            {
                this.client_onAddItem(i);
            }
        }

        public abstract void cmdAddItem(ITransient _item, bool _sendRelations);
        
        [Server]
        public virtual void add(ITransient _item, bool _sendRelations)
        {
            // The relations flag is set on the item before it enters the synced list.
            _item.setMultiplayerSendRelations(_sendRelations);
            
            this.items.Add(_item);

            this.Server_OnAdd?.Invoke(_item);
        }
        
        public abstract void cmdUpdateItem(ITransient _item, bool _sendRelations);

        [Server]
        public virtual ITransient update(ITransient _item, bool _sendRelations)
        {
            // The first item with the same getId is the match; with no match the method returns
            // null and changes nothing.
            int index = -1;

            for (int i = 0; i < this.items.Count; i++)
            {
                if (this.items[i].getId() == _item.getId())
                {
                    index = i;

                    break;
                }
            }

            if (index == -1)
            {
                return null;
            }

            // The item stored, announced and returned is the instance from
            // changeInstanceReference, not the argument, so callers should keep the return value.
            ITransient newTransient = _item.changeInstanceReference();

            newTransient.setMultiplayerSendRelations(_sendRelations);
            
            // Assigning by index fires the OnSet hook on clients, which raises Client_OnUpdate.
            this.items[index] = newTransient;

            this.Server_OnUpdate?.Invoke(newTransient);

            return newTransient;
        }

        public abstract void cmdTransfer(ITransient _item, NetworkIdentity _target, bool _transferRelations);
        
        /// <summary>
        /// An item that is not in this inventory is not added to the target. The item is never
        /// destroyed here.
        /// </summary>
        [Server]
        public virtual void transfer(ITransient _item, IInventorySystem _target, bool _transferRelations)
        {
            // The item is removed without being destroyed, and the relations flag is reused for
            // the target's add. Server_OnRemove fires here, before the target's add events and
            // before Server_OnTransfer.
            if (!this.remove(_item, false, _transferRelations))
            {
                return;
            }

            _target.add(_item, _transferRelations);

            this.Server_OnTransfer?.Invoke(_item);
        }
        
        public abstract void cmdRemoveItem(ITransient _item, bool _destroyItem, bool _destroyRelations);

        [Server]
        public virtual bool remove(ITransient _item, bool _destroyItem, bool _destroyRelations)
        {
            // Matching is by getId and takes the first occurrence only; false means nothing was
            // removed and no event fired.
            int index = -1;

            for (int i = 0; i < this.items.Count; i++)
            {
                if (this.items[i].getId() == _item.getId())
                {
                    index = i;

                    break;
                }
            }

            if (index == -1)
            {
                return false;
            }

            this.items.RemoveAt(index);

            if (_destroyItem)
            {
                // Destruction runs on clients through the RPC, after the item has already left the
                // list.
                this.rpcRemoveTransient(_item, _destroyRelations);
            }

            this.Server_OnRemove?.Invoke(_item);

            return true;
        }
        
        [ClientRpc]
        protected virtual void rpcRemoveTransient(ITransient _transient, bool _removeTransientRelations)
        {
            _transient.destroy(_removeTransientRelations);
        }

        #region get methods

        public virtual List<ITransient> getItems()
        {
            // Returns a new list, so changing it does not alter the synced inventory.
            return this.items.ToList();
        }

        #endregion
    }
}
