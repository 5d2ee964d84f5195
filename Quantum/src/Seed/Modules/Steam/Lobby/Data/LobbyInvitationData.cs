/*
 * Carries a lobby invitation: the game id, the inviting user's id and name, and the lobby id, read
 * through properties.
 */
namespace Quantum.Seed.Modules.Steam.Lobby.Data
{
    public class LobbyInvitationData
    {
        private ulong gameId;
        private ulong invitingUserId;
        private string invitingUsername;
        private ulong lobbyId;
        /// <summary>
        /// The lobby id comes before the username in the arguments. SteamLobby passes 0 as the game
        /// id for join requests.
        /// </summary>
        public LobbyInvitationData(ulong _gameId, ulong _invitingUserId, ulong _lobbyId, string _invitigUsername) {
            gameId = _gameId;
            invitingUserId = _invitingUserId;
            lobbyId = _lobbyId;
            invitingUsername = _invitigUsername;
        }

        public ulong GameId => gameId;
        public ulong InvitingUserId => invitingUserId;
        public ulong LobbyId => lobbyId;
        public string InvitingUsername => invitingUsername;
    }
}
