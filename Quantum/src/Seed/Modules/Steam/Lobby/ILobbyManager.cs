/*
 * Steam lobby contract built on Steamworks. Events report lobby creation with an EResult, entering
 * and leaving, other players joining or leaving as strings, and invitations or join requests as
 * LobbyInvitationData. Hosting takes an optional completion callback, while invitation, membership
 * and lobby-data queries use 64-bit Steam ids. requestLobbyData returns a bool and also hands a
 * RequestLobbyDataResult to a callback.
 */
using System;
using Quantum.Seed.Modules.Steam.Lobby.Data;
using Steamworks;

namespace Quantum.Seed.Modules.Steam.Lobby {
    public interface ILobbyManager {
        
        event EventHandler<EResult> OnLobbyCreated;
        event EventHandler OnLobbyEntered;
        event EventHandler OnLobbyExit;
        event EventHandler<string> OnOtherPlayerJoined;
        event EventHandler<string> OnOtherPlayerLeft;
        event EventHandler<LobbyInvitationData> OnInvitedToLobby;
        event EventHandler<LobbyInvitationData> OnGameLobbyJoinRequested;
        void disconnectCurrentActiveLobby();
        LobbyData getCurrentLobby();
        LobbyData getLatestLobby();
        int getNumLobbyMembers();
        void hostLobby(Action _onCompleteHostLobby = null);
        bool inviteToLobby(ulong _friendSteamId);
        bool isHost();
        bool isJoinedLobby();
        bool isPlayerInLobby(ulong _playerSteamId);
        void joinLobby(ulong _steamIdLobby);
        bool requestLobbyData(ulong _lobbyId, Action<RequestLobbyDataResult> _onCompleted);
        
    }
}
