/*
 * Gives player data objects typed getters and setters over the attribute store inherited from
 * Transient. Each one is keyed by a PlayerDataAttribute constant, so the offline and online
 * subclasses share the same name, Steam and UUID fields.
 */
using Newtonsoft.Json.Linq;
using Quantum.Core.Data.Transient;

namespace Quantum.Seed.Modules.Player.Data {
    public abstract class BasePlayerData<TTransient> : Transient<TTransient>, IPlayerData where TTransient : ITransient, new() {

        protected BasePlayerData() {

        }

        /// <summary>
        /// No setter for the UUID exists here; this only reads whatever value the attribute store
        /// already holds.
        /// </summary>
        public string getUuid() {
            return getAttribute<string>(PlayerDataAttribute.UUID);
        }

        public void setPlayerName(string _name) {
            setAttribute(PlayerDataAttribute.PLAYER_NAME, _name);
        }

        public string getPlayerName() {
            return getAttribute<string>(PlayerDataAttribute.PLAYER_NAME);
        }

        public void setSteamId(string _steamId) {
            setAttribute(PlayerDataAttribute.STEAM_ID, _steamId);
        }

        public string getSteamId() {
            return getAttribute<string>(PlayerDataAttribute.STEAM_ID);
        }

        public void setSteamName(string _steamName) {
            setAttribute(PlayerDataAttribute.STEAM_NAME, _steamName);
        }

        public string getSteamName() {
            return getAttribute<string>(PlayerDataAttribute.STEAM_NAME);
        }

    }

}
