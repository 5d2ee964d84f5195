// Stand-in for Steamworks.NET's SteamAPI, SteamUser, SteamFriends, SteamUtils, SteamMatchmaking and SteamUserStats (not the real library): calls answered by SteamStandIn's in-memory service.
using System;
using S = Steamworks.SteamStandIn;

namespace Steamworks {
    public static class SteamAPI {
        // The stand-in Steam client is running with its user signed in.
        public static bool Init() { S.initialized = true; return true; }

        public static void Shutdown() { S.initialized = S.statsReceived = false; S.pending.Clear(); }

        public static void RunCallbacks() { if (S.initialized) S.RunPending(); }
    }

    public static class SteamUser {
        public static CSteamID GetSteamID() { S.Require(); return new CSteamID(S.UserId); }
    }

    public static class SteamFriends {
        public static string GetPersonaName() { S.Require(); return S.PersonaName; }

        public static string GetFriendPersonaName(CSteamID steamIDFriend) {
            S.Require();
            ulong id = (ulong)steamIDFriend;
            if (id == S.UserId) return S.PersonaName;
            return S.friends.TryGetValue(id, out var name) ? name : "[unknown]";
        }
    }

    public static class SteamUtils {
        public static AppId_t GetAppID() { S.Require(); return new AppId_t(S.AppId); }

        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight) {
            S.Require();
            bool found = S.images.TryGetValue(iImage, out var image);
            pnWidth = image.width;
            pnHeight = image.height;
            return found;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) {
            S.Require();
            if (!S.images.TryGetValue(iImage, out var image)) return false;
            int size = (int)(image.width * image.height * 4);
            if (nDestBufferSize < size || pubDest.Length < size) return false;
            Array.Copy(image.rgba, pubDest, Math.Min(size, image.rgba.Length));
            return true;
        }
    }

    public static class SteamMatchmaking {
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers) {
            S.Require();
            if (cMaxMembers < 1 || cMaxMembers > 250) return S.Post(() => new LobbyCreated_t { m_eResult = EResult.k_EResultFail });
            var lobby = S.NewLobby(S.UserId, eLobbyType, cMaxMembers);
            var call = S.Post(() => new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.id });
            S.Post(() => new LobbyEnter_t { m_ulSteamIDLobby = lobby.id, m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess });
            return call;
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby) {
            S.Require();
            ulong id = (ulong)steamIDLobby;
            return S.Post(() => new LobbyEnter_t { m_ulSteamIDLobby = id, m_EChatRoomEnterResponse = (uint)S.Enter(id, S.UserId) });
        }

        public static void LeaveLobby(CSteamID steamIDLobby) { S.Require(); S.Leave((ulong)steamIDLobby, S.UserId); }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue) {
            S.Require();
            var lobby = S.Find((ulong)steamIDLobby);
            if (lobby == null || lobby.owner != S.UserId) return false;
            S.SetData(lobby, pchKey, pchValue);
            return true;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) {
            S.Require();
            var lobby = S.Find((ulong)steamIDLobby);
            return lobby != null && lobby.data.TryGetValue(pchKey, out var value) ? value : "";
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby) {
            S.Require();
            var lobby = S.Find((ulong)steamIDLobby);
            return S.IsMember(lobby) ? lobby.members.Count : 0;
        }

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember) {
            S.Require();
            var lobby = S.Find((ulong)steamIDLobby);
            return S.IsMember(lobby) && iMember >= 0 && iMember < lobby.members.Count ? new CSteamID(lobby.members[iMember]) : CSteamID.Nil;
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby) {
            S.Require();
            var lobby = S.Find((ulong)steamIDLobby);
            return S.IsMember(lobby) ? new CSteamID(lobby.owner) : CSteamID.Nil;
        }

        public static bool InviteUserToLobby(CSteamID steamIDLobby, CSteamID steamIDInvitee) {
            S.Require();
            if (!S.IsMember(S.Find((ulong)steamIDLobby))) return false;
            S.InviteSent((ulong)steamIDLobby, (ulong)steamIDInvitee);
            return true;
        }

        public static bool RequestLobbyData(CSteamID steamIDLobby) {
            S.Require();
            ulong id = (ulong)steamIDLobby;
            if (id == 0) return false;
            S.Post(() => new LobbyDataUpdate_t { m_ulSteamIDLobby = id, m_bSuccess = (byte)(S.Find(id) != null ? 1 : 0) });
            return true;
        }

        // Indexes the results of the last lobby search; the game never searches (no RequestLobbyList), so there are none.
        public static CSteamID GetLobbyByIndex(int iLobby) { S.Require(); return CSteamID.Nil; }
    }

    public static class SteamUserStats {
        public static bool RequestCurrentStats() {
            S.Require();
            S.Post(() => {
                S.statsReceived = true;
                return new UserStatsReceived_t { m_nGameID = S.AppId, m_eResult = EResult.k_EResultOK };
            });
            return true;
        }

        // Stats and achievements are readable once UserStatsReceived_t has arrived, and only those in the schema.
        static S.Stat Stat(string name) { S.Require(); return S.statsReceived && name != null && S.stats.TryGetValue(name, out var stat) ? stat : null; }

        static S.Achievement Achievement(string name) { S.Require(); return S.statsReceived && name != null && S.achievements.TryGetValue(name, out var a) ? a : null; }

        public static bool GetStat(string pchName, out int pData) {
            var stat = Stat(pchName);
            pData = stat?.value ?? 0;
            return stat != null;
        }

        public static bool SetStat(string pchName, int nData) {
            var stat = Stat(pchName);
            if (stat != null) stat.value = nData;
            return stat != null;
        }

        public static bool StoreStats() {
            S.Require();
            if (!S.statsReceived) return false;
            S.Store();
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo) {
            S.Require();
            if (!S.statsReceived) return false;
            foreach (var stat in S.stats.Values) stat.value = stat.initial;
            if (bAchievementsToo) foreach (var a in S.achievements.Values) a.achieved = false;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved) {
            var a = Achievement(pchName);
            pbAchieved = a != null && a.achieved;
            return a != null;
        }

        public static bool SetAchievement(string pchName) { return Mark(pchName, true); }

        public static bool ClearAchievement(string pchName) { return Mark(pchName, false); }

        static bool Mark(string name, bool achieved) {
            var a = Achievement(name);
            if (a != null) a.achieved = achieved;
            return a != null;
        }

        public static string GetAchievementDisplayAttribute(string pchName, string pchKey) {
            S.Require();
            if (pchName == null || !S.achievements.TryGetValue(pchName, out var a)) return "";
            // Only "name" and "desc" are answered. The key "hidden", which Steam answers with "0"
            // or "1", gives an empty string here.
            return pchKey == "name" ? a.name : pchKey == "desc" ? a.description : "";
        }

        // The first ask for an icon starts fetching it (0 now, UserAchievementIconFetched_t later); after that its handle.
        public static int GetAchievementIcon(string pchName) {
            var a = Achievement(pchName);
            if (a == null || a.icon == 0) return 0;
            if (a.iconFetched) return a.icon;
            a.iconFetched = true;
            S.Post(() => new UserAchievementIconFetched_t { m_nGameID = new CGameID(S.AppId), m_nIconHandle = a.icon });
            return 0;
        }
    }
}
