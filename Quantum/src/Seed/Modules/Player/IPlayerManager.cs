/*
 * Local player service with a load and unload lifecycle and read access to uuid, names and Steam
 * id, an offline data record and the online player. It can request online data by net id, update
 * the offline record from an IOnlinePlayerData, return complete user data as a JObject, and take
 * an injected IPlayerFactory.
 */
using Quantum.Core.Data.Transient;
using Quantum.Seed.Modules.Player.Data;

namespace Quantum.Seed.Modules.Player {
    public interface IPlayerManager {
        void load();
        string getPlayerUuid();
        string getPlayerName();
        string getSteamId();
        string getSteamName();
        IOfflinePlayerData getPlayerData();
        IOnlinePlayer getOnlinePlayer();
        void setPlayerName(string _name);
        Newtonsoft.Json.Linq.JObject getCompleteUserData();
        ITransient requestOnlinePlayerData(uint _netId);
        void updateOfflinePlayerData(IOnlinePlayerData _onlinePlayerData);
        void setPlayerFactory(IPlayerFactory _playerFactory);
        void unload();
    }
}
