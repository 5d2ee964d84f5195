using Newtonsoft.Json.Linq;
using Quantum.Core.Data.Transient;
using System;

namespace Quantum.Seed.Modules.Player.Data {
    public class PlayerSession : Transient<PlayerSession> {
        public override bool skipSaveLoadIfConnectAsClient => false;

        protected override void setup() {
            base.setup();
            mergeAttributes(getDefaultAttributes());
        }

        private JObject getDefaultAttributes() {
            return new JObject {
                { "starting_session", getStartingSession() },
                { "starting_session_utc", getStartingSessionUtc() },
            };
        }

        public string getStartingSession() {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string getStartingSessionUtc() {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        }

    }
}
