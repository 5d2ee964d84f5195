/*
 * Swappable pick-up and drop behaviour for an ISandboxItem, with a server_ method and an
 * rtc-prefixed method for each action, each pair taking the same arguments.
 */
using Mirror;
using UnityEngine;

namespace Quantum.Seed.Modules.FSandbox.Strategies {
    public interface ISandboxItemInteractionStrategy {
        void server_pickUp(ISandboxItem _sandboxItem, NetworkIdentity _player);
        void rtcPickUp(ISandboxItem _sandboxItem, NetworkIdentity _player);
        void server_drop(ISandboxItem _sandboxItem, Vector3 _position);
        void rtcDrop(ISandboxItem _sandboxItem, Vector3 _position);
        
    }
}
