/*
 * Keeps an inventory of transient items in a plain list that is not replicated, with the same
 * operations as the synced inventory. Each add, update and remove changes the list, then raises
 * the Server_ event and after it the matching Client_ event in the same call. The cmd methods call
 * the matching operation directly. cmdTransfer first looks up the target inventory on the given
 * object.
 */
using System;
using System.Collections.Generic;
using Mirror;
using Quantum.Core.Data.Transient;
using Quantum.Core.Objects;

namespace Quantum.Seed.Modules.Inventory
{
    public abstract class LocalInventorySystem : QuantumNetworkBehaviour, IInventorySystem
    {
        #region client

        /// <summary>
        /// Local only; nothing in this list is synchronised to other peers.
        /// </summary>
        private readonly List<ITransient> items = new List<ITransient>();
        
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
        
        public virtual void add(ITransient _item, bool _sendRelations)
        {
            _item.setMultiplayerSendRelations(_sendRelations);
            
            this.items.Add(_item);

            this.Server_OnAdd?.Invoke(_item);
            // Both event sets fire here because no replication hook exists to raise the client
            // event.
            this.Client_OnAdd?.Invoke(_item);
        }
        
        public virtual ITransient update(ITransient _item, bool _sendRelations)
        {
            int index = -1;

            // Items match by getId, first occurrence only; an item not found returns null and
            // nothing changes.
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
            
            // The argument itself is stored and returned; no new instance is made.
            _item.setMultiplayerSendRelations(_sendRelations);
            
            this.items[index] = _item;

            this.Server_OnUpdate?.Invoke(_item);
            this.Client_OnUpdate?.Invoke(_item);

            return _item;
        }
        
        public virtual void transfer(ITransient _item, IInventorySystem _target, bool _transferRelations)
        {
            // The item is removed without being destroyed, then added to the target with the same
            // flag, so the target raises its own add events.
            if (!this.remove(_item, false, _transferRelations))
            {
                return;
            }

            _target.add(_item, _transferRelations);

            this.Server_OnTransfer?.Invoke(_item);
        }
        
        public virtual bool remove(ITransient _item, bool _destroyItem, bool _destroyRelations)
        {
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
                // This is an ordinary method call here, so the item is destroyed locally and at
                // once.
                this.rpcRemoveTransient(_item, _destroyRelations);
            }

            this.Server_OnRemove?.Invoke(_item);
            this.Client_OnRemove?.Invoke(_item);

            return true;
        }
        
        protected virtual void rpcRemoveTransient(ITransient _transient, bool _removeTransientRelations)
        {
            _transient.destroy(_removeTransientRelations);
        }

        #region get methods

        public virtual List<ITransient> getItems()
        {
            // Returns the internal list itself, so changes made through it alter the inventory
            // without raising any event.
            return this.items;
        }

        #endregion
        public virtual void cmdAddItem(ITransient _item, bool _sendRelations)
        {
            this.add(_item, _sendRelations);
        }

        public virtual void cmdUpdateItem(ITransient _item, bool _sendRelations)
        {
            this.update(_item, _sendRelations);
        }

        public virtual void cmdTransfer(ITransient _item, NetworkIdentity _target, bool _transferRelations)
        {
            // The target inventory is looked up as a component on the identity's object; if there
            // is none, nothing happens.
            IInventorySystem targetSystem = _target.GetComponent<IInventorySystem>();

            if (targetSystem != null)
            {
                this.transfer(_item, targetSystem, _transferRelations);
            }
        }

        public virtual void cmdRemoveItem(ITransient _item, bool _destroyItem, bool _destroyRelations)
        {
            this.remove(_item, _destroyItem, _destroyRelations);
        }
    }
}
