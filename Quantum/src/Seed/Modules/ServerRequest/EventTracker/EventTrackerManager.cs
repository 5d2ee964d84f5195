/*
 * Sends analytics events as POST requests. An enum value, with optional substitutions from a
 * custom tracker object, becomes a kebab-case target name sent with the environment, a content
 * payload and the player's user data. Fluent setters on the singleton set product id, endpoint
 * data, headers, debug logging and an on/off switch before track is called. TrackerPlayerData is a
 * plain set of player fields serialized under their property names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quantum.Core.Common;
using Quantum.Core.Data;
using Quantum.Seed.Facades;
using Quantum.Libraries.Internal.Rest.UnityRequest;
using Quantum.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Quantum.Seed.Modules.ServerRequest.EventTracker {
    public class EventTrackerManager : Singleton<EventTrackerManager> {
        private readonly IUnityAPIRequest unityRequest;

        /// <summary>
        /// A fixed culture keeps ToLower results independent of the machine's current culture.
        /// </summary>
        private readonly CultureInfo cultureInfo = new CultureInfo("en-US", false);
        private bool debugMode;
        private EventTrackerData eventTrackerData = new EventTrackerData();
        private TalroZoHeaderData talroZoHeaderData = new TalroZoHeaderData();

        private int productId;

        public EventTrackerManager() {
            // The client starts with the default EventTrackerData base URL; setEventTrackerData
            // later points the same client at a new one.
            unityRequest = new UnityAPIClient(eventTrackerData.BaseUrl);
        }

        private bool trackingEnabled = true;
        public EventTrackerManager setEnabled(bool _enabled) {
            trackingEnabled = _enabled;

            return this;
        }

        public EventTrackerManager setProductId(int _productId) {
            productId = _productId;
            return this;
        }

        public EventTrackerManager setDebugMode(bool _debugMode) {
            debugMode = _debugMode;
            return this;
        }

        public EventTrackerManager setHeaderData(TalroZoHeaderData _talroZoHeaderData) {
            talroZoHeaderData = _talroZoHeaderData;
            return this;
        }

        public EventTrackerManager setEventTrackerData(EventTrackerData _eventTrackerData) {
            eventTrackerData = _eventTrackerData;
            unityRequest.setBaseUrl(_eventTrackerData.BaseUrl);

            return this;
        }

        /// <summary>
        /// Fills {product_id} in the endpoint template; productId is 0 until setProductId is
        /// called.
        /// </summary>
        string getEndpoint() {
            return eventTrackerData.Endpoint.Replace("{product_id}", productId.ToString());
        }

        public void track(Enum _eEventTracker, JObject _content = null, JObject _customTracker = null, EnumFormatter _formatter = EnumFormatter.ScreamingSnakeCase) {
            // Local runs without debug mode only log and return. This check comes before the
            // enabled switch, so the log appears even when tracking is disabled.
            if(EnvironmentChecker.isLocal() && !debugMode) {
                Debug.Log($"{nameof(EventTracker)}: Don't send local tracker {_eEventTracker} | {_content}");
                return;
            }

            if (!trackingEnabled)
                return;

            // Null content and a null custom tracker become empty objects; with no custom keys,
            // the target name is the plain enum name.
            if (_content == null)
                _content = new JObject();

            if (_customTracker == null)
                _customTracker = new JObject();

            var _jsonData = getTrackingData(_eEventTracker, _content, _customTracker, _formatter);

            if (debugMode)
                Debug.Log($"[EventTracker] Request {_jsonData}");

            unityRequest.sendPostWithHeaders(
                talroZoHeaderData.getData(),
                getEndpoint(),
                _jsonData,
                (JObject _result, UnityWebRequest _) => {
                    // The response is only logged, and only in debug mode.
                    if (debugMode)
                        Debug.Log($"[EventTracker] Response {_result}");
                });
        }

        /// <summary>
        /// Content and user data are sent as compact JSON strings, not nested objects. All four key
        /// names come from eventTrackerData.
        /// </summary>
        private JObject getTrackingData(Enum _eEventTracker, JObject _content, JObject _customTracker, EnumFormatter _formatter = EnumFormatter.ScreamingSnakeCase) {
            var _customTrackerResult = getCustomTracker(_eEventTracker, _customTracker);

            var _targetKey = getTargetKey(_customTrackerResult, _formatter);
            var _result = new JObject {
                [eventTrackerData.EnvironmentKey] = EnvironmentChecker.getEnvironment(),
                [eventTrackerData.TargetKey] = _targetKey,
                [eventTrackerData.ContentKey] = _content.ToString(Formatting.None),
                [eventTrackerData.UserKey] = Facades.Seed.Player.getCompleteUserData().ToString(Formatting.None)
            };

            return _result;
        }

        /// <summary>
        /// For PascalCase, a dash goes before each upper-case letter after the first and everything
        /// is lowered, so PlayerJoined becomes player-joined; Trim drops dashes at either end. The
        /// default path lowers the text and turns underscores into dashes, so PLAYER_JOINED also
        /// becomes player-joined.
        /// </summary>
        private string getTargetKey(string _key, EnumFormatter _formatter) {
            // PascalCase key to lower kebab-case
            if (_formatter == EnumFormatter.PascalCase)
                return string.Concat(_key.Select((_c, _i) => _i > 0 && char.IsUpper(_c) ? "-" + char.ToLower(_c) : char.ToLower(_c).ToString())).Trim('-');

            // SCREAMING_SNAKE_CASE key to lower kebab-case (default)
            return _key.ToLower(cultureInfo).Replace("_", "-");
        }

        /// <summary>
        /// Each custom key is replaced as a plain substring of the enum name by its value, with
        /// spaces turned into underscores. LEVEL_X_DONE with X set to Forest Map gives
        /// LEVEL_Forest_Map_DONE, and any other X in the name would change too.
        /// </summary>
        string getCustomTracker(Enum _eEventTracker, JObject _customTracker) {
            var _result = _eEventTracker.ToString();
            foreach (KeyValuePair<string, JToken> _item in _customTracker)
                _result = _result.Replace(_item.Key, _item.Value.ToString().Replace(" ", "_"));

            return _result;
        }
    }

    public class TrackerPlayerData : IData {
        public string SteamId { get; set; }
        public string SteamName { get; set; }
        public string PlayerName { get; set; }
        public string StartingSession { get; set; }
        public string StartingSessionUtc { get; set; }
        public string Version { get; set; }
        public string MultiplayerStatus { get; set; }
        public string MultiplayerMemberStatus { get; set; }

        /// <summary>
        /// Anonymous-object serialization keeps the PascalCase property names as JSON keys, and
        /// unset properties appear as nulls.
        /// </summary>
        public virtual JObject toJson() {
            return JObject.FromObject(new {
                SteamId,
                SteamName,
                PlayerName,
                StartingSession,
                StartingSessionUtc,
                Version,
                MultiplayerStatus,
                MultiplayerMemberStatus
            });
        }
    }
}
