/*
 * Player record built on ITransient, with a read-only uuid and a getter and setter each for player
 * name, Steam id and Steam name.
 */
using Quantum.Core.Data.Transient;
using UnityEngine.Events;

namespace Quantum.Seed.Modules.Player.Data {
    public interface IPlayerData : ITransient {
        string getUuid();
        string getPlayerName();
        string getSteamId();
        string getSteamName();
        void setPlayerName(string _name);
        void setSteamId(string _steamId);
        void setSteamName(string _steamName);
    }
}
