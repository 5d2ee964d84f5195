/*
 * Networked damage source that records which NetworkIdentity caused the damage and lets the server
 * enable, disable or set its triggers.
 */
using Mirror;
using Quantum.Core.Objects;

namespace Quantum.Seed.Modules.CoopHunting {
    public interface IDamageDealer : IQuantumNetworkBehaviour {
        void server_setDamageOrigin(NetworkIdentity _damageOrigin);
        NetworkIdentity getDamageOrigin();

        void server_disableTriggers();
        void server_enableTriggers();
        void server_setTriggerStatus(bool _status);
    }
}
