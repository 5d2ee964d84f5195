/*
 * Registers Steam matchmaking callbacks that only log lobby creation, join requests and lobby
 * entry, and wraps the SteamMatchmaking calls to create, join and leave a lobby. The callbacks are
 * created in Start and disposed in OnDestroy, so OnDestroy needs Start to have run first.
 */
using UnityEngine;
using Steamworks;
using Quantum.Seed.Facades;
using Quantum.Seed.Modules.Steam.Lobby.Data;

namespace Quantum.Seed.Modules.Steam.Lobby
{
    public class SteamLobby2 {

        private Callback<LobbyCreated_t> lobbyCreatedCallback;
        private Callback<GameLobbyJoinRequested_t> lobbyJoinRequestedCallback;
        private Callback<LobbyEnter_t> lobbyEnteredCallback;
        /// <summary>
        /// This second subscription to GameLobbyJoinRequested_t means that, once both are
        /// registered, each join request is logged by both OnLobbyJoinRequested and
        /// OnGameLobbyJoinRequested.
        /// </summary>
        private Callback<GameLobbyJoinRequested_t> gameLobbyJoinRequestedCallback;
        private void Start() {
            lobbyCreatedCallback = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
            lobbyJoinRequestedCallback = Callback<GameLobbyJoinRequested_t>.Create(OnLobbyJoinRequested);
            lobbyEnteredCallback = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
            gameLobbyJoinRequestedCallback = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
        }

        private void OnDestroy() {
            lobbyCreatedCallback.Dispose();
            lobbyJoinRequestedCallback.Dispose();
            lobbyEnteredCallback.Dispose();
            gameLobbyJoinRequestedCallback.Dispose();
        }


        public void CreateLobby() {
            // The lobby is friends-only and sized to the network manager's maximum connections.
            // Its result arrives through OnLobbyCreated.
            SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, Facades.Seed.NetworkManager.getMaxConnections());
        }

        public void JoinLobby(CSteamID lobbyID) {
            SteamMatchmaking.JoinLobby(lobbyID);
        }

        public void LeaveLobby() {
            // Leaves the lobby at index 0 of the most recent lobby list result, not a stored lobby
            // id.
            SteamMatchmaking.LeaveLobby(SteamMatchmaking.GetLobbyByIndex(0));
        }

        private void OnLobbyCreated(LobbyCreated_t callback) {
            Debug.Log("Lobby created with ID: " + callback.m_ulSteamIDLobby);
        }

        private void OnLobbyJoinRequested(GameLobbyJoinRequested_t callback) {
            Debug.Log("Lobby join requested by user: " + callback.m_steamIDFriend);
        }

        private void OnLobbyEntered(LobbyEnter_t callback) {
            Debug.Log("Entered lobby with ID: " + callback.m_ulSteamIDLobby);
        }

        private void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t callback) {
            Debug.Log("Game lobby join requested by user: " + callback.m_steamIDFriend);
        }
    }
}
