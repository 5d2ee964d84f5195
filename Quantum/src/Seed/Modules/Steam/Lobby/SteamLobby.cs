using System;
using System.Collections.Generic;
using Mirror.FizzySteam;
using UnityEngine;
using Quantum.Seed.Modules.Steam.Lobby.Data;
using Steamworks;
using Quantum.Seed.Facades;

namespace Quantum.Seed.Modules.Steam.Lobby
{
    /// <summary>
    /// Singleton wrapper over Steam matchmaking that keeps the local view of the current lobby and
    /// raises events for the UI.
    /// </summary>
    public class SteamLobby : MonoBehaviour, ILobbyManager
    {
        private static SteamLobby instance;

        //Callbacks subscriptions
        protected Callback<LobbyCreated_t> lobbyCreated; //Called when a lobby is created
        protected Callback<GameLobbyJoinRequested_t> gameLobbyJoinRequested; //Called when requested to the lobby
        protected Callback<LobbyEnter_t> lobbyEntered; //Called when the lobby is entered
        protected Callback<LobbyChatUpdate_t> lobbyChatUpdate; //Called when a member leave or join the lobby    
        protected Callback<LobbyMatchList_t> lobbyMatchList; //Called when a match of lobbies arrives back from server       
        protected Callback<LobbyInvite_t> lobbyInvited; //Called when invited to a Lobby
        protected Callback<LobbyDataUpdate_t> lobbyDataRequested; //Called when requested for lobby data

        //Delegates
        private Action onCompleteHostLobby;

        /// <summary>
        /// Starts at 1 so the local player counts even when no lobby is joined.
        /// </summary>
        private int numLobbyMembers = 1;
        private List<ulong> playerList = new List<ulong>();

        //Steam Data
        private const string HOST_ADDRESS_KEY = "HostAddress";
        private const string LOBBY_NAME_KEY = "name";

        //The current lobby data if joined
        private LobbyData currentLobby;

        //The latest lobby that we were in. This is used to reconnect us into the lobby we were before if we select rejoin the game
        private LobbyData latestLobby;

        /// <summary>
        /// Only one pending lobby-data request is tracked; a second call replaces the earlier
        /// callback.
        /// </summary>
        private Action<RequestLobbyDataResult> OnRequestLobbyCompleted;
        private ulong requestedLobbyId;
        public static SteamLobby getInstance() {
            return instance;
        }

        //Events to trigger the UI
        #region EVENTS

        public event EventHandler<LobbyInvitationData> OnGameLobbyJoinRequested;
        public event EventHandler<LobbyInvitationData> OnInvitedToLobby;
        public event EventHandler<EResult> OnLobbyCreated;
        public event EventHandler OnLobbyEntered;
        public event EventHandler OnLobbyExit;
        public event EventHandler<string> OnOtherPlayerJoined;

        public event EventHandler<string> OnOtherPlayerLeft;

        #endregion

        /// <summary>
        /// The first instance wins; later copies destroy only this component, not their GameObject.
        /// </summary>
        private void Awake() {
            if (instance != null) {
                Destroy(this);
            } else {
                instance = this;
            }
        }

        /// <summary>
        /// Callbacks are registered only when Steam is initialized, so without Steam no lobby
        /// events ever arrive.
        /// </summary>
        private void Start() {
            if (!SteamManager.Initialized)
            {
                Debug.Log("Not Initialized!! Returning");
                return;
            }

            //Initialize all callbacks
            lobbyCreated = Callback<LobbyCreated_t>.Create(onLobbyCreated);
            gameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(onGameLobbyJoinRequested);
            lobbyChatUpdate = Callback<LobbyChatUpdate_t>.Create(onLobbyChatUpdate);
            lobbyEntered = Callback<LobbyEnter_t>.Create(onLobbyEntered);
            lobbyInvited = Callback<LobbyInvite_t>.Create(onLobbyInvited);
            lobbyDataRequested = Callback<LobbyDataUpdate_t>.Create(onRequestedLobbyData);
        }

        private void onLobbyInvited(LobbyInvite_t _param) {
            LobbyInvitationData lobbyInvitation = new LobbyInvitationData(_param.m_ulGameID, _param.m_ulSteamIDUser, _param.m_ulSteamIDLobby, SteamFriends.GetFriendPersonaName(new CSteamID(_param.m_ulSteamIDUser)));
            OnInvitedToLobby?.Invoke(this, lobbyInvitation);
        }

        //Handling inside and outside players entering or leaving the lobby
        private void onLobbyChatUpdate(LobbyChatUpdate_t _param) {
            // The state field is a bit set cast to a single enum value, so the switch below
            // matches only when exactly one flag is set.
            EChatMemberStateChange _state = (EChatMemberStateChange)_param.m_rgfChatMemberStateChange;
            ulong _user = _param.m_ulSteamIDUserChanged;
            Debug.Log($"OnLobbyChatUpdate | {_param.m_ulSteamIDLobby} | {_user} " +
                $"| {_param.m_ulSteamIDMakingChange} | {_state}");

            //Refresh number of members on the lobby
            updateNumLobbyMembers();
            // Must run after updateNumLobbyMembers, because it iterates up to the member count
            // just refreshed.
            updatePlayerList();

            switch (_state) {
                case EChatMemberStateChange.k_EChatMemberStateChangeEntered:
                    OnOtherPlayerJoined?.Invoke(this, _user.ToString());
                    break;
                case EChatMemberStateChange.k_EChatMemberStateChangeLeft:
                case EChatMemberStateChange.k_EChatMemberStateChangeDisconnected:
                case EChatMemberStateChange.k_EChatMemberStateChangeKicked:
                case EChatMemberStateChange.k_EChatMemberStateChangeBanned:
                    OnOtherPlayerLeft?.Invoke(this, _user.ToString());
                    break;
                default:
                    break;
            }
        }

        //Update the amount of players in the lobby
        private void updateNumLobbyMembers() {
            if (currentLobby == null) {
                numLobbyMembers = 1;
            } else {
                numLobbyMembers = SteamMatchmaking.GetNumLobbyMembers(new CSteamID(currentLobby.getLobbyId()));
            }
        }

        //Refresh list of all player of the current lobby
        private void updatePlayerList() {
            playerList = new List<ulong>();
            // With no current lobby the count is 1, and this loop still calls
            // currentLobby.getLobbyId(), so this path expects a joined lobby.
            for (int i = 0; i < numLobbyMembers; i++) {
                CSteamID _member = SteamMatchmaking.GetLobbyMemberByIndex(new CSteamID(currentLobby.getLobbyId()), i);
                playerList.Add((ulong)_member);
            }
        }

        /*
         * CHECKING STEAM LOBBY DATA
         */

        public bool requestLobbyData(ulong _lobbyId, Action<RequestLobbyDataResult> _onRequestCompleted) {
            // Overwrites any earlier pending callback; only the latest requester is answered.
            OnRequestLobbyCompleted = _onRequestCompleted;
            requestedLobbyId = _lobbyId;
            return SteamMatchmaking.RequestLobbyData(new CSteamID(_lobbyId));
        }

        /// <summary>
        /// Answers only the update of the requested lobby, and clears the callback after it.
        /// </summary>
        private void onRequestedLobbyData(LobbyDataUpdate_t param) {
            if (param.m_ulSteamIDLobby != requestedLobbyId) {
                return;
            }

            RequestLobbyDataResult _result = new RequestLobbyDataResult(
                param.m_bSuccess != 0, param.m_ulSteamIDLobby);
            OnRequestLobbyCompleted?.Invoke(_result);
            // Cleared so later data updates of the same lobby do not call the same handler again.
            OnRequestLobbyCompleted = null;
        }

        /*
         * HOSTING A LOBBY
         */
        public void hostLobby(Action _onCompleteHostLobby = null) {
            if (!SteamManager.Initialized)
            {
                Debug.Log("Not Initialized!! Returning");
                return;
            }

            Debug.Log("HostLobby");
            // Stored until onLobbyCreated runs, and invoked only when creation succeeds.
            onCompleteHostLobby = _onCompleteHostLobby;

            //Update current lobby before creating the lobby
            disconnectCurrentActiveLobby();

            //We don't need to call LobbyEnter method here, this create lobby will call the callback onLobbyCreated
            SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, Facades.Seed.NetworkManager.getMaxConnections());
        }

        //When your lobby is being created succesfully
        private void onLobbyCreated(LobbyCreated_t callback) {
            // Raised before the result check so listeners hear about failures too.
            OnLobbyCreated?.Invoke(this, callback.m_eResult);
            if (callback.m_eResult != EResult.k_EResultOK) {
                Debug.Log("Not created!");
                return;
            }

            // Clients read this key in onLobbyEntered to find the host's Steam ID to connect to.
            SteamMatchmaking.SetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), 
                HOST_ADDRESS_KEY, SteamUser.GetSteamID().ToString());
            // For example, a host named "Ann" gets the lobby name "Ann's Lobby".
            SteamMatchmaking.SetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), 
                LOBBY_NAME_KEY, SteamFriends.GetPersonaName() + "'s Lobby");

            Facades.Seed.NetworkManager.setMemberStatusAsHost();

            Debug.Log("Lobby Created Success!");

            onCompleteHostLobby?.Invoke();
        }

        //When you receive an invitation and pressed on join
        private void onGameLobbyJoinRequested(GameLobbyJoinRequested_t callback) {
            Debug.Log("Request to Join Lobby");
            // Join requests carry no game ID, so 0 is passed.
            LobbyInvitationData _invitation = new LobbyInvitationData(0,
                (ulong)callback.m_steamIDFriend,
                (ulong)callback.m_steamIDLobby,
                SteamFriends.GetFriendPersonaName(callback.m_steamIDFriend));
            OnGameLobbyJoinRequested?.Invoke(this,_invitation);
        }

        /*
         * JOINING A LOBBY
         */

        public void joinLobby(ulong _steamIdLobby) {
            // Leaving first keeps only one lobby active and stores it as the latest lobby.
            disconnectCurrentActiveLobby();
            SteamMatchmaking.JoinLobby(new CSteamID(_steamIdLobby));
        }

        /// <summary>
        /// Always resets the state and raises OnLobbyExit, even if no lobby was joined.
        /// </summary>
        public void disconnectCurrentActiveLobby() {
            //If there are an active lobby, Leave the lobby
            if (isJoinedLobby()) {
                Debug.Log($"Disconnect from lobby {currentLobby.getLobbyId()}");
                SteamMatchmaking.LeaveLobby(new CSteamID(currentLobby.getLobbyId()));
                // Cloned so the rejoin data lives on after currentLobby is cleared.
                latestLobby = currentLobby.clone();
            }

            //Update all data
            currentLobby = null;
            numLobbyMembers = 1;
            playerList = new List<ulong>();

            OnLobbyExit?.Invoke(this, EventArgs.Empty);
        }

        public bool isJoinedLobby() {
            return !(currentLobby == null);
        }

        private void onLobbyEntered(LobbyEnter_t callback) {
            // A full, closed or missing lobby is not entered.
            if (callback.m_EChatRoomEnterResponse != (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) {
                Debug.Log("Not entered!");
                return;
            }

            ulong _lobbyId = callback.m_ulSteamIDLobby;
            // The owner decides host versus client.
            ulong _hostId = (ulong)SteamMatchmaking.GetLobbyOwner(new CSteamID(_lobbyId));
            string _lobbyName = SteamMatchmaking.GetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), LOBBY_NAME_KEY);
            string _hostName = _hostId == (ulong)SteamUser.GetSteamID() ?
                SteamFriends.GetPersonaName() :
                SteamFriends.GetFriendPersonaName(new CSteamID(_hostId));


            Debug.Log($"Enter {_lobbyName} / {_lobbyId}");
            currentLobby = new LobbyData(_lobbyId, _lobbyName, _hostId, _hostName);

            //If you are the host
            if (_hostId == (ulong)SteamUser.GetSteamID()) {
                Facades.Seed.NetworkManager.setMemberStatusAsHost(); //call mirror to start hosting lobby
            } else {
                //If you are the client
                string _hostAddress = SteamMatchmaking.GetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), HOST_ADDRESS_KEY);
                // Connects to the Steam ID the host published under HOST_ADDRESS_KEY.
                Facades.Seed.NetworkManager.connectToOnlineHostAsClient(typeof(FizzySteamworks), _hostAddress); //call mirror to join the server
            }

            // Runs after currentLobby is set so the count and member list come from the new lobby.
            updateNumLobbyMembers();
            updatePlayerList();
            OnLobbyEntered?.Invoke(this, EventArgs.Empty);
        }

        public LobbyData getCurrentLobby() {
            return currentLobby;
        }
        public LobbyData getLatestLobby() {
            return latestLobby;
        }
        public int getNumLobbyMembers() {
            return numLobbyMembers;
        }

        /// <summary>
        /// Expects a joined lobby; currentLobby is dereferenced without a null check.
        /// </summary>
        public bool inviteToLobby(ulong _friendSteamId) {
            return SteamMatchmaking.InviteUserToLobby(
                new CSteamID(currentLobby.getLobbyId()),
                new CSteamID(_friendSteamId));
        }

        public bool isPlayerInLobby(ulong _playerSteamId) {
            return playerList.Contains(_playerSteamId);
        }

        public bool isHost() {
            // With no lobby the local player counts as host.
            if (currentLobby == null)
                return true;
            return currentLobby.isHost((ulong)SteamUser.GetSteamID());
        }
    }
}
