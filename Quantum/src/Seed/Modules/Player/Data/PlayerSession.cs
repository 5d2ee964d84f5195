/*
 * Stamps the start of the session in local time and in UTC when the transient is set up, and reads
 * both back as the stored strings.
 */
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
                { "starting_session", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "starting_session_utc", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") },
            };
        }

        public string getStartingSession() {
            return getAttribute<string>("starting_session");
        }

        public string getStartingSessionUtc() {
            return getAttribute<string>("starting_session_utc");
        }

    }
}
