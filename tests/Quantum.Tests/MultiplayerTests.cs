/*
 * Drives the multiplayer modules through scenes built in code: the Mirror network manager with its
 * transport switcher, the Steam lobby, Steam stats and achievements, and the player manager with
 * its online registry. MultiplayerScene builds the network object and an inactive Seed facade
 * object, and each test class adds the parts it needs before activating them. Tests then run
 * frames so queued Steam callbacks and Unity updates happen. After that they check the recorded
 * events, flags and data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using kcp2k;
using Mirror;
using Mirror.FizzySteam;
using Newtonsoft.Json.Linq;
using Quantum.Core.Data.Transient;
using Quantum.Seed.Modules.Multiplayer;
using Quantum.Seed.Modules.Multiplayer.Data;
using Quantum.Seed.Modules.Player;
using Quantum.Seed.Modules.Player.Data;
using Quantum.Seed.Modules.Steam.Lobby;
using Quantum.Seed.Modules.Steam.Lobby.Data;
using Quantum.Seed.Modules.Steam.StatsAndAchievements;
using Quantum.Seed.Modules.Version;
using Steamworks;
using UnityEngine;
using Xunit;
using SeedFacade = Quantum.Seed.Facades.Seed;

namespace Quantum.Tests
{
    // The game's parts of the framework's abstract classes.
    public class MultiplayerKcp : KcpTransport { }
    /// <summary>
    /// Empty subclasses let the abstract player classes be added as components.
    /// </summary>
    public class MultiplayerPlayerManager : PlayerManagerLogic { }
    public class MultiplayerPlayerRegistry : PlayerRegistryLogic { }

    public class MultiplayerStats : DatabaseSteamStats
    {
        /// <summary>
        /// Both stats are registered, and play_time is also placed in the prevent-to-Steam set, so
        /// its Steam value stays 7 while the local value changes.
        /// </summary>
        protected override void initStatsIds() { statsIds.Add("kills"); statsIds.Add("play_time"); }
        protected override void initStatsIdsOfPreventToSteam() { statsIdsOfPreventToSteam.Add("play_time"); }
    }

    public class MultiplayerAchievements : DatabaseSteamAchievements
    {
        protected override void initAchievements()
        {
            // As the tests use them, ACH_HUNTER is met at 10 kills and ACH_VETERAN at 100.
            // getProgress(2) later returns (10, 100), the current kills against that threshold.
            achievements.Add(new AchievementDataSteam(1, 10, "ACH_HUNTER", "kills"));
            achievements.Add(new AchievementDataSteam(2, 100, "ACH_VETERAN", "kills"));
        }
    }

    /// <summary>The boot objects a multiplayer scene holds: the facade, the network manager with its transports.</summary>
    public abstract class MultiplayerScene : Engine
    {
        /// <summary>
        /// Friend id used in every lobby and client test. Its string form is the network address a
        /// client connects to.
        /// </summary>
        protected const ulong Friend = 76561198000000777UL;
        /// <summary>
        /// Event names in the order their handlers fire; tests compare the whole list.
        /// </summary>
        protected readonly List<string> events = new();
        protected BasicQuantumNetworkManager network;
        protected GameObject prefab, boot;
        protected SeedFacade seed;

        /// <summary>
        /// The network object is built inactive so all components can be wired before Unity runs
        /// their Awake and OnEnable. The transports are stored into the switcher's private fields,
        /// then the object is activated and the switcher is handed to the manager. The Seed object
        /// is left inactive for callers to finish and activate.
        /// </summary>
        protected T Network<T>(bool steam = true) where T : MonoBehaviour, ITransportSwitcher
        {
            GameObject go = new GameObject("Network");
            go.SetActive(false);
            network = go.AddComponent<BasicQuantumNetworkManager>();
            T switcher = go.AddComponent<T>();
            StandInHost.SetField(switcher, "kcpTransport", go.AddComponent<KcpTransport>());
            // With steam false the Steam field stays unset, for switchers that only use KCP.
            if (steam) StandInHost.SetField(switcher, "steamTransport", go.AddComponent<FizzySteamworks>());
            prefab = new GameObject("Player");
            prefab.AddComponent<NetworkIdentity>();
            // Mirror spawns this prefab for each player, which is why it carries a
            // NetworkIdentity.
            network.playerPrefab = prefab;
            go.SetActive(true);
            network.setTransportSwitcher(switcher);

            boot = new GameObject("Seed");
            boot.SetActive(false);
            seed = boot.AddComponent<SeedFacade>();
            StandInHost.SetField(seed, "networkManager", network);
            StandInHost.SetField(seed, "version", ScriptableObject.CreateInstance<GameVersion>());
            return switcher;
        }
    }

    public class MultiplayerNetworkTests : MultiplayerScene
    {
        [Fact]
        public void HostingSpawnsThePlayerFromCreatePlayerMessageWithTheEventsInOrder()
        {
            Network<DefaultTransportSwitcher>();
            Transform start = new GameObject("Start").transform;
            start.position = new Vector3(3, 0, 7);
            // The host player is expected at this start position once it spawns.
            NetworkManager.startPositions.Add(start);
            network.Server_OnStartServer += () => events.Add("server started");
            network.Server_OnBeforePlayerSpawned += (go, conn, msg) => events.Add($"before {go.GetComponent<NetworkIdentity>().netId} {msg is CreatePlayerMessage}");
            network.Server_OnPlayerSpawned += (go, conn, msg) => events.Add($"spawned {go.GetComponent<NetworkIdentity>().netId}");
            network.Client_OnClientConnect += () => events.Add("client connected");
            network.Server_OnClientDisconnect += conn => events.Add($"left with player {conn.identity != null}");
            // 0.0426 s is 42.6 ms, which getPingLatency later reports as 43.
            MirrorStandIn.RoundTripTime = 0.0426;

            // Before anything runs, the latency reads 999.
            Assert.Equal(999, network.getPingLatency());
            network.startHost();

            // The before-spawn event still sees netId 0 because the player is not yet spawned; the
            // spawned event shows the assigned id 1.
            Assert.Equal(new[] { "server started", "before 0 True", "spawned 1", "client connected" }, events);
            NetworkIdentity host = network.getLocalPlayer();
            Assert.Equal(new Vector3(3, 0, 7), host.transform.position);
            Assert.Equal(43, network.getPingLatency());
            // The host's own player alone is still a single player game.
            Assert.True(network.isSinglePlayer());
            Assert.Equal(MultiplayerStatus.SINGLEPLAYER, network.getMultiplayerStatus());

            // A second connection that sends CreatePlayerMessage gets its own player, which turns
            // the status into MULTIPLAYER.
            NetworkConnectionToClient friend = MirrorStandIn.ConnectClient();
            MirrorStandIn.Send(friend, new CreatePlayerMessage());
            Assert.True(network.isHost() && network.isHostOrSinglePlayer());
            Assert.Equal(MultiplayerStatus.MULTIPLAYER, network.getMultiplayerStatus());
            Assert.Equal(2, network.server_getPlayers().Count);

            MirrorStandIn.DisconnectClient(friend);
            // The disconnect handler runs while conn.identity is still set. Afterwards only the
            // host player remains spawned.
            Assert.Equal("left with player True", events.Last());
            Assert.Single(NetworkServer.spawned);

            // Hosting again starts from the new host player alone.
            network.stopHost();
            network.startHost();
            Assert.True(network.isSinglePlayer());
            Assert.Single(network.server_getPlayers());
        }

        [Fact]
        public void ConnectingAsClientStopsTheHostAndMakesThisSideAParticipant()
        {
            Network<DefaultTransportSwitcher>();
            network.Client_OnClientDisconnect += () => events.Add("client disconnected");
            network.startHost();
            MirrorStandIn.Send(MirrorStandIn.ConnectClient(), new CreatePlayerMessage());
            Assert.True(network.isHost());

            // Joining another host as client first tears down the local host, which raises the
            // client disconnect event. It then switches to FizzySteamworks and uses the friend id
            // as the address.
            network.connectToOnlineHostAsClient(typeof(FizzySteamworks), Friend.ToString());

            Assert.Equal(new[] { "client disconnected" }, events);
            Assert.False(NetworkServer.active);
            Assert.True(NetworkClient.active);
            Assert.Equal(Friend.ToString(), network.networkAddress);
            Assert.Same(network.GetComponent<FizzySteamworks>(), Transport.active);
            Assert.True(network.isClient() && !network.isHostOrSinglePlayer());

            network.stopClient();
            Assert.False(NetworkClient.active);
            // Once the client stops, latency falls back to 999.
            Assert.Equal(999, network.getPingLatency());
        }

        [Fact]
        public void TransportSwitchersTurnOnExactlyOneTransport()
        {
            Network<DefaultTransportSwitcher>();
            KcpTransport kcp = network.GetComponent<KcpTransport>();
            FizzySteamworks steam = network.GetComponent<FizzySteamworks>();
            // Both transports start disabled until a switch picks one.
            Assert.False(kcp.enabled || steam.enabled);

            network.switchTransport(typeof(KcpTransport));
            Assert.True(kcp.enabled && !steam.enabled);
            Assert.Same(kcp, network.getTransport());
            Assert.Same(kcp, Transport.active);

            network.switchTransport(typeof(FizzySteamworks));
            Assert.True(steam.enabled && !kcp.enabled);
            Assert.Same(steam, Transport.active);
            // Keys are exact types: a subclass switches nothing.
            network.switchTransport(typeof(MultiplayerKcp));
            Assert.Same(steam, network.getTransport());

            StandInHost.Reset();
            // A second scene is built, this time with the KCP-only switcher and no Steam
            // transport.
            Network<KcpOnlyTransportSwitcher>(steam: false);
            kcp = network.GetComponent<KcpTransport>();
            // This switcher rejects the Steam type and leaves KCP disabled. Unlike the default
            // switcher, it accepts the KCP subclass.
            Assert.Throws<ArgumentException>(() => network.switchTransport(typeof(FizzySteamworks)));
            Assert.False(kcp.enabled);
            network.switchTransport(typeof(MultiplayerKcp));
            Assert.True(kcp.enabled);
            Assert.Same(kcp, Transport.active);
        }

        [Fact]
        public void UnloadEndsTheSessionAndDropsListenersUntilLoadRaisesReadyAgain()
        {
            Network<DefaultTransportSwitcher>();
            network.OnReady += () => events.Add("ready");
            network.Server_OnPlayerSpawned += (go, conn, msg) => events.Add("spawned");
            StandInHost.RunFrames(1);
            network.load();
            network.startHost();
            GameObject player = network.getLocalPlayer().gameObject;
            MirrorStandIn.Send(MirrorStandIn.ConnectClient(), new CreatePlayerMessage());
            // The ready event comes from load, so it is first, ahead of the host's and the
            // friend's spawn.
            Assert.Equal(new[] { "ready", "spawned", "spawned" }, events);

            // unload stops the session, destroys the spawned player and removes listeners, so
            // hosting again afterwards adds no events.
            network.unload();

            Assert.True(network.isSinglePlayer());
            Assert.False(NetworkServer.active || NetworkClient.active);
            Assert.True(player == null);
            Assert.Empty(network.server_getPlayers());
            network.startHost();
            network.stopHost();
            Assert.Equal(3, events.Count);

            network.OnReady += () => events.Add("ready again");
            network.load();
            // Calling load twice raises ready only once, so the count rises by one.
            network.load();
            Assert.Equal("ready again", events.Last());
            Assert.Equal(4, events.Count);
        }
    }

    public class MultiplayerLobbyTests : MultiplayerScene
    {
        SteamLobby lobby;

        /// <summary>
        /// Builds a Steam manager, the network and a lobby on the Seed object, adds Bob as a friend
        /// and records lobby events. One frame lets the components start.
        /// </summary>
        void Scene()
        {
            new GameObject("Steam").AddComponent<SteamManager>();
            Network<DefaultTransportSwitcher>();
            lobby = boot.AddComponent<SteamLobby>();
            StandInHost.SetField(seed, "steamLobby", lobby);
            boot.SetActive(true);
            SteamStandIn.AddFriend(Friend, "Bob");
            lobby.OnLobbyCreated += (_, result) => events.Add("created " + result);
            lobby.OnLobbyEntered += (_, _) => events.Add("entered");
            lobby.OnLobbyExit += (_, _) => events.Add("exit");
            lobby.OnOtherPlayerJoined += (_, id) => events.Add("joined " + id);
            lobby.OnOtherPlayerLeft += (_, id) => events.Add("left " + id);
            StandInHost.RunFrames(1);
        }

        [Fact]
        public void HostedLobbySeesAFriendComeAndGoAndLeavingKeepsTheLatestLobby()
        {
            Scene();
            // hostLobby first leaves any current lobby (exit). Then creation is reported, the
            // callback runs and the lobby is entered, in that order.
            lobby.hostLobby(() => events.Add("hosted"));
            StandInHost.RunFrames(1);

            Assert.Equal(new[] { "exit", "created k_EResultOK", "hosted", "entered" }, events);
            LobbyData current = lobby.getCurrentLobby();
            // The default names come from the local Steam name, here Player.
            Assert.Equal("Player's Lobby", current.getLobbyName());
            Assert.Equal("Player", current.getHostName());
            Assert.True(lobby.isHost() && network.isHost());
            Assert.Equal(1, lobby.getNumLobbyMembers());

            events.Clear();
            // Join and leave notices arrive only after a frame is run.
            SteamStandIn.FriendJoinsLobby(Friend, current.getLobbyId());
            StandInHost.RunFrames(1);
            Assert.Equal(2, lobby.getNumLobbyMembers());
            Assert.True(lobby.isPlayerInLobby(Friend));
            SteamStandIn.FriendLeavesLobby(Friend, current.getLobbyId());
            StandInHost.RunFrames(1);
            Assert.Equal(new[] { "joined " + Friend, "left " + Friend }, events);
            Assert.False(lobby.isPlayerInLobby(Friend));

            Assert.True(lobby.inviteToLobby(Friend));
            // The invite is recorded with this lobby's id and the friend's id.
            Assert.Contains((current.getLobbyId(), Friend), SteamStandIn.SentInvites);

            lobby.disconnectCurrentActiveLobby();
            Assert.False(lobby.isJoinedLobby());
            // After leaving, getLatestLobby still returns the lobby just left.
            Assert.Equal(current.getLobbyId(), lobby.getLatestLobby().getLobbyId());
            Assert.Equal("exit", events.Last());
        }

        [Fact]
        public void JoinRequestEntersTheFriendsLobbyAsClientOfItsHost()
        {
            Scene();
            // The friend owns this lobby and publishes its host address and name as lobby data.
            ulong id = SteamStandIn.FriendCreatesLobby(Friend);
            SteamStandIn.FriendSetsLobbyData(Friend, id, "HostAddress", Friend.ToString());
            SteamStandIn.FriendSetsLobbyData(Friend, id, "name", "Bob's Lobby");
            LobbyInvitationData invite = null, request = null;
            lobby.OnInvitedToLobby += (_, data) => invite = data;
            // The join-request handler joins the requested lobby at once. Two frames let the
            // invite, the request and the join callbacks arrive.
            lobby.OnGameLobbyJoinRequested += (_, data) => lobby.joinLobby((request = data).LobbyId);

            SteamStandIn.FriendInvites(Friend, id);
            SteamStandIn.FriendRequestsJoin(Friend, id);
            StandInHost.RunFrames(2);

            // The invite carries the app id as game id while the join request carries 0; both name
            // the inviter Bob.
            Assert.Equal(((ulong)SteamStandIn.AppId, Friend, id, "Bob"), (invite.GameId, invite.InvitingUserId, invite.LobbyId, invite.InvitingUsername));
            Assert.Equal((0UL, Friend, id, "Bob"), (request.GameId, request.InvitingUserId, request.LobbyId, request.InvitingUsername));
            // No created event appears, because this side did not create the lobby.
            Assert.Equal(new[] { "exit", "entered" }, events);
            LobbyData current = lobby.getCurrentLobby();
            Assert.Equal(("Bob's Lobby", Friend, "Bob"), (current.getLobbyName(), current.getHostId(), current.getHostName()));
            Assert.False(lobby.isHost());
            Assert.Equal(2, lobby.getNumLobbyMembers());
            Assert.True(network.isClient());
            // Joining as a non-host connects as client to the HostAddress value, the friend id.
            Assert.Equal(Friend.ToString(), network.networkAddress);

            // Only the next data update answers a request; later ones find no callback.
            var answers = new List<RequestLobbyDataResult>();
            Assert.True(lobby.requestLobbyData(id + 99, answers.Add));
            StandInHost.RunFrames(1);
            SteamStandIn.FriendSetsLobbyData(Friend, id, "map", "forest");
            StandInHost.RunFrames(1);
            // The single answer carries the requested id and IsSuccess false; later updates add
            // nothing.
            Assert.Equal((false, id + 99), (answers.Single().IsSuccess, answers.Single().LobbyId));
        }

        [Fact]
        public void FailedLobbyCreationIsReportedWithoutHosting()
        {
            Scene();
            // With maxConnections at 300, lobby creation fails, the hosted callback never runs and
            // no host starts.
            network.maxConnections = 300;
            lobby.hostLobby(() => events.Add("hosted"));
            StandInHost.RunFrames(2);

            Assert.Equal(new[] { "exit", "created k_EResultFail" }, events);
            Assert.False(lobby.isJoinedLobby());
            Assert.True(network.isSinglePlayer());

            // A full lobby is not entered, and nothing connects to it.
            ulong full = SteamStandIn.FriendCreatesLobby(Friend, maxMembers: 1);
            lobby.joinLobby(full);
            StandInHost.RunFrames(2);
            // Joining the full lobby only adds the exit from leaving the current state; no entered
            // event follows.
            Assert.Equal(new[] { "exit", "created k_EResultFail", "exit" }, events);
            Assert.False(lobby.isJoinedLobby());
            Assert.True(network.isSinglePlayer());
        }
    }

    /// <summary>
    /// Registers itself as the stats observer and counts change notifications.
    /// </summary>
    public class MultiplayerStatsTests : Engine, ISteamStatsAndAchievementsChanged
    {
        int changes;
        readonly SteamStatsAndAchievements stats;

        public void onStatsAndAchievementsChanged() => changes++;

        public MultiplayerStatsTests()
        {
            SteamStatsAndAchievements.getInstance();
            SteamStatsAndAchievements.destroy();
            // Getting and then destroying the singleton discards state from earlier tests before a
            // fresh instance is taken.
            stats = SteamStatsAndAchievements.getInstance();
            // Steam holds kills 4 and play_time 7. The bounds on kills are what later rejects
            // 5000.
            SteamStandIn.DefineStat("kills", 4, 0, 1000);
            SteamStandIn.DefineStat("play_time", 7);
            // ACH_HUNTER also gets a 2 by 2 icon, read back through getAchievementIcon.
            SteamStandIn.DefineAchievement("ACH_HUNTER", "Hunter", "Hunt ten", 2, 2, new byte[16]);
            SteamStandIn.DefineAchievement("ACH_VETERAN", "Veteran", "Hunt a hundred");
            new GameObject("Steam").AddComponent<SteamManager>();
            stats.load<MultiplayerAchievements, MultiplayerStats>();
            stats.observerAddSubscribers(this);
            // The first frame delivers Steam's values; by then the observer has been notified
            // twice.
            StandInHost.RunFrames(1);
        }

        /// <summary>
        /// Reads a stat from the local save JSON under stats.
        /// </summary>
        int Local(string stat) => (int)stats.getSaveData()["stats"][stat];

        [Fact]
        public void StatsEvaluateAchievementsAndSyncToSteamWhileKeptStatsStayLocal()
        {
            Assert.Equal((4, 7, 2), (Local("kills"), Local("play_time"), changes));
            Assert.Equal("Hunter", stats.getAchievements()[0].getAchievementName());

            // kills goes from 4 to 10, which meets ACH_HUNTER and is stored to Steam.
            stats.increaseStat("kills", 6, _evaluateAllAchievements: true, _storeToSteam: true);
            // play_time is in the prevented set, so Steam keeps 7 while the local value becomes
            // 50.
            stats.setStat("play_time", 50, false, true);

            Assert.Equal(10, SteamStandIn.StoredStat("kills"));
            Assert.Equal(7, SteamStandIn.StoredStat("play_time"));
            Assert.Equal(50, Local("play_time"));
            Assert.Equal(new[] { true, false }, stats.getAchievements().Select(a => a.isAchieved()));
            Assert.True(SteamStandIn.StoredAchievement("ACH_HUNTER"));
            Assert.Equal(new Vector2(10, 100), stats.getProgress(2));
            // The count rises from 2 to 5 across these two updates.
            Assert.Equal(5, changes);

            // Direct evaluation writes the flag either way.
            stats.setStat("kills", 3, false);
            // With kills at 3, evaluation clears the flag of achievement 1.
            stats.evaluateAchievement(1);
            Assert.False(stats.getAchievements()[0].isAchieved());
        }

        [Fact]
        public void SaveDataRestoresProgressAfterClearing()
        {
            stats.increaseStat("kills", 6, _evaluateAllAchievements: true, _storeToSteam: true);
            JObject save = stats.getSaveData();

            // Clearing resets Steam to the defined values, 4 kills and no achievement. It also
            // empties the local stats and blanks the achievement names.
            stats.clearStatsAndAchievements();
            Assert.Equal(4, SteamStandIn.StoredStat("kills"));
            Assert.False(SteamStandIn.StoredAchievement("ACH_HUNTER"));
            Assert.Empty(stats.getSaveData()["stats"]);
            Assert.Equal("", stats.getAchievements()[0].getAchievementName());

            // Loading the saved JSON restores kills 10, the achieved flag and the names.
            stats.loadSaveData(save);
            Assert.Equal(10, Local("kills"));
            Assert.True(stats.getAchievements()[0].isAchieved());
            Assert.Equal("Hunter", stats.getAchievements()[0].getAchievementName());
        }

        [Fact]
        public void ValuesSteamRejectsAreReloadedFromSteamWithTheFetchedIcon()
        {
            // The value is accepted locally at once. On the next frame, after Steam rejects it,
            // Steam's 4 is reloaded.
            stats.setStat("kills", 5000, false, true);
            Assert.Equal(5000, Local("kills"));
            StandInHost.RunFrames(1);

            Assert.Equal(4, Local("kills"));
            // The icon is fetched by the achievement's icon id and comes back as the 2 by 2
            // texture defined above.
            Texture2D icon = stats.getAchievementIcon(stats.getAchievements()[0].getIconId());
            Assert.Equal((2, 2), (icon.width, icon.height));
        }
    }

    public class MultiplayerPlayerTests : MultiplayerScene
    {
        [Fact]
        public void SpawnedPlayersGetOnlineDataThatFollowsTheOfflineData()
        {
            // Nulls the static start-local-player delegate and clears the static transient list,
            // so handlers and data from earlier tests don't carry over.
            typeof(OnlinePlayerLogic).GetField(nameof(OnlinePlayerLogic.Client_OnStartLocalPlayer), BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            BaseTransient.getAllTransientInstances().Clear();
            new GameObject("Steam").AddComponent<SteamManager>();
            Network<DefaultTransportSwitcher>();
            // Each spawned player gets OnlinePlayerLogic from the prefab.
            prefab.AddComponent<OnlinePlayerLogic>();
            GameObject players = new GameObject("Players");
            // The players object stays inactive until the registry is wired into the manager and
            // the manager into the facade.
            players.SetActive(false);
            MultiplayerPlayerManager manager = players.AddComponent<MultiplayerPlayerManager>();
            players.AddComponent<DefaultPlayerFactory>();
            GameObject child = new GameObject("Registry");
            child.transform.SetParent(players.transform);
            child.AddComponent<NetworkIdentity>();
            MultiplayerPlayerRegistry registry = child.AddComponent<MultiplayerPlayerRegistry>();
            StandInHost.SetField(manager, "playerRegistry", registry);
            StandInHost.SetField(seed, "playerManagerLogic", manager);
            boot.SetActive(true);
            players.SetActive(true);

            // The player is named Ann before hosting, so the host's online data starts with Ann.
            SeedFacade.Player.load();
            SeedFacade.Player.setPlayerName("Ann");
            network.startHost();

            NetworkIdentity host = network.getLocalPlayer();
            IOnlinePlayerData data = host.GetComponent<OnlinePlayerLogic>().getPlayerData();
            Assert.Same(data, registry.getItems().Single());
            // Online data combines the offline name, the Steam id and name, and the network id.
            Assert.Equal(("Ann", SteamStandIn.UserId.ToString(), "Player", host.netId), (data.getPlayerName(), data.getSteamId(), data.getSteamName(), data.getNetId()));
            Assert.Equal(manager.getPlayerUuid(), data.getUuid());
            Assert.Same(data, manager.requestOnlinePlayerData(host.netId));
            // The network id lives only in online data; the offline data has no NET_ID attribute.
            Assert.False(manager.getPlayerData().hasAttribute(PlayerDataAttribute.NET_ID));

            NetworkConnectionToClient friend = MirrorStandIn.ConnectClient();
            MirrorStandIn.Send(friend, new CreatePlayerMessage());
            Assert.Equal(2, registry.getItems().Count);
            MirrorStandIn.DisconnectClient(friend);
            Assert.Same(data, registry.getItems().Single());

            // Renaming through the manager also renames the registered online data.
            manager.setPlayerName("Bob");
            Assert.Equal("Bob", data.getPlayerName());
            // A change the server makes to the online data reaches the local player's own data.
            IOnlinePlayerData renamed = (IOnlinePlayerData)data.clone();
            renamed.setPlayerName("Cat");
            registry.update(renamed, true);
            Assert.Equal("Cat", manager.getPlayerName());

            JObject user = manager.getCompleteUserData();
            // The complete user data merges the name, member status, multiplayer status and
            // version.
            Assert.Equal(("Cat", MultiplayerMemberStatus.HOST, MultiplayerStatus.MULTIPLAYER, Application.version),
                ((string)user["player_name"], (string)user["member_status"], (string)user["multiplayer_status"], (string)user["version"]));
            SeedFacade.Session.start();
            // The second start creates no second session.
            SeedFacade.Session.start();
            Assert.Equal(1, PlayerSession.count());
            SeedFacade.Session.getPlayerSession().setAttribute("starting_session", "2026-01-02 03:04:05");
            Assert.Equal("2026-01-02 03:04:05", (string)manager.getCompleteUserData()["starting_session"]);
            Assert.Equal(SystemInfo.processorCount, (int)PlayerDeviceInfo.make().getAttributes()["processor"]["count"]);

            // unload empties the registry.
            manager.unload();
            Assert.Empty(registry.getItems());
        }
    }
}
