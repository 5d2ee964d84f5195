/*
 * Collider component that turns physics contacts into hit events on the server. The
 * onTriggerEnterUsed flag makes each instance act on either collision callbacks or trigger
 * callbacks, and it ignores all contacts while disabled. When the other collider carries a damage
 * receiver part, it raises Server_OnTriggered with itself and that part. Its damage is a
 * synchronized value that the dealer reads back through getDamage.
 */
namespace Quantum.Seed.Modules.CoopHunting
{
    using System;
    using Core.Objects;
    using Mirror;
    using UnityEngine;

    public class DamageDealerTrigger : QuantumNetworkBehaviour, IWeaponTrigger
    {
        [SyncVar, SerializeField] protected float damage = 10f;

        [SerializeField] protected bool onTriggerEnterUsed = false;
        /// <summary>
        /// Defaults to false, so contacts are ignored until a dealer enables the trigger.
        /// </summary>
        [SerializeField] protected bool triggerEnabled = false;

        public event Action<IWeaponTrigger, IDamageReceiverPart> Server_OnTriggered;

        [Server]
        public virtual void server_enable()
        {
            this.triggerEnabled = true;
        }

        [Server]
        public virtual void server_disable()
        {
            this.triggerEnabled = false;
        }

        [ServerCallback]
        protected virtual void OnCollisionEnter(Collision _other)
        {
            // This path acts only when onTriggerEnterUsed is false, so each instance handles
            // contacts through exactly one of the two callbacks.
            if (onTriggerEnterUsed || !base.isServer || !triggerEnabled)
                return;

            // The part is looked up on the struck collider's own GameObject, not on its parents.
            if (!_other.collider.TryGetComponent<IDamageReceiverPart>(out IDamageReceiverPart _damageReceiverPart))
                return;

            this.Server_OnTriggered?.Invoke(this, _damageReceiverPart);
        }

        [ServerCallback]
        void OnTriggerEnter(Collider _other)
        {
            if (!onTriggerEnterUsed || !base.isServer || !triggerEnabled)
                return;

            if (!_other.TryGetComponent<IDamageReceiverPart>(out IDamageReceiverPart _damageReceiverPart))
                return;

            this.Server_OnTriggered?.Invoke(this, _damageReceiverPart);
        }

        [Server]
        public virtual void server_setDamage(float _damage)
        {
            this.damage = _damage;
        }

        public virtual float getDamage()
        {
            return this.damage;
        }
    }
}
