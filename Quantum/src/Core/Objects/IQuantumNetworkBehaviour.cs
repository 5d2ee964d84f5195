/*
 * Exposes a networked object's Transform, GameObject and Mirror NetworkIdentity to callers that
 * hold only the interface.
 */
using Mirror;
using UnityEngine;

namespace Quantum.Core.Objects {
    public interface IQuantumNetworkBehaviour {
        Transform getTransform();
        GameObject getGameObject();
        NetworkIdentity getNetIdentity();
    }
}
