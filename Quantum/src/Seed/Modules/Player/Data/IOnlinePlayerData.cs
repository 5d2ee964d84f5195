/*
 * Player data extended with an unsigned network id, the same type as Mirror's netId.
 */
using Quantum.Core.Data.Transient;
using UnityEngine.Events;

namespace Quantum.Seed.Modules.Player.Data {
    public interface IOnlinePlayerData : IPlayerData {
        void setNetId(uint _netId);
        uint getNetId();
    }
}
