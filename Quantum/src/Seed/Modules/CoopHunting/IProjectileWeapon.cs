/*
 * Weapon that also exposes the Transform used as the projectile spawn point.
 */
using Mirror;
using Quantum.Core.Objects;
using UnityEngine;

namespace Quantum.Seed.Modules.CoopHunting {
    public interface IProjectileWeapon : IWeapon, IQuantumNetworkBehaviour{
        Transform getProjectileSpawnPoint();
    }
}
