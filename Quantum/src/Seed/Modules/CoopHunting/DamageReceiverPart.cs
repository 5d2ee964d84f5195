/*
 * A single hittable piece of a receiver. While enabled, it passes incoming damage up through
 * Server_OnDamaged and adds itself as the struck part; while disabled, it drops the hit.
 */
namespace Quantum.Seed.Modules.CoopHunting
{
    using System;
    using Core.Objects;
    using Mirror;
    using UnityEngine;

    public class DamageReceiverPart : QuantumNetworkBehaviour, IDamageReceiverPart
    {
        [SerializeField] protected bool damageEnabled = true;

        /// <summary>
        /// Internal, so only code in this assembly, such as the receiver logic, can subscribe.
        /// </summary>
        internal event Action<float, IDamageDealer, IWeaponTrigger, IDamageReceiverPart> Server_OnDamaged;

        [Server]
        public virtual void server_enable()
        {
            this.damageEnabled = true;
        }

        [Server]
        public virtual void server_disable()
        {
            this.damageEnabled = false;
        }

        [Server]
        public virtual void server_takeDamage(float _amount, IDamageDealer _damageDealer, IWeaponTrigger _trigger)
        {
            if (!this.damageEnabled)
                return;

            this.Server_OnDamaged?.Invoke(_amount, _damageDealer, _trigger, this);
        }
    }
}
