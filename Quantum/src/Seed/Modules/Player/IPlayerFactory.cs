/*
 * Creates offline and online player data, and returns an offline data instance through
 * getOfflinePlayerData.
 */
using Quantum.Seed.Modules.Player.Data;

namespace Quantum.Seed.Modules.Player {
    public interface IPlayerFactory {
        IOfflinePlayerData createOfflinePlayerData();
        IOnlinePlayerData createOnlinePlayerData();
        IOfflinePlayerData getOfflinePlayerData();
    }
}
