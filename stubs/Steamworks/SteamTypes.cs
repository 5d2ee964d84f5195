// Stand-in for Steamworks.NET's id types, enums and callback structs (not the real library): the members the game reads.
namespace Steamworks {
    public struct CSteamID {
        public static readonly CSteamID Nil = new CSteamID();
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public static explicit operator ulong(CSteamID id) { return id.m_SteamID; }
        public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
        public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
        public override bool Equals(object other) { return other is CSteamID id && id == this; }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AppId_t {
        public uint m_AppId;
        public AppId_t(uint id) { m_AppId = id; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct CGameID {
        public ulong m_GameID;
        public CGameID(ulong id) { m_GameID = id; }
        public CGameID(AppId_t appId) { m_GameID = appId.m_AppId; }
        public static explicit operator ulong(CGameID id) { return id.m_GameID; }
        public static bool operator ==(CGameID a, CGameID b) { return a.m_GameID == b.m_GameID; }
        public static bool operator !=(CGameID a, CGameID b) { return a.m_GameID != b.m_GameID; }
        public override bool Equals(object other) { return other is CGameID id && id == this; }
        public override int GetHashCode() { return m_GameID.GetHashCode(); }
        public override string ToString() { return m_GameID.ToString(); }
    }

    public struct SteamAPICall_t {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong handle) { m_SteamAPICall = handle; }
    }

    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultInvalidParam = 8 }

    /// <summary>
    /// Only the friends-only lobby type exists in this stub; Steamworks.NET also defines private
    /// (0), public (2) and invisible (3) lobbies, with the same value 1 for friends-only.
    /// </summary>
    public enum ELobbyType { k_ELobbyTypeFriendsOnly = 1 }

    public enum EChatMemberStateChange {
        k_EChatMemberStateChangeEntered = 0x0001, k_EChatMemberStateChangeLeft = 0x0002, k_EChatMemberStateChangeDisconnected = 0x0004,
        k_EChatMemberStateChangeKicked = 0x0008, k_EChatMemberStateChangeBanned = 0x0010,
    }

    public enum EChatRoomEnterResponse { k_EChatRoomEnterResponseSuccess = 1, k_EChatRoomEnterResponseDoesntExist = 2, k_EChatRoomEnterResponseFull = 4 }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; public uint m_EChatRoomEnterResponse; }
    public struct LobbyChatUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDUserChanged; public ulong m_ulSteamIDMakingChange; public uint m_rgfChatMemberStateChange; }
    public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; public byte m_bSuccess; }
    public struct LobbyInvite_t { public ulong m_ulSteamIDUser; public ulong m_ulSteamIDLobby; public ulong m_ulGameID; }
    /// <summary>
    /// This struct carries no field in this stub; in Steamworks.NET it holds m_nLobbiesMatching,
    /// the number of lobbies the search found.
    /// </summary>
    public struct LobbyMatchList_t { }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; public CSteamID m_steamIDFriend; }
    /// <summary>
    /// There is no m_steamIDUser here; Steamworks.NET's struct also names the user whose stats
    /// arrived.
    /// </summary>
    public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct UserAchievementStored_t { public ulong m_nGameID; public string m_rgchAchievementName; public uint m_nCurProgress; public uint m_nMaxProgress; }
    public struct UserAchievementIconFetched_t { public CGameID m_nGameID; public int m_nIconHandle; }
}
