/*
 * Networked item that can be picked up. Server_OnPickedUp and Server_OnDropped pass the item with
 * a position and rotation, while Client_OnPickedUpChanged passes two booleans. The server sets
 * owner and picked-up state either directly or through pick-up and drop, which take a player
 * identity and a drop position. The item also holds a swappable ISandboxItemInteractionStrategy
 * and exposes a GameObject used as its clone container.
 */
using System;
using Mirror;
using Quantum.Core.Objects;
using Quantum.Seed.Modules.FSandbox.Data;
using Quantum.Seed.Modules.FSandbox.Strategies;
using UnityEngine;

namespace Quantum.Seed.Modules.FSandbox {
    public interface ISandboxItem : IQuantumNetworkBehaviour {
        event Action<ISandboxItem, Vector3, Quaternion> Server_OnPickedUp;
        event Action<ISandboxItem, Vector3, Quaternion> Server_OnDropped;
        
        event Action<bool, bool> Client_OnPickedUpChanged;
        
        void server_pickUp(NetworkIdentity _player);
        void server_drop(Vector3 _position);
        void server_setOwner(NetworkIdentity _player);
        void server_setPickedUp(bool _status);
        bool isPickedUp();
        NetworkIdentity getOwner();
        GameObject getItemCloneContainer();

        void setInteractionStrategy(ISandboxItemInteractionStrategy _interactionStrategy);
        ISandboxItemInteractionStrategy getInteractionStrategy();
    }
}
