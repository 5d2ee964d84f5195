/*
 * Simplest interaction: the real item is hidden on pick-up and shown on drop, with no copies or
 * input. server_pickUp does nothing, and server_drop moves the item to the given position with
 * identity rotation and unit scale, so any earlier rotation or scale is lost.
 */
using Mirror;
using Quantum.Core.Objects;
using UnityEngine;

namespace Quantum.Seed.Modules.FSandbox.Strategies {
    
    public class DefaultInteractionStrategy : QuantumNetworkBehaviour, ISandboxItemInteractionStrategy {

        [Server]
        public virtual void server_pickUp(ISandboxItem _sandboxItem, NetworkIdentity _player) {
        }

        public virtual void rtcPickUp(ISandboxItem _sandboxItem, NetworkIdentity _player) {
            _sandboxItem.getGameObject().SetActive(false);
        }
        
        [Server]
        public virtual void server_drop(ISandboxItem _sandboxItem, Vector3 _position) {
            var _transform = _sandboxItem.getTransform();
            _transform.position = _position;
            _transform.rotation = Quaternion.identity;
            _transform.localScale = Vector3.one;
        }
        
        public virtual void rtcDrop(ISandboxItem _sandboxItem, Vector3 _position) {
            _sandboxItem.getGameObject().SetActive(true);
        }

    }

}
