/*
 * Player-side handling of one held sandbox item: Client_OnHeldItemChanged passes two
 * NetworkIdentity values, the server sets, drops or cancels the held item, and the other methods
 * toggle and run pickup and drop.
 */
using System;
using Mirror;
using UnityEngine;

namespace Quantum.Seed.Modules.FSandbox {
    public interface ISandboxItemInteraction {
        event Action<NetworkIdentity, NetworkIdentity> Client_OnHeldItemChanged;
        
        void server_setHeldItem(ISandboxItem _item);
        ISandboxItem getHeldItem();
        NetworkIdentity getHeldItemIdentity();
        Transform getHeldItemContainer();
        void server_dropItemToNearestGround();
        void enablePickupItemAction();
        void disablePickupItemAction();
        void pickupItem();
        void dropItem();
        void server_cancelPickupItem();
    }
}
