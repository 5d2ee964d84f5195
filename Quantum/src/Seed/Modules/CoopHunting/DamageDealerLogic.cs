/*
 * Server-side base for anything that deals damage. When the server starts, it subscribes to each
 * listed trigger's hit event. When a trigger reports a hit, it passes that trigger's damage to the
 * struck part, naming itself as the dealer. The origin identity is a synchronized field that
 * subclasses or spawners set, so clients can read who caused the damage. Enabling and disabling
 * both go through one loop that flips every listed trigger.
 */
namespace Quantum.Seed.Modules.CoopHunting
{
    using System.Collections.Generic;
    using Core.Objects;
    using Mirror;
    using UnityEngine;

    public abstract class DamageDealerLogic : QuantumNetworkBehaviour, IDamageDealer
    {
        [SerializeField] protected List<DamageDealerTrigger> triggers = null;
        [SyncVar, SerializeField] protected NetworkIdentity damageOrigin = null;


        public override void OnStartServer()
        {
            base.OnStartServer();

            // Triggers are subscribed once, here; a trigger added to the list after server start
            // gets no handler.
            server_addTriggerCallback();
        }

        [Server]
        protected virtual void server_addTriggerCallback()
        {
            foreach (var trigger in this.triggers)
            {
                trigger.Server_OnTriggered += this.server_onTriggered;
            }
        }

        [Server]
        public virtual void server_setDamageOrigin(NetworkIdentity _damageOrigin)
        {
            this.damageOrigin = _damageOrigin;
        }

        public virtual NetworkIdentity getDamageOrigin()
        {
            return this.damageOrigin;
        }

        [Server]
        protected virtual void server_onTriggered(IWeaponTrigger _trigger, IDamageReceiverPart _damageReceiverPart)
        {
            // The amount comes from the trigger and not from the dealer, so one dealer can carry
            // triggers with different damage values.
            _damageReceiverPart.server_takeDamage(_trigger.getDamage(), this, _trigger);
        }

        [Server]
        public virtual void server_disableTriggers()
        {
            this.server_setTriggerStatus(false);
        }

        [Server]
        public virtual void server_enableTriggers()
        {
            this.server_setTriggerStatus(true);
        }

        [Server]
        public virtual void server_setTriggerStatus(bool _status)
        {
            foreach (var trigger in this.triggers)
            {
                if (_status)
                    trigger.server_enable();
                else
                    trigger.server_disable();
            }
        }
    }
}
