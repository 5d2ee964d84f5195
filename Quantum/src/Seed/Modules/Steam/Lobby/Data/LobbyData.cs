/*
 * Holds the id and name of a Steam lobby and of its host. The values are set once in the
 * constructor and read through getters.
 */
namespace Quantum.Seed.Modules.Steam.Lobby.Data
{
    public class LobbyData
    {
        private ulong lobbyId;
        private string lobbyName;
        private ulong hostId;
        private string hostName;

        public LobbyData(ulong _lobbyId, string _lobbyName, ulong _hostId, string _hostName) {
            lobbyId = _lobbyId;
            lobbyName = _lobbyName;
            hostId = _hostId;
            hostName = _hostName;
        }

        public ulong getLobbyId() {
            return lobbyId;
        }

        public string getLobbyName() {
            return lobbyName;
        }

        public ulong getHostId() {
            return hostId;
        }

        public string getHostName() {
            return hostName;
        }

        public bool isHost(ulong _userId) {
            return hostId == _userId;
        }

        /// <summary>
        /// SteamLobby keeps a copy like this as the latest lobby when it leaves the current one.
        /// </summary>
        public LobbyData clone() {
            return new LobbyData(lobbyId, lobbyName, hostId, hostName);
        }
    }
}
