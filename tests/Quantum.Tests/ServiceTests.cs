/*
 * Tests the tracker, feedback, gallery, REST login and kill-switch clients against the in-process
 * Store server at Services.Urls. ServiceBase gives the tests Boot (facade with players, network
 * manager and version, then load), locked reads of Store lists, a loopback URL where nothing
 * listens, and double Base64 to match stored feedback. Store lists are shared by every test, so
 * each test reads from a count it took first, filters by product id, or uses Guid-based values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Quantum.Libraries.Internal.Rest.Auth;
using Quantum.Libraries.Internal.Rest.Request;
using Quantum.Libraries.Internal.Rest.RTSnapper;
using Quantum.Libraries.Internal.Rest.UnityAuth;
using Quantum.Libraries.Internal.Rest.UnityRequest;
using Quantum.Seed.Modules.MainMenu;
using Quantum.Seed.Modules.Multiplayer;
using Quantum.Seed.Modules.Player;
using Quantum.Seed.Modules.ServerRequest;
using Quantum.Seed.Modules.ServerRequest.EventTracker;
using Quantum.Seed.Modules.ServerRequest.Feedback;
using Quantum.Seed.Modules.Version;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using SeedFacade = Quantum.Seed.Facades.Seed;

namespace Quantum.Tests
{
    // The game's own player manager: the framework leaves it abstract.
    public class ServicePlayers : PlayerManagerLogic { }

    /// <summary>
    /// Members named in PascalCase and in upper snake case show how enum names become targets:
    /// LevelStart becomes "level-start", and BUY_ITEM with its ITEM value becomes "buy-big-sword".
    /// </summary>
    public enum ServiceEvent { LevelStart, BUY_ITEM }

    public abstract class ServiceBase : Engine
    {
        /// <summary>
        /// The first service URL with any trailing slash removed, so paths can be appended after
        /// "/".
        /// </summary>
        protected static string Url => Services.Urls.First().TrimEnd('/');

        // The boot object a scene holds: the facade with its player manager, network manager and version.
        protected static void Boot(int productId)
        {
            var go = new GameObject("Seed");
            // Inactive until all fields are set, so the facade's Awake sees them.
            go.SetActive(false);
            var seed = go.AddComponent<SeedFacade>();
            StandInHost.SetField(seed, "trackerProductId", productId);
            StandInHost.SetField(seed, "playerManagerLogic", go.AddComponent<ServicePlayers>());
            StandInHost.SetField(seed, "networkManager", go.AddComponent<BasicQuantumNetworkManager>());
            StandInHost.SetField(seed, "version", ScriptableObject.CreateInstance<GameVersion>());
            go.SetActive(true);
            seed.load();
        }

        /// <summary>
        /// Copies entries from index from onward under the Store's lock, so the server can keep
        /// adding while the test reads.
        /// </summary>
        protected static List<JsonObject> Since(List<JsonObject> list, int from) { lock (Store) return list.Skip(from).ToList(); }

        protected static int Count(List<JsonObject> list) { lock (Store) return list.Count; }

        // An address on this machine where nothing listens.
        protected static string ClosedUrl()
        {
            // Port 0 makes the OS pick a free port. Once the listener stops, a connection to that
            // port is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        /// <summary>
        /// UTF-8 bytes to Base64, then the same again on that result.
        /// </summary>
        protected static string B64Twice(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(text))));
    }

    public class ServiceTrackerTests : ServiceBase
    {
        /// <summary>
        /// Each tracker test starts enabled with debug off, whatever state an earlier test left
        /// behind.
        /// </summary>
        public ServiceTrackerTests() => SeedFacade.Tracker.setEnabled(true).setDebugMode(false);

        [Fact]
        public void BootAndGameEventsReachTheProductsServer()
        {
            int from = Count(Store.TrackedEvents);
            Boot(46);
            SeedFacade.Tracker.track(EMainMenuEventTracker.CLICK_NEW_GAME, new JObject { ["slot"] = 2 });
            SeedFacade.Tracker.track(ServiceEvent.LevelStart, null, null, EnumFormatter.PascalCase);
            SeedFacade.Tracker.track(ServiceEvent.BUY_ITEM, null, new JObject { ["ITEM"] = "Big Sword" });
            // Four events are expected: init-game from Boot plus the three tracked here.
            Assert.True(StandInHost.RunUntil(() => Count(Store.TrackedEvents) >= from + 4));

            var got = Since(Store.TrackedEvents, from);
            Assert.Equal(new[] { "buy-big-sword", "click-new-game", "init-game", "level-start" }, got.Select(e => (string)e["target"]).OrderBy(t => t));
            var click = got.Single(e => (string)e["target"] == "click-new-game");
            Assert.Equal(46, (int)click["product_id"]);
            Assert.Equal("production", (string)click["environment"]);
            // content arrives as serialized JSON text. The init-game event sends an empty object.
            Assert.Equal("{\"slot\":2}", (string)click["content"]);
            Assert.Equal("{}", (string)got.Single(e => (string)e["target"] == "init-game")["content"]);
            // user is itself JSON text holding the app version, the single-player status and an
            // empty player name.
            var user = JObject.Parse((string)click["user"]);
            Assert.Equal(Application.version, (string)user["version"]);
            Assert.Equal("singleplayer", (string)user["multiplayer_status"]);
            Assert.Equal("", (string)user["player_name"]);
        }

        [Fact]
        public void DisabledAndLocalTrackersSendNothingUnlessDebugging()
        {
            Boot(47);
            // Waits for this boot's init-game so it cannot arrive after the starting count is
            // taken.
            Assert.True(StandInHost.RunUntil(() => Since(Store.TrackedEvents, 0).Any(e => (int)e["product_id"] == 47)));
            var tracker = SeedFacade.Tracker;
            int from = Count(Store.TrackedEvents);
            try
            {
                tracker.setEnabled(false).track(EMainMenuEventTracker.CLICK_QUIT);
                StandInHost.RunFrames(2);
                Assert.Equal(from, Count(Store.TrackedEvents));

                tracker.setEnabled(true);
                // In the editor nothing is sent unless debug mode is on, and then the event is
                // marked "local".
                Environment.SetEnvironmentVariable("UNITY_STANDIN_EDITOR", "1");
                tracker.track(EMainMenuEventTracker.CLICK_SETTINGS);
                StandInHost.RunFrames(2);
                Assert.Equal(from, Count(Store.TrackedEvents));

                tracker.setDebugMode(true).track(EMainMenuEventTracker.CLICK_CONTINUE);
                Assert.True(StandInHost.RunUntil(() => Count(Store.TrackedEvents) > from));
                var sent = Assert.Single(Since(Store.TrackedEvents, from));
                Assert.Equal("click-continue", (string)sent["target"]);
                Assert.Equal("local", (string)sent["environment"]);
            }
            finally
            {
                // Clears the variable and debug mode even if an assert fails, so later tests see
                // normal behaviour.
                Environment.SetEnvironmentVariable("UNITY_STANDIN_EDITOR", null);
                tracker.setDebugMode(false);
            }
        }
    }

    public class ServiceFeedbackTests : ServiceBase
    {
        [Fact]
        public void FeedbackReachesTheServerEncoded()
        {
            Boot(46);
            // A Guid makes the content unique, so Single can find this test's record.
            string content = "Fish die at night " + Guid.NewGuid();
            FeedbackData done = null, failed = null;
            SeedFacade.Feedback.send("Ana", "ana@example.org", content, "{\"day\":3}", d => done = d, d => failed = d);
            Assert.True(StandInHost.RunUntil(() => done != null || failed != null));

            Assert.Null(failed);
            Assert.Equal(EFeedbackStatus.SUCCEED_FEEDBACK_SUBMITTED, done.Status);
            JsonObject stored;
            // Every text field is stored double Base64-encoded, so the record is matched by
            // encoding the sent values the same way.
            lock (Store) stored = Store.Feedback.Single(f => (string)f["content"] == B64Twice(content));
            Assert.Equal(46, (int)stored["product_id"]);
            Assert.Equal(B64Twice("Ana"), (string)stored["sender_name"]);
            Assert.Equal(B64Twice("ana@example.org"), (string)stored["sender_email"]);
            Assert.Equal(B64Twice("{\"day\":3}"), (string)stored["saved_data"]);
            Assert.Equal(B64Twice(Application.version), (string)stored["version"]);
        }

        [Fact]
        public void MissingSenderAndUnreachableServerReportErrors()
        {
            Boot(46);
            int from = Count(Store.Feedback);
            var errors = new List<FeedbackData>();
            // An empty sender name or email fails at once with ERROR_CONTENT, before anything is
            // sent. The checks below run without waiting a frame.
            SeedFacade.Feedback.send("", "ana@example.org", "x", null, null, errors.Add);
            SeedFacade.Feedback.send("Ana", "", "x", null, null, errors.Add);
            Assert.Equal(new[] { EFeedbackStatus.ERROR_CONTENT, EFeedbackStatus.ERROR_CONTENT }, errors.Select(e => e.Status));
            Assert.Equal(new[] { "Sender Name tidak boleh kosong.", "Sender Email tidak boleh kosong." }, errors.Select(e => e.ErrorMessage));

            // Points feedback at a port where nothing listens, so the send fails with
            // ERROR_CONNECTION and its message starts with "[0] ".
            SeedFacade.Feedback.setRequestData(new FeedbackRequestData { BaseUrl = ClosedUrl() });
            try
            {
                bool completed = false;
                SeedFacade.Feedback.send("Ana", "ana@example.org", "x", null, _ => completed = true, errors.Add);
                Assert.True(StandInHost.RunUntil(() => errors.Count == 3));
                Assert.False(completed);
                Assert.Equal(EFeedbackStatus.ERROR_CONNECTION, errors[2].Status);
                Assert.StartsWith("[0] ", errors[2].ErrorMessage);
            }
            finally
            {
                // Restores the default request data so later feedback tests reach the server.
                SeedFacade.Feedback.setRequestData(new FeedbackRequestData());
            }
            StandInHost.RunFrames(1);
            // None of the three sends stored anything on the server.
            Assert.Equal(from, Count(Store.Feedback));
        }
    }

    public class ServiceGalleryTests : ServiceBase
    {
        /// <summary>
        /// Wraps a callback-style request: runs frames until the callback fires, then returns its
        /// JSON (null on failure) and the request.
        /// </summary>
        static (JObject, UnityWebRequest) Call(Action<Action<JObject, UnityWebRequest>> send)
        {
            JObject result = null;
            UnityWebRequest request = null;
            send((j, r) => { result = j; request = r; });
            Assert.True(StandInHost.RunUntil(() => request != null));
            return (result, request);
        }

        static int[] Ids(JObject list) => list["data"].Select(o => (int)o["id"]).ToArray();

        [Fact]
        public void UploadListConfirmAndRemove()
        {
            var gallery = CommonServerRequest.getInstance();
            // A Guid keeps the listing to this test's uploads. The "+", space and "&" have to come
            // back intact for the identifier filter to match.
            string identifier = Guid.NewGuid().ToString("N") + "+bay & reef";
            // A 2 × 1 RGBA32 texture needs exactly 2 × 1 × 4 = 8 bytes.
            var texture = new Texture2D(2, 1, TextureFormat.RGBA32, false, false);
            texture.LoadRawTextureData(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
            int pond = (int)Call(cb => gallery.sendGallery(identifier, "Pond", texture, cb)).Item1["data"]["id"];
            int farm = (int)Call(cb => gallery.sendGallery(identifier, "Farm", texture, cb)).Item1["data"]["id"];
            lock (Store)
            {
                var obj = Store.Objects[pond];
                // The upload is stored in group "FBS" as "<name>.jpeg" with metadata type
                // "gallery", and its bytes are the texture's JPEG encoding.
                Assert.Equal(("FBS", "Pond", "Pond.jpeg", "gallery"), ((string)obj["group"], (string)obj["name"], (string)obj["file"]["name"], (string)obj["metadata"]["type"]));
                Assert.Equal(texture.EncodeToJPG(), Store.ObjectFiles[pond]);
                Store.Objects[farm]["metadata"]["starred"] = 1; // an editor stars it on the site
            }

            // The starred farm sorts before pond, so a limit of 1 leaves only farm.
            Assert.Equal(new[] { farm, pond }, Ids(Call(cb => gallery.getPublicGalleries(identifier, 5, cb)).Item1));
            Assert.Equal(new[] { farm }, Ids(Call(cb => gallery.getPublicGalleries(identifier, 1, cb)).Item1));
            // Featured lists hold starred galleries only.
            Assert.Contains(farm, Ids(Call(cb => gallery.getFeaturedGalleries(cb)).Item1));
            Assert.DoesNotContain(pond, Ids(Call(cb => gallery.getFeaturedGalleries(cb)).Item1));

            Assert.DoesNotContain(pond, Ids(Call(cb => gallery.getEditorChoiceGalleries(cb)).Item1));
            // Confirming admin choice sets admin_choice to 1, which moves pond into the
            // editor-choice list.
            Assert.Equal(1, (int)Call(cb => gallery.sendConfirmAdminChoice(pond, cb)).Item1["data"]["metadata"]["admin_choice"]);
            Assert.Contains(pond, Ids(Call(cb => gallery.getEditorChoiceGalleries(cb)).Item1));

            Assert.Equal(pond, (int)Call(cb => gallery.removeGallery(pond, cb)).Item1["data"]["id"]);
            lock (Store) Assert.False(Store.Objects.ContainsKey(pond));
            // A second removal of the same id gets 404 as a protocol error and a null JSON result.
            var (again, request) = Call(cb => gallery.removeGallery(pond, cb));
            Assert.Null(again);
            Assert.Equal((UnityWebRequest.Result.ProtocolError, 404L), (request.result, request.responseCode));
        }
    }

    public class ServiceLoginTests : ServiceBase
    {
        /// <summary>
        /// A unique username per call, so registering never collides with an account from another
        /// test.
        /// </summary>
        static JObject Account() => new JObject { ["username"] = "ana" + Guid.NewGuid().ToString("N"), ["password"] = "pond" };

        /// <summary>
        /// Cloned under the lock, so the caller holds a copy the server thread cannot change.
        /// </summary>
        static JsonNode Document(string path) { lock (Store) return Store.Documents.TryGetValue(path, out var doc) ? doc.DeepClone() : null; }

        [Fact]
        public async Task RestClientLoginStoresTheBearerToken()
        {
            APIClient.initBaseUrl(Url + "/api/");
            var api = APIClient.getInstance();
            // After inject, a successful login on any new BearerLoginRegister leaves its token on
            // this client.
            BearerLoginRegister.inject(api);
            string path = "saves/" + Guid.NewGuid().ToString("N");

            // Before any login, an authenticated request throws instead of being sent.
            await Assert.ThrowsAsync<NullReferenceException>(() => api.sendPutAsync<JObject>(path, new JObject { ["coins"] = 1 }, true));
            var account = Account();
            var registered = await new BearerLoginRegister().loginOrRegisterAsync("register", account);
            Assert.True(registered.IsSuccessful);

            var put = await api.sendPutAsync<JObject>(path, new JObject { ["coins"] = 5 }, true);
            Assert.Equal(HttpStatusCode.OK, put.StatusCode);
            Assert.Equal(5, (int)Document("/api/" + path)["coins"]);

            // A refused login keeps the token from before.
            account["password"] = "wrong";
            Assert.Equal(HttpStatusCode.Unauthorized, (await new BearerLoginRegister().loginOrRegisterAsync("login", account)).StatusCode);
            // The token from registration still authorizes the delete.
            Assert.Equal(HttpStatusCode.OK, (await api.sendDeleteAsync<JObject>(path, true)).StatusCode);
            Assert.Null(Document("/api/" + path));
        }

        [Fact]
        public void UnityClientLoginStoresTheBearerToken()
        {
            var api = new UnityAPIClient(APIEndpoint.BaseApiUrl);
            UnityBearerLoginRegister.inject(api);
            Assert.True(api.isTokenNull());
            string path = "saves/" + Guid.NewGuid().ToString("N");
            bool called = false;
            var log = new StringWriter();
            var console = Console.Out;
            // Console output is captured because the Unity client reports a missing login by
            // logging rather than throwing.
            Console.SetOut(log);
            try
            {
                api.sendPost<JObject>(path, new JObject { ["coins"] = 1 }, (_, _) => called = true, true);
                api.sendMultipartPostWithHeaders<JObject>(new Dictionary<string, string>(), Url + "/api/" + path, new List<IMultipartFormSection>(), (_, _) => called = true, true);
                StandInHost.RunFrames(2);
            }
            finally
            {
                Console.SetOut(console);
            }
            // Two log entries for the two sends, counted as pieces after the split minus one.
            // Neither callback runs.
            Assert.Equal(2, log.ToString().Split("NullReferenceException: Please login first").Length - 1);
            Assert.False(called);

            UnityWebRequest login = null;
            new UnityBearerLoginRegister().loginOrRegister("register", Account(), (_, r) => login = r);
            Assert.True(StandInHost.RunUntil(() => login != null));
            Assert.Equal(UnityWebRequest.Result.Success, login.result);
            // Registering through the Unity login fills this client's token.
            Assert.False(api.isTokenNull());

            JObject saved = null;
            api.sendPost<JObject>(path, new JObject { ["coins"] = 5 }, (j, _) => saved = j, true);
            Assert.True(StandInHost.RunUntil(() => saved != null));
            Assert.Equal(5, (int)saved["coins"]);
            Assert.Equal(5, (int)Document("/api/" + path)["coins"]);

            UnityWebRequest deleted = null;
            // The delete succeeds with 200 and the stored document is gone.
            api.sendDeleteWithHeaders<JObject>(new Dictionary<string, string>(), path, (_, r) => deleted = r, true);
            Assert.True(StandInHost.RunUntil(() => deleted != null));
            Assert.Equal(200L, deleted.responseCode);
            Assert.Null(Document("/api/" + path));
        }
    }

    public class ServiceKillSwitchTests : ServiceBase
    {
        [Fact]
        public void RTSnapperAnswersFalseWithNoReachableServer()
        {
            // The process's proxy setting sends the check to this machine, where nothing listens.
#pragma warning disable SYSLIB0014
            var proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy(ClosedUrl());
            try
            {
                bool? enabled = null;
                RTSnapper.getInstance().isAppEnabled(e => enabled = e);
                // The answer comes back before isAppEnabled returns, and with no reachable server
                // it is false.
                Assert.False(enabled);
            }
            finally
            {
                // Restores the process's proxy even if the assert fails.
                WebRequest.DefaultWebProxy = proxy;
            }
#pragma warning restore SYSLIB0014
        }
    }
}
