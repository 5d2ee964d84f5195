// Stand-in for the Steam client and Steam's servers behind Steamworks.NET (not the real service): one signed-in user, lobbies, stats and achievements in memory, answers queued until SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks {
    // Host side (no Steamworks API): the signed-in user, the game's stat and achievement schema, and what friends do.
    public static class SteamStandIn {
        public const uint AppId = 480;
        public const ulong DefaultUserId = 76561198000000001UL;
        const ulong LobbyIdBase = 109775240917811200UL;

        internal sealed class Lobby {
            public ulong id, owner;
            public ELobbyType type;
            public int maxMembers;
            public readonly List<ulong> members = new List<ulong>();
            public readonly Dictionary<string, string> data = new Dictionary<string, string>();
        }

        internal sealed class Stat { public int value, stored, initial, min, max; }

        internal sealed class Achievement { public string name, description; public bool achieved, stored, iconFetched; public int icon; }

        internal static readonly Queue<Action> pending = new Queue<Action>();
        internal static readonly List<object> callbacks = new List<object>();
        internal static readonly Dictionary<ulong, string> friends = new Dictionary<ulong, string>();
        internal static readonly Dictionary<ulong, Lobby> lobbies = new Dictionary<ulong, Lobby>();
        internal static readonly Dictionary<string, Stat> stats = new Dictionary<string, Stat>();
        internal static readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
        internal static readonly Dictionary<int, (uint width, uint height, byte[] rgba)> images = new Dictionary<int, (uint, uint, byte[])>();
        static readonly List<(ulong lobbyId, ulong friendId)> sentInvites = new List<(ulong, ulong)>();
        internal static bool initialized, statsReceived;
        static ulong lobbyCount, callCount;

        static SteamStandIn() { StandInHost.Resetting += Reset; ReadUser(); }

        // The signed-in user: env vars STEAM_STANDIN_ID and STEAM_STANDIN_NAME, read again on each Reset.
        public static ulong UserId { get; private set; }
        public static string PersonaName { get; private set; }
        // Invitations the user sent with SteamMatchmaking.InviteUserToLobby.
        public static IReadOnlyList<(ulong lobbyId, ulong friendId)> SentInvites => sentInvites;

        public static void Reset() {
            ReadUser();
            initialized = statsReceived = false;
            pending.Clear(); callbacks.Clear(); friends.Clear(); lobbies.Clear(); stats.Clear(); achievements.Clear(); images.Clear(); sentInvites.Clear();
            lobbyCount = callCount = 0;
            SteamManager.instance = null;
        }

        static void ReadUser() {
            UserId = ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_STANDIN_ID"), out var id) && id != 0 ? id : DefaultUserId;
            string name = Environment.GetEnvironmentVariable("STEAM_STANDIN_NAME");
            PersonaName = string.IsNullOrEmpty(name) ? "Player" : name;
        }

        // ---- the game's schema, as set up on the Steam partner site ----
        public static void DefineStat(string name, int initial = 0, int min = int.MinValue, int max = int.MaxValue) {
            stats[name] = new Stat { value = initial, stored = initial, initial = initial, min = min, max = max };
        }

        public static void DefineAchievement(string apiName, string displayName, string description, uint iconWidth = 0, uint iconHeight = 0, byte[] iconRgba = null) {
            int icon = 0;
            if (iconRgba != null) images[icon = images.Count + 1] = (iconWidth, iconHeight, iconRgba);
            achievements[apiName] = new Achievement { name = displayName, description = description, icon = icon };
        }

        // What Steam's servers hold after the last StoreStats.
        public static int StoredStat(string name) { return stats[name].stored; }
        public static bool StoredAchievement(string apiName) { return achievements[apiName].stored; }

        // ---- what friends do ----
        public static void AddFriend(ulong friendId, string personaName) { friends[friendId] = personaName; }

        public static ulong FriendCreatesLobby(ulong friendId, ELobbyType type = ELobbyType.k_ELobbyTypeFriendsOnly, int maxMembers = 4) {
            return NewLobby(friendId, type, maxMembers).id;
        }

        public static bool FriendSetsLobbyData(ulong friendId, ulong lobbyId, string key, string value) {
            var lobby = Find(lobbyId);
            if (lobby == null || lobby.owner != friendId) return false;
            SetData(lobby, key, value);
            return true;
        }

        public static bool FriendJoinsLobby(ulong friendId, ulong lobbyId) { return Enter(lobbyId, friendId) == EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess; }

        public static bool FriendLeavesLobby(ulong friendId, ulong lobbyId) { return Leave(lobbyId, friendId); }

        public static void FriendInvites(ulong friendId, ulong lobbyId) {
            Post(() => new LobbyInvite_t { m_ulSteamIDUser = friendId, m_ulSteamIDLobby = lobbyId, m_ulGameID = AppId });
        }

        // The user picked "Join game" on the friend, or accepted the friend's invitation, in the Steam overlay.
        public static void FriendRequestsJoin(ulong friendId, ulong lobbyId) {
            Post(() => new GameLobbyJoinRequested_t { m_steamIDLobby = new CSteamID(lobbyId), m_steamIDFriend = new CSteamID(friendId) });
        }

        // ---- the service ----
        internal static void Require() {
            if (!initialized) throw new InvalidOperationException("Steamworks is not initialized.");
        }

        internal static SteamAPICall_t Post<T>(Func<T> answer) {
            pending.Enqueue(() => Dispatch(answer()));
            return new SteamAPICall_t(++callCount);
        }

        static void Dispatch<T>(T data) {
            foreach (var callback in callbacks.ToArray()) (callback as Callback<T>)?.Invoke(data);
        }

        // Delivers what was queued before this call; answers queued by the handlers wait for the next one.
        internal static void RunPending() {
            for (int n = pending.Count; n > 0 && pending.Count > 0; n--) pending.Dequeue()();
        }

        internal static Lobby Find(ulong lobbyId) { return lobbies.TryGetValue(lobbyId, out var lobby) ? lobby : null; }

        internal static bool IsMember(Lobby lobby) { return lobby != null && lobby.members.Contains(UserId); }

        internal static Lobby NewLobby(ulong owner, ELobbyType type, int maxMembers) {
            var lobby = new Lobby { id = LobbyIdBase + ++lobbyCount, owner = owner, type = type, maxMembers = maxMembers };
            lobby.members.Add(owner);
            return lobbies[lobby.id] = lobby;
        }

        internal static EChatRoomEnterResponse Enter(ulong lobbyId, ulong member) {
            var lobby = Find(lobbyId);
            if (lobby == null) return EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
            if (lobby.members.Contains(member)) return EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            if (lobby.members.Count >= lobby.maxMembers) return EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
            lobby.members.Add(member);
            TellMembers(lobby, member, EChatMemberStateChange.k_EChatMemberStateChangeEntered);
            return EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
        }

        // The lobby goes when its last member leaves; a leaving owner hands it to the next member.
        internal static bool Leave(ulong lobbyId, ulong member) {
            var lobby = Find(lobbyId);
            if (lobby == null || !lobby.members.Remove(member)) return false;
            if (lobby.members.Count == 0) lobbies.Remove(lobbyId);
            else if (lobby.owner == member) lobby.owner = lobby.members[0];
            TellMembers(lobby, member, EChatMemberStateChange.k_EChatMemberStateChangeLeft);
            return true;
        }

        // The user hears of other members coming and going while in the lobby.
        static void TellMembers(Lobby lobby, ulong changed, EChatMemberStateChange change) {
            if (changed == UserId || !IsMember(lobby)) return;
            Post(() => new LobbyChatUpdate_t { m_ulSteamIDLobby = lobby.id, m_ulSteamIDUserChanged = changed, m_ulSteamIDMakingChange = changed, m_rgfChatMemberStateChange = (uint)change });
        }

        internal static void SetData(Lobby lobby, string key, string value) {
            if (lobby.data.TryGetValue(key, out var old) && old == value) return;
            lobby.data[key] = value;
            if (IsMember(lobby)) Post(() => new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.id, m_bSuccess = 1 });
        }

        internal static void InviteSent(ulong lobbyId, ulong friendId) { sentInvites.Add((lobbyId, friendId)); }

        // Stats out of their range are put back to the stored value and the answer is InvalidParam.
        internal static void Store() {
            var result = EResult.k_EResultOK;
            foreach (var stat in stats.Values) {
                if (stat.value < stat.min || stat.value > stat.max) { stat.value = stat.stored; result = EResult.k_EResultInvalidParam; }
                else stat.stored = stat.value;
            }
            Post(() => new UserStatsStored_t { m_nGameID = AppId, m_eResult = result });
            foreach (var pair in achievements) {
                if (pair.Value.stored == pair.Value.achieved) continue;
                pair.Value.stored = pair.Value.achieved;
                if (pair.Value.achieved) Post(() => new UserAchievementStored_t { m_nGameID = AppId, m_rgchAchievementName = pair.Key });
            }
        }
    }

    public sealed class Callback<T> : IDisposable {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate func;

        /// <summary>
        /// bGameServer is ignored in this stub, so every callback joins the one client list that
        /// RunPending dispatches to; in Steamworks.NET, true registers it for game-server
        /// callbacks, which GameServer.RunCallbacks runs instead of SteamAPI.RunCallbacks.
        /// </summary>
        public Callback(DispatchDelegate func, bool bGameServer = false) {
            this.func = func;
            SteamStandIn.callbacks.Add(this);
        }

        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }

        public void Dispose() { SteamStandIn.callbacks.Remove(this); }

        internal void Invoke(T param) {
            try { func(param); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
