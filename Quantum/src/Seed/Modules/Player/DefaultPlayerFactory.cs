using System;
using Newtonsoft.Json.Linq;
using Quantum.Core.Objects;
using Quantum.Seed.Modules.Player.Data;

namespace Quantum.Seed.Modules.Player {
    /// <summary>
    /// Sits on the player manager's object: makes the local player's offline data once and fresh
    /// online data for every spawned player.
    /// </summary>
    public class DefaultPlayerFactory : MonoObject, IPlayerFactory {
        private IOfflinePlayerData offlinePlayerData;

        /// <summary>
        /// Later calls return the data made by the first one.
        /// </summary>
        public virtual IOfflinePlayerData createOfflinePlayerData() {
            if (offlinePlayerData != null) {
                return offlinePlayerData;
            }

            offlinePlayerData = OfflinePlayerData.make(new JObject {
                { PlayerDataAttribute.UUID, Guid.NewGuid().ToString() },
                { PlayerDataAttribute.STEAM_ID, Facades.Seed.Steam.getSteamId() },
                { PlayerDataAttribute.STEAM_NAME, Facades.Seed.Steam.getSteamName() }
            });
            return offlinePlayerData;
        }

        public virtual IOnlinePlayerData createOnlinePlayerData() {
            return OnlinePlayerData.make();
        }

        public virtual IOfflinePlayerData getOfflinePlayerData() {
            return offlinePlayerData;
        }
    }
}
