using System;
using Mirror;
using Quantum.Core.Data.Transient;
using Quantum.Core.Objects;
using Quantum.Seed.Modules.Player.Data;

namespace Quantum.Seed.Modules.Player {
    /// <summary>
    /// The networked player: the server sets its data, which is synced to every client.
    /// </summary>
    public class OnlinePlayerLogic : QuantumNetworkBehaviour, IOnlinePlayer {
        /// <summary>
        /// Raised on the client that owns this player once it starts as the local player.
        /// </summary>
        public static event Action<IOnlinePlayer> Client_OnStartLocalPlayer;

        public event Action<IOnlinePlayerData, IOnlinePlayerData> Client_OnPlayerDataChanged;

        /// <summary>
        /// Held as ITransient so it travels with writeTransient and readTransient.
        /// </summary>
        [SyncVar(hook = nameof(onPlayerDataChanged))]
        protected ITransient playerData;

        protected override void Awake() {
            syncDirection = SyncDirection.ServerToClient;
            base.Awake();
        }

        public override void OnStartLocalPlayer() {
            base.OnStartLocalPlayer();
            Client_OnStartLocalPlayer?.Invoke(this);
        }

        protected virtual void onPlayerDataChanged(ITransient _old, ITransient _new) {
            Client_OnPlayerDataChanged?.Invoke(_old as IOnlinePlayerData, _new as IOnlinePlayerData);
        }

        [Server]
        public virtual void server_setPlayerData(IOnlinePlayerData _data) {
            playerData = _data;
        }

        public virtual IOnlinePlayerData getPlayerData() {
            return playerData as IOnlinePlayerData;
        }

        [Server]
        public virtual NetworkConnectionToClient server_getConnectionToClient() {
            return connectionToClient;
        }
    }
}
