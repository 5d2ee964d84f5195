/*
 * Networked weapon with an owning NetworkIdentity and an attack action.
 */
using Mirror;
using Quantum.Core.Objects;

namespace Quantum.Seed.Modules.CoopHunting {
    public interface IWeapon : IQuantumNetworkBehaviour{
        NetworkIdentity getOwner();

        void attack();
    }
}
