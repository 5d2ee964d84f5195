/*
 * Acts as a singleton gateway to the single PlayerSession transient. start forces its creation
 * early, and each call goes back to firstOrCreate rather than caching the result.
 */
using Newtonsoft.Json.Linq;
using Quantum.Core.Common;
using Quantum.Core.Data.Transient;
using Quantum.Seed.Modules.Player.Data;

namespace Quantum.Seed.Modules.Player {
    public class PlayerSessionManager : Singleton<PlayerSessionManager> {

        public void start() {
            getData();
        }

        private PlayerSession getData() {
            return (PlayerSession) Transient<PlayerSession>.firstOrCreate();
        }

        public PlayerSession getPlayerSession() {
            return getData();
        }
    }

}
