/*
 * Networked player holding IOnlinePlayerData that the server sets; Client_OnPlayerDataChanged
 * passes two data instances, and the server can fetch the player's client connection.
 */
using System;
using Mirror;
using Quantum.Core.Objects;
using Quantum.Seed.Modules.Player.Data;

namespace Quantum.Seed.Modules.Player {
    public interface IOnlinePlayer : IQuantumNetworkBehaviour{
        event Action<IOnlinePlayerData, IOnlinePlayerData> Client_OnPlayerDataChanged;
        
        void server_setPlayerData(IOnlinePlayerData _data);
        IOnlinePlayerData getPlayerData();
        NetworkConnectionToClient server_getConnectionToClient();
    }
}
