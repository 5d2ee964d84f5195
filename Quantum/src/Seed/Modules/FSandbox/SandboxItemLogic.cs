/*
 * Holds a pickable item's server-owned state: a synced picked-up flag and owner, with the actual
 * placement delegated to an interaction strategy found on the same GameObject in Awake. Pickup and
 * drop each set the state on the server, run the strategy's server step, send an RPC so clients
 * run the strategy's client step, and then raise a server event with the item's resulting position
 * and rotation. The flag's hook reports changes on clients.
 */
using System;
using Mirror;
using Quantum.Core.Objects;
using Quantum.Seed.Modules.FSandbox.Strategies;
using UnityEngine;

namespace Quantum.Seed.Modules.FSandbox {
    public abstract class SandboxItemLogic : QuantumNetworkBehaviour, ISandboxItem {
        public event Action<ISandboxItem, Vector3, Quaternion> Server_OnPickedUp;
        public event Action<ISandboxItem, Vector3, Quaternion> Server_OnDropped;

        /// <summary>
        /// Raised on clients with the old and new picked-up values.
        /// </summary>
        public event Action<bool, bool> Client_OnPickedUpChanged;


        [SerializeField] protected GameObject itemCloneContainer;

        [SyncVar(hook = nameof(onPickedUp))]
        protected bool pickedUp;

        [SyncVar]
        protected NetworkIdentity owner;

        protected ISandboxItemInteractionStrategy interactionStrategy;

        protected override void Awake() {
            syncDirection = SyncDirection.ServerToClient;
            base.Awake();

            // With no container assigned, the first child object is used; an item with no children
            // keeps null.
            if (itemCloneContainer == null && transform.childCount > 0) {
                itemCloneContainer = transform.GetChild(0).gameObject;
            }

            // Every pickup and drop calls the strategy, so one must be present, either from here
            // or from setInteractionStrategy, before they run.
            interactionStrategy = GetComponent<ISandboxItemInteractionStrategy>();
        }

        protected virtual void onPickedUp(bool _oldValue, bool _newValue) {
            Client_OnPickedUpChanged?.Invoke(_oldValue, _newValue);
        }

        [Server]
        public virtual void server_pickUp(NetworkIdentity _player) {
            // A repeated pickup is ignored, so a second player cannot overwrite the owner.
            if (pickedUp) {
                return;
            }

            server_setPickedUp(true);
            server_setOwner(_player);
            interactionStrategy.server_pickUp(this, _player);
            rpcPickUp(_player);
            server_dispatchOnPickedUpEvent();
        }

        [ServerCallback]
        protected virtual void server_dispatchOnPickedUpEvent() {
            if (isServer) {
                Transform itemTransform = transform;
                // Reports the transform after the strategy's server step has run.
                Server_OnPickedUp?.Invoke(this, itemTransform.position, itemTransform.rotation);
            }
        }

        [ClientRpc]
        protected virtual void rpcPickUp(NetworkIdentity _player) {
            interactionStrategy.rtcPickUp(this, _player);
        }

        [Server]
        public virtual void server_drop(Vector3 _position) {
            server_setPickedUp(false);
            server_setOwner(null);
            server_changePosition(_position);
            // The server runs the client-side drop step itself as well, and then clients get it
            // through rpcDrop.
            callDropStrategy(_position);
            rpcDrop(_position);
            server_dispatchOnDroppedEvent();
        }

        [ServerCallback]
        protected virtual void server_dispatchOnDroppedEvent() {
            if (isServer) {
                Transform itemTransform = transform;
                Server_OnDropped?.Invoke(this, itemTransform.position, itemTransform.rotation);
            }
        }

        [ClientRpc]
        protected virtual void rpcDrop(Vector3 _position) {
            callDropStrategy(_position);
        }

        /// <summary>
        /// Shared by server_drop and rpcDrop so that both sides apply the same client-side drop
        /// step.
        /// </summary>
        protected virtual void callDropStrategy(Vector3 _position) {
            interactionStrategy.rtcDrop(this, _position);
        }

        [Server]
        protected virtual void server_changePosition(Vector3 _position) {
            interactionStrategy.server_drop(this, _position);
        }

        [Server]
        public virtual void server_setOwner(NetworkIdentity _player) {
            owner = _player;
        }

        [Server]
        public virtual void server_setPickedUp(bool _status) {
            pickedUp = _status;
        }

        public virtual bool isPickedUp() {
            return pickedUp;
        }

        public virtual NetworkIdentity getOwner() {
            return owner;
        }

        public virtual GameObject getItemCloneContainer() {
            return itemCloneContainer;
        }


        /// <summary>
        /// Replaces the strategy found in Awake; only later pickups and drops use the new one.
        /// </summary>
        public virtual void setInteractionStrategy(ISandboxItemInteractionStrategy _interactionStrategy) {
            interactionStrategy = _interactionStrategy;
        }

        public virtual ISandboxItemInteractionStrategy getInteractionStrategy() {
            return interactionStrategy;
        }
    }
}
