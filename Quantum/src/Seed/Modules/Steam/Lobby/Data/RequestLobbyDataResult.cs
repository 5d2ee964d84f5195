/*
 * Reports whether a lobby data request succeeded and for which lobby, and is handed to the
 * requestLobbyData callback.
 */
namespace Quantum.Seed.Modules.Steam.Lobby.Data
{
    public class RequestLobbyDataResult
    {
        private bool isSuccess;
        private ulong lobbyId;
        public RequestLobbyDataResult(bool _isSuccess, ulong _lobbyId) {
            isSuccess = _isSuccess;
            lobbyId = _lobbyId;
        }

        public bool IsSuccess => isSuccess;
        public ulong LobbyId => lobbyId;
    }
}
