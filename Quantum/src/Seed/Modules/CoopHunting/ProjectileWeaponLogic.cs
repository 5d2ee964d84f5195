/*
 * Ranged weapon. attack instantiates the projectile prefab at the spawn point, spawns it on the
 * network and sets the holder as its damage origin. It then calls the projectile's fire with this
 * weapon. Each step is a separate virtual method, so a subclass can replace any single step.
 */
namespace Quantum.Seed.Modules.CoopHunting
{
    using Core.Objects;
    using FSandbox;
    using Mirror;
    using UnityEngine;

    [RequireComponent(typeof(ISandboxItem))]
    public abstract class ProjectileWeaponLogic : QuantumNetworkBehaviour, IProjectileWeapon
    {
        [SerializeField] protected Projectile projectilePrefab = null;
        [SerializeField] protected Transform projectileSpawnPoint = null;

        private ISandboxItem sandboxItem;

        protected override void Awake()
        {
            base.Awake();

            this.sandboxItem = base.GetComponent<ISandboxItem>();
        }

        public virtual NetworkIdentity getOwner()
        {
            return this.sandboxItem.getOwner();
        }

        public virtual void attack()
        {
            this.fireProjectile();
        }

        protected virtual void fireProjectile()
        {
            Projectile _projectile = this.spawnProjectile();
            _projectile.fire(this);
        }

        protected virtual Projectile spawnProjectile()
        {
            Projectile _projectile = this.getProjectile();
            // Spawn runs the projectile's OnStartServer, which enables its triggers before the
            // origin is set on the next line.
            NetworkServer.Spawn(_projectile.gameObject);
            _projectile.server_setDamageOrigin(this.getOwner());

            return _projectile;
        }

        protected virtual Projectile getProjectile()
        {
            // Rotation is always identity; direction is left to fire, which receives this weapon
            // and can read getProjectileSpawnPoint.
            return Instantiate(this.projectilePrefab, this.projectileSpawnPoint.position, Quaternion.identity);
        }

        public virtual Transform getProjectileSpawnPoint()
        {
            return this.projectileSpawnPoint;
        }
    }
}
