/*
 * Keeps one IOnlinePlayerData record per connected player in a LocalInventorySystem. On the
 * server, a record is created when a player object is about to spawn and removed when its client
 * disconnects, with players mapping each NetworkIdentity to its component. cmdSetPlayerData merges
 * a client's offline data into its record, stamps the net ID and runs update, which also pushes
 * the record onto the spawned player. On clients, add and update events for the local player's
 * UUID are handed back to the player manager.
 */
using Mirror;
using Quantum.Core.Data.Transient;
using Quantum.Seed.Facades;
using Quantum.Seed.Modules.Inventory;
using Quantum.Seed.Modules.Player.Data;
using System.Collections.Generic;
using UnityEngine;

namespace Quantum.Seed.Modules.Player {

    public abstract class PlayerRegistryLogic : LocalInventorySystem {

        /// <summary>
        /// Filled and emptied only on the server paths below; server_getPlayers hands out this same
        /// instance.
        /// </summary>
        private readonly Dictionary<NetworkIdentity, IOnlinePlayer> players = new Dictionary<NetworkIdentity, IOnlinePlayer>();

        private IPlayerFactory playerFactory;
        private IPlayerManager playerManager;

        protected override void Awake() {
            base.Awake();
            initComponents();
            initServerListeners();
        }

        protected virtual void initComponents() {
            // Both are looked up on this object and its parents, so the registry must sit at or
            // below the objects carrying the factory and manager.
            playerFactory = GetComponentInParent<IPlayerFactory>();
            playerManager = GetComponentInParent<IPlayerManager>();
        }

        protected virtual void initServerListeners() {
            Facades.Seed.NetworkManager.Server_OnBeforePlayerSpawned += server_onBeforePlayerSpawned;
            Facades.Seed.NetworkManager.Server_OnClientDisconnect += server_onClientDisconnect;
        }

        public override void OnStartClient() {
            // If the base raises add events while starting, subscribing first is what lets them
            // reach the handler.
            initClientListeners();
            base.OnStartClient();
        }

        public override void OnStopClient() {
            base.OnStopClient();
            removeClientListeners();
        }

        protected virtual void initClientListeners() {
            Client_OnAdd += client_onItemUpdated;
            Client_OnUpdate += client_onItemUpdated;
        }

        protected virtual void removeClientListeners() {
            Client_OnAdd -= client_onItemUpdated;
            Client_OnUpdate -= client_onItemUpdated;
        }

        protected virtual void client_onItemUpdated(ITransient _transient) {
            // Only the record whose UUID equals the local player's is copied back; records of
            // other players are ignored.
            if (_transient is IOnlinePlayerData playerData && playerData.getUuid() == playerManager.getPlayerUuid()) {
                playerManager.updateOfflinePlayerData(playerData);
            }
        }

        protected virtual void server_onClientDisconnect(NetworkConnectionToClient _connection) {
            removeOnlinePlayer(_connection);
        }

        protected virtual void removeOnlinePlayer(NetworkConnectionToClient _connection) {
            if (!isServer) {
                return;
            }

            IOnlinePlayer player = _connection.identity.GetComponent<IOnlinePlayer>();
            if (player == null) {
                return;
            }

            players.Remove(_connection.identity);
            remove(player.getPlayerData(), true, true);
        }

        protected virtual void server_onBeforePlayerSpawned(GameObject _player, NetworkConnectionToClient _connection, NetworkMessage _message) {
            IOnlinePlayer player = _player.GetComponent<IOnlinePlayer>();
            if (player == null) {
                return;
            }

            // The record is attached to the player component before it is added, so the component
            // already holds it when the registry adds it.
            IOnlinePlayerData playerData = playerFactory.createOnlinePlayerData();
            player.server_setPlayerData(playerData);

            add(playerData, true);
            players[player.getNetIdentity()] = player;
        }

        /// <summary>
        /// Mirror fills _sender with the calling client's connection; a client may set only its own
        /// player's data. A direct call on the server passes no sender.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void cmdSetPlayerData(NetworkIdentity _player, ITransient _offlinePlayerData, NetworkConnectionToClient _sender = null) {
            if (_sender != null && _player.connectionToClient != _sender) {
                return;
            }

            server_setPlayerData(_player, _offlinePlayerData);
        }

        [Server]
        public virtual void server_setPlayerData(NetworkIdentity _player, ITransient _offlinePlayerData) {
            if (_player.GetComponent<IOnlinePlayer>() == null) {
                return;
            }

            IOnlinePlayerData onlinePlayerData = _player.GetComponent<IOnlinePlayer>().getPlayerData();
            onlinePlayerData.mergeAttributes(_offlinePlayerData.getAttributes(), false);
            // Set after the merge, so the identity's own net ID overrides any NET_ID in the
            // incoming attributes.
            onlinePlayerData.setNetId(_player.netId);

            update(onlinePlayerData, true);
        }

        public override ITransient update(ITransient _item, bool _sendRelations) {
            ITransient updatedItem = base.update(_item, _sendRelations);
            // Every item in this registry must be IOnlinePlayerData, or this cast fails.
            updatePlayerData((IOnlinePlayerData) updatedItem);
            return updatedItem;
        }

        private static void updatePlayerData(IOnlinePlayerData _playerData) {
            // NetworkServer.spawned is filled only on the server, so on a pure client, or for a
            // net ID with no spawned object, playerIdentity stays null and no push happens.
            NetworkServer.spawned.TryGetValue(_playerData.getNetId(), out NetworkIdentity playerIdentity);

            IOnlinePlayer player = playerIdentity?.GetComponent<IOnlinePlayer>();
            if (player != null) {
                player.server_setPlayerData(_playerData);
            }
        }

        [Server]
        public virtual Dictionary<NetworkIdentity, IOnlinePlayer> server_getPlayers() {
            return players;
        }

        public void unload() {
            // Both collections are cleared directly rather than through remove.
            players.Clear();
            getItems().Clear();
        }
    }

}
