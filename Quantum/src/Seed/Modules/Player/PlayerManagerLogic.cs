/*
 * Owns the local player's offline data and keeps the server's copy in step. load creates the
 * offline data; when the local player starts, or the name changes after load, a clone is sent to
 * the server through the registry's command. Records coming back from the registry land in
 * updateOfflinePlayerData, which merges them without the network ID. The loaded flag gates load
 * and setPlayerName, and unload resets it so load can run again.
 */
using Mirror;
using Newtonsoft.Json.Linq;
using Quantum.Core.Common;
using Quantum.Core.Data.Transient;
using Quantum.Seed.Facades;
using Quantum.Seed.Modules.Player.Data;
using System.Linq;
using UnityEngine;

namespace Quantum.Seed.Modules.Player {
    public abstract class PlayerManagerLogic : global::Quantum.Core.Objects.MonoObject, IPlayerManager {

        protected readonly PlayerSessionManager session = Singleton<PlayerSessionManager>.getInstance();

        protected PlayerDeviceInfo playerDeviceInfo;
        protected IOnlinePlayer onlinePlayer;
        protected IPlayerFactory playerFactory;

        [SerializeField]
        protected PlayerRegistryLogic playerRegistry;

        protected bool loaded;

        protected override void Awake() {
            base.Awake();
            playerFactory = GetComponent<IPlayerFactory>();
            // This is a static event, so the handler is removed in OnDestroy; otherwise it would
            // still be invoked for this destroyed object.
            OnlinePlayerLogic.Client_OnStartLocalPlayer += onPlayerStartLocalPlayer;
        }

        public void setPlayerFactory(IPlayerFactory _playerFactory) {
            playerFactory = _playerFactory;
        }

        protected virtual void onPlayerStartLocalPlayer(IOnlinePlayer _player) {
            updateOnlinePlayerData();
        }

        protected virtual void updateOnlinePlayerData() {
            NetworkIdentity localPlayer = Facades.Seed.NetworkManager.getLocalPlayer();
            // Nothing is sent without offline data or a spawned local player, as when the local
            // player starts before load has run.
            if (playerFactory.getOfflinePlayerData() == null || localPlayer == null) {
                return;
            }

            playerRegistry.cmdSetPlayerData(localPlayer, playerFactory.getOfflinePlayerData().clone());
        }

        public virtual void load() {
            if (loaded) {
                return;
            }

            // If the object starts inactive, activating it here runs Awake, which fetches the
            // factory, before createOfflinePlayerDataIfNull uses it.
            gameObject.SetActive(true);
            loaded = true;

            createOfflinePlayerDataIfNull();
        }

        protected virtual void createOfflinePlayerDataIfNull() {
            if (playerFactory.getOfflinePlayerData() != null) {
                return;
            }

            playerFactory.createOfflinePlayerData();
        }

        public virtual string getPlayerUuid() {
            // Returns null when no offline data exists; the other getters below assume it does.
            return playerFactory.getOfflinePlayerData()?.getUuid();
        }

        public virtual string getPlayerName() {
            return playerFactory.getOfflinePlayerData().getPlayerName();
        }

        public virtual string getSteamId() {
            return playerFactory.getOfflinePlayerData().getSteamId();
        }

        public virtual string getSteamName() {
            return playerFactory.getOfflinePlayerData().getSteamName();
        }

        public virtual IOfflinePlayerData getPlayerData() {
            return playerFactory.getOfflinePlayerData();
        }

        public virtual IOnlinePlayer getOnlinePlayer() {
            return onlinePlayer;
        }

        public virtual void setPlayerName(string _name) {
            // Before load the new name is dropped silently; after load, the change is also pushed
            // to the server copy.
            if (loaded) {
                playerFactory.getOfflinePlayerData().setPlayerName(_name);
                updateOnlinePlayerData();
            }
        }

        public virtual JObject getCompleteUserData() {
            // Resolves the factory lazily and falls back to empty strings, so the player fields
            // work even before Awake or load; the session, version and network values are read
            // without such guards.
            tryResolvePlayerFactory();
            string steamId = playerFactory?.getOfflinePlayerData()?.getSteamId() ?? "";
            string steamName = playerFactory?.getOfflinePlayerData()?.getSteamName() ?? "";
            string playerName = playerFactory?.getOfflinePlayerData()?.getPlayerName() ?? "";

            return new JObject {
                { "steam_id", steamId },
                { "steam_name", steamName },
                { "player_name", playerName },
                { "starting_session", session.getPlayerSession().getStartingSession() },
                { "starting_session_utc", session.getPlayerSession().getStartingSessionUtc() },
                { "version", Facades.Seed.Version.getVersion() },
                { "multiplayer_status", Facades.Seed.NetworkManager.getMultiplayerStatus() },
                { "member_status", Facades.Seed.NetworkManager.getMemberStatus() }
            };
        }

        private void tryResolvePlayerFactory() {
            if (playerFactory != null) {
                return;
            }
            playerFactory = GetComponent<IPlayerFactory>();
        }

        public ITransient requestOnlinePlayerData(uint _netId) {
            // Runs a linear search over the registry, casting each item to IOnlinePlayerData, and
            // returns null when no net ID matches.
            return playerRegistry.getItems().FirstOrDefault(_playerData => ((IOnlinePlayerData) _playerData).getNetId() == _netId);
        }

        public virtual void updateOfflinePlayerData(IOnlinePlayerData _onlinePlayerData) {
            // Works on a clone, so stripping NET_ID leaves the registry's record intact; the
            // offline data thus never takes on a network ID.
            IOnlinePlayerData playerData = (IOnlinePlayerData) _onlinePlayerData.clone();
            playerData.removeAttribute(PlayerDataAttribute.NET_ID);

            playerFactory.getOfflinePlayerData().mergeAttributes(playerData.getAttributes(), false);
        }

        protected virtual void OnDestroy() {
            OnlinePlayerLogic.Client_OnStartLocalPlayer -= onPlayerStartLocalPlayer;
            playerFactory.getOfflinePlayerData()?.destroy(false);
        }

        public virtual void unload() {
            playerRegistry.unload();
            loaded = false;
        }
    }

}
