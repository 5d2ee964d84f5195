/*
 * Configures the per-connection player record that the registry shares, with the same multiplayer
 * keys as OfflinePlayerData plus NET_ID, and typed access to that network ID.
 */
using Quantum.Core.Data.Transient;
using System.Collections.Generic;

namespace Quantum.Seed.Modules.Player.Data {
    public class OnlinePlayerData : BasePlayerData<OnlinePlayerData>, IOnlinePlayerData {

        /// <summary>
        /// Returns true, whereas the offline data and the session override
        /// skipSaveLoadIfConnectAsClient to false instead.
        /// </summary>
        public override bool skipSaveLoad => true;

        protected override void setup() {
            base.setup();
            List<string> publicKeys = new List<string> {
                PlayerDataAttribute.STEAM_ID,
                PlayerDataAttribute.STEAM_NAME,
                PlayerDataAttribute.PLAYER_NAME,
                PlayerDataAttribute.NET_ID,
                PlayerDataAttribute.UUID
            };
            setMultiplayerAttributeKeys(publicKeys);
        }

        public void setNetId(uint _netId) {
            setAttribute(PlayerDataAttribute.NET_ID, _netId);
        }

        public uint getNetId() {
            return getAttribute<uint>(PlayerDataAttribute.NET_ID);
        }

    }

}
