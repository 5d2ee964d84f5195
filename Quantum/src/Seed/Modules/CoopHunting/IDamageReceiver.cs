/*
 * Networked damage target that raises Server_OnDamaged with amount, dealer and trigger, and lets
 * the server switch its parts on or off.
 */
using System;
using Mirror;
using Quantum.Core.Objects;

namespace Quantum.Seed.Modules.CoopHunting {
    public interface IDamageReceiver : IQuantumNetworkBehaviour {
        event Action<float, IDamageDealer, IWeaponTrigger> Server_OnDamaged;
        void server_disableParts();
        void server_enableParts();
        void server_setPartsStatus(bool _status);
    }
}
