/*
 * Held weapon whose own triggers deal the damage on contact. Its triggers are live only after the
 * sandbox item reports a pickup, and at that point the holder becomes the damage origin. A drop
 * disables the triggers and clears the origin.
 */
namespace Quantum.Seed.Modules.CoopHunting
{
    using Core.Objects;
    using FSandbox;
    using Mirror;
    using UnityEngine;

    [RequireComponent(typeof(ISandboxItem))]
    public abstract class NonProjectileWeaponLogic: DamageDealerLogic, INonProjectileWeapon
    {
        private ISandboxItem sandboxItem;

        protected override void Awake()
        {
            base.Awake();

            // Cached in Awake because OnStartServer subscribes to this component's pickup and drop
            // events.
            this.sandboxItem = base.GetComponent<ISandboxItem>();
        }

        public override void OnStartServer()
        {
            base.OnStartServer();

            this.sandboxItem.Server_OnPickedUp += server_onPickedUp;
            this.sandboxItem.Server_OnDropped += server_onDropped;
        }

        [Server]
        protected virtual void server_onPickedUp(ISandboxItem _sandboxItem, Vector3 _position, Quaternion _rotation)
        {
            this.server_setTriggerStatus(true);
            // The origin is read from the item's owner at the moment of pickup.
            this.server_setDamageOrigin(this.getOwner());
        }

        [Server]
        protected virtual void server_onDropped(ISandboxItem _sandboxItem, Vector3 _position, Quaternion _rotation)
        {
            this.server_setTriggerStatus(false);
            server_setDamageOrigin(null);
        }

        public virtual NetworkIdentity getOwner()
        {
            return this.sandboxItem.getOwner();
        }

        /// <summary>
        /// Damage comes only from trigger contacts while the weapon is held, so attack does nothing
        /// here unless a subclass overrides it.
        /// </summary>
        public virtual void attack()
        {

        }
    }
}
