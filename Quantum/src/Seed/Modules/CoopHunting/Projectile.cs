/*
 * Damage dealer that arms its triggers as soon as it starts on the server; subclasses define how
 * fire launches it from a weapon.
 */
namespace Quantum.Seed.Modules.CoopHunting
{
    using Core.Objects;
    using Mirror;
    using UnityEngine;

    public abstract class Projectile : DamageDealerLogic, IProjectile
    {
        public override void OnStartServer()
        {
            base.OnStartServer();

            this.server_enableTriggers();
        }

        public abstract void fire(IProjectileWeapon _weapon);
    }
}
