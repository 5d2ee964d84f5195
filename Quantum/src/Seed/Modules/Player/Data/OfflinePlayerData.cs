/*
 * Configures the locally kept copy of a player's data, marking its Steam ID, Steam name, player
 * name and UUID as the multiplayer attribute keys.
 */
using System.Collections.Generic;

namespace Quantum.Seed.Modules.Player.Data {

    public class OfflinePlayerData : BasePlayerData<OfflinePlayerData>, IOfflinePlayerData {

        public override bool skipSaveLoadIfConnectAsClient => false;

        protected override void setup() {
            base.setup();
            // NET_ID is left out here, unlike in OnlinePlayerData.
            List<string> publicKeys = new List<string> {
                PlayerDataAttribute.STEAM_ID,
                PlayerDataAttribute.STEAM_NAME,
                PlayerDataAttribute.PLAYER_NAME,
                PlayerDataAttribute.UUID,
            };
            setMultiplayerAttributeKeys(publicKeys);
        }
    }
}
