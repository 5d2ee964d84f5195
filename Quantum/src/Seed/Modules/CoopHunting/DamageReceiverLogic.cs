/*
 * Server-side aggregator for an object built from several damageable parts. At server start it
 * subscribes to each listed part, so a hit on any part reaches server_takeDamage. That method logs
 * the amount and re-raises Server_OnDamaged without the part argument. Enabling or disabling the
 * whole object loops over every listed part. Subclasses override server_takeDamage to act on the
 * amount, as the HP variant does.
 */
namespace Quantum.Seed.Modules.CoopHunting
{
    using System;
    using System.Collections.Generic;
    using Core.Objects;
    using Mirror;
    using UnityEngine;

    public abstract class DamageReceiverLogic : QuantumNetworkBehaviour, IDamageReceiver
    {
        [SerializeField] protected List<DamageReceiverPart> damageReceiverParts = null;

        public event Action<float, IDamageDealer, IWeaponTrigger> Server_OnDamaged;

        public override void OnStartServer()
        {
            base.OnStartServer();

            foreach (var _damageReceiverPart in this.damageReceiverParts)
            {
                _damageReceiverPart.Server_OnDamaged += this.server_takeDamage;
            }
        }

        [Server]
        protected virtual void server_takeDamage(float _amount, IDamageDealer _damageDealer, IWeaponTrigger _trigger, IDamageReceiverPart _damageReceiverPart)
        {
            UnityEngine.Debug.Log("server_takeDamage: " + _amount);
            // Listeners get the amount, dealer and trigger but not the struck part, so per-part
            // handling has to override this method.
            this.Server_OnDamaged?.Invoke(_amount, _damageDealer, _trigger);
        }

        [Server]
        public virtual void server_disableParts()
        {
            this.server_setPartsStatus(false);
        }

        [Server]
        public virtual void server_enableParts()
        {
            this.server_setPartsStatus(true);
        }

        [Server]
        public virtual void server_setPartsStatus(bool _status)
        {
            foreach (var part in this.damageReceiverParts)
            {
                if (_status)
                    part.server_enable();
                else
                    part.server_disable();
            }
        }
    }
}
