/*
 * Keeps a local copy of game stats and achievements, mirrors it to and from Steam through
 * Steamworks, and tells subscribers when it changes. load must run first, once Steam is
 * initialized: it builds the two mapping databases, seeds the local achievement list, registers
 * the Steam callbacks and, if enabled, asks Steam for the current stats. When Steam answers,
 * OnUserStatsReceived fills the local achievements from Steam, and the stats too while syncing is
 * on. After that, setStat and increaseStat change a local stat and pass it to Steam with SetStat,
 * and can re-evaluate achievements, each of which is met when its mapped stat reaches a threshold.
 * Save data goes in and out as a JObject with "stats" and "achievement" keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Quantum.Core.Common;
using Quantum.Utils;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Quantum.Seed.Modules.Steam.StatsAndAchievements
{
    public class SteamStatsAndAchievements : Singleton<SteamStatsAndAchievements>
    {
        private const string KeyStats = "stats";
        private const string KeyAchievement = "achievement";
        
        private readonly LocalDataAchievements localDataAchievements = new LocalDataAchievements();
        private readonly LocalDataStats localDataStats = new LocalDataStats();
        /// <summary>
        /// When true, stats read from Steam overwrite the local ones and Steam's achieved flag is
        /// used; when false, the locally saved achieved flag is kept instead.
        /// </summary>
        private bool enableSyncStatsFromSteam = true;
        private DatabaseSteamAchievements mappingDatabaseSteamAchievements;
        private DatabaseSteamStats mappingDataSteamStats;
        private CGameID gameID;
        /// <summary>
        /// The callback handles are kept in fields so the registrations stay referenced for the
        /// life of this object.
        /// </summary>
        protected Callback<UserStatsReceived_t> userStatsReceived;
        protected Callback<UserStatsStored_t> userStatsStored;
        protected Callback<UserAchievementStored_t> userAchievementStored;
        protected Callback<UserAchievementIconFetched_t> userAchievementIconFetched;
        /// <summary>
        /// Texture cache keyed by Steam image handle; it is created in load, so icon lookups before
        /// load throw.
        /// </summary>
        private Dictionary<int, Texture2D> iconAchievements;
        private bool loaded = false;

      

        /// <summary>
        /// Created only in initObserver during load, so adding or removing subscribers before load
        /// dereferences null.
        /// </summary>
        private UnityEvent OnStatsAchievementsChanged { get; set; }

        private void initObserver()
        {
            OnStatsAchievementsChanged = new UnityEvent();
        }

        public void observerAddSubscribers(ISteamStatsAndAchievementsChanged _subscribers)
        {
            OnStatsAchievementsChanged.AddListener(_subscribers.onStatsAndAchievementsChanged);
        }

        public void observerRemoveSubscribers(ISteamStatsAndAchievementsChanged _subscribers)
        {
            OnStatsAchievementsChanged.RemoveListener(_subscribers.onStatsAndAchievementsChanged);
        }

        private void observerNotify()
        {
            // The null-conditional makes notifying before load do nothing.
            OnStatsAchievementsChanged?.Invoke();
        }

        /// <summary>
        /// Set once in load; it gates both the initial stats request and every StoreStats call made
        /// through storeStatToSteam.
        /// </summary>
        private bool EnableSteamStatsAndAchievement { set; get; }
      
        
        public void setSyncStatsFromSteamStatus(bool _status)
        {
            enableSyncStatsFromSteam = _status;
        }
        public bool isSteamInitialized()
        {
            return SteamManager.Initialized;
        }
        /// <summary>
        /// Returns without setting loaded when Steam is not ready, so it can be called again later.
        /// The databases are built before initLocalDataAchievements reads them, and callbacks are
        /// registered before the stats request so the answer has a handler.
        /// </summary>
        public void load<TDatabaseSteamAchievements, TDatabaseSteamStats>(bool _enableServerStats = true)
            where TDatabaseSteamAchievements : DatabaseSteamAchievements, new()
            where TDatabaseSteamStats : DatabaseSteamStats, new()
        {
            if (loaded)
            {
                return;
            }

            if (!isSteamInitialized())
            {
                return;
            }

            iconAchievements = new Dictionary<int, Texture2D>();
            initAchievementsDatabase<TDatabaseSteamAchievements>();
            initSteamStats<TDatabaseSteamStats>();
            initObserver();
            initLocalDataAchievements();
            initSteam();
            initServerStats(_enableServerStats);
            loaded = true;
        }


        /// <summary>
        /// Returns an empty string instead of calling Steam when Steam is not initialized;
        /// getSteamName does the same.
        /// </summary>
        public string getSteamId()
        {
            if (!isSteamInitialized())
            {
                return "";
            }

            return SteamUser.GetSteamID().ToString();
        }

        public string getSteamName()
        {
            if (!isSteamInitialized())
            {
                return "";
            }

            return SteamFriends.GetPersonaName();
        }

        private void initSteamStats<TDatabaseSteamStats>()
            where TDatabaseSteamStats : DatabaseSteamStats, new()
        {
            mappingDataSteamStats = new TDatabaseSteamStats();
            mappingDataSteamStats.init();
        }
        
        private void initAchievementsDatabase<TDatabaseSteamAchievements>()
            where TDatabaseSteamAchievements : DatabaseSteamAchievements, new()
        {
            mappingDatabaseSteamAchievements = new TDatabaseSteamAchievements();
            mappingDatabaseSteamAchievements.init();
        }

        private void initSteam()
        {
            // The app's game ID is kept so each callback can ignore results that belong to another
            // game.
            gameID = new CGameID(SteamUtils.GetAppID());
            userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            userAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
            userAchievementIconFetched =
                Callback<UserAchievementIconFetched_t>.Create(OnUserAchievementIconFetched);
        }

        private void initServerStats(bool _enableStatsAndAchievementSteam)
        {
            EnableSteamStatsAndAchievement = _enableStatsAndAchievementSteam;
            if (EnableSteamStatsAndAchievement)
            {
                requestServerStats();
            }
        }

        /// <summary>
        /// Seeds local achievement data from the mapping list; resetLocalAchievements reuses this
        /// as its reset.
        /// </summary>
        private void initLocalDataAchievements()
        {
            if (mappingDatabaseSteamAchievements == null)
            {
                return;
            }
            localDataAchievements.init(mappingDatabaseSteamAchievements.getAchievements());
        }

        private bool requestServerStats()
        {
            return SteamUserStats.RequestCurrentStats();
        }

        /// <summary>
        /// Handles the answer to RequestCurrentStats, and the synthetic one sent by
        /// OnUserStatsStored. Achievements are always reloaded on success, but stats are reloaded
        /// only while syncing from Steam is enabled.
        /// </summary>
        private void OnUserStatsReceived(UserStatsReceived_t _pCallback)
        {
            if (!isSteamInitialized())
            {
                return;
            }
            if ((ulong)gameID == _pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == _pCallback.m_eResult)
                {
                    Debug.Log("Received stats and achievements from Steam\n");
                    loadAllAchievementsFromSteam();

                    if (enableSyncStatsFromSteam)
                    {
                        loadAllStatsFromSteam();
                    }
                }
                else
                {
                    Debug.Log("RequestStats - failed, " + _pCallback.m_eResult);
                }
            }
            else
            {
                Debug.LogWarning("Game ID berbeda");
            }
        }

        private void loadAllAchievementsFromSteam()
        {
            if (mappingDatabaseSteamAchievements == null)
            {
                return;
            }
            foreach (var achievementDataMapping in mappingDatabaseSteamAchievements.getAchievements())
            {
                loadAchievementFromSteam(achievementDataMapping);
            }
        }

        /// <summary>
        /// Builds one local AchievementData from Steam's achieved flag, display name, description
        /// and icon handle. Nothing is added when Steam's GetAchievement fails for that API ID.
        /// </summary>
        private void loadAchievementFromSteam(AchievementDataSteam _achievementDataSteam)
        {
            string APIAchievement = _achievementDataSteam.getSteamAPIAchievementID();
            if (SteamUserStats.GetAchievement(APIAchievement, out bool achieved))
            {
                string name = SteamUserStats.GetAchievementDisplayAttribute(APIAchievement, "name");
                string description = SteamUserStats.GetAchievementDisplayAttribute(APIAchievement, "desc");
                int iconId = SteamUserStats.GetAchievementIcon(APIAchievement);
                // Fetches and caches the icon now; OnUserAchievementIconFetched calls the same
                // method when Steam reports an icon later.
                loadIconFromSteam(iconId);

                // With syncing off, Steam's value read above is replaced by the local one, so a
                // saved unlock survives a reload from Steam.
                if (!enableSyncStatsFromSteam)
                {
                    achieved = localDataAchievements.isAchieved(_achievementDataSteam.getAchievementId());
                }

                AchievementData data = new AchievementData(
                    _achievementDataSteam.getAchievementId(),
                    name,
                    description,
                    iconId,
                    achieved
                );
                localDataAchievements.addAchievementData(data);
                return;
            }

            Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + APIAchievement +
                             "\nIs it registered in the Steam Partner site?");
        }

        private void loadAllStatsFromSteam()
        {
            if (mappingDataSteamStats == null)
            {
                return;
            }
            foreach (var statId in mappingDataSteamStats.getStatsIds())
            {
                loadStatFromSteam(statId);
            }
        }

        /// <summary>
        /// Writes only when GetStat succeeds. Going through setLocalStat means each loaded stat
        /// also notifies subscribers and is sent back to Steam with SetStat.
        /// </summary>
        private void loadStatFromSteam(string _steamStatAPIId)
        {
            if (SteamUserStats.GetStat(_steamStatAPIId, out int newValue))
            {
                setLocalStat(_steamStatAPIId, newValue);
            }
        }

        /// <summary>
        /// Order matters: the local value is stored and subscribers are notified even when Steam is
        /// unavailable or the mapping blocks sending. SetStat only hands the value to Steam's
        /// client; storeStatToSteam does the upload.
        /// </summary>
        private void setLocalStat(string _eStats, int _newValue)
        {
            localDataStats.setStat(_eStats, _newValue);

            observerNotify();

            if (mappingDataSteamStats == null || mappingDataSteamStats.isPreventSendToSteam(_eStats))
            {
                return;
            }
            
            if (!isSteamInitialized())
            {
                return;
            }

            bool result = SteamUserStats.SetStat(_eStats, _newValue);
            Debug.Log($"LocalSteamUserStats.SetStat({_eStats}): {result}");
        }
        

        /// <summary>
        /// Both stores are cleared before reading, and a missing key yields an empty container, so
        /// absent data leaves stats reset and achievements back at their seeded state. Subscribers
        /// are not notified here.
        /// </summary>
        public void loadSaveData(JObject _jObject)
        {
            resetLocalStat();
            resetLocalAchievements();

            JObject jStats = JTokenUtil.get(_jObject, KeyStats, new JObject());
            localDataStats.loadStats(jStats);

            JArray jAchievements = JTokenUtil.get(_jObject, KeyAchievement, new JArray());
            localDataAchievements.loadAchievements(jAchievements);
        }

        /// <summary>
        /// Uses the same two keys that loadSaveData reads, so its output can be fed straight back
        /// in.
        /// </summary>
        public JObject getSaveData()
        {
            JObject jObject = new JObject();
            jObject.Add(KeyStats, localDataStats.getJStats());
            jObject.Add(KeyAchievement, localDataAchievements.getJAchievements());
            return jObject;
        }

        /// <summary>
        /// Resets Steam first, then local data, then commits to Steam with StoreStats if Steam is
        /// up. ResetAllStats(true) also asks Steam to reset achievements. Subscribers are not
        /// notified.
        /// </summary>
        public void clearStatsAndAchievements()
        {
            resetSteamStats();
            resetSteamAchievements();
            resetLocalStat();
            resetLocalAchievements();
            if (isSteamInitialized())
            {
                SteamUserStats.StoreStats();
            }
        }

        private void resetSteamAchievements()
        {
            if (!isSteamInitialized())
            {
                return;
            }
            
            if (mappingDatabaseSteamAchievements == null)
            {
                return;
            }
            foreach (var achievement in mappingDatabaseSteamAchievements.getAchievements())
            {
                SteamUserStats.ClearAchievement(achievement.getSteamAPIAchievementID());
            }
        }

        private void resetSteamStats()
        {
            if (!isSteamInitialized())
            {
                return;
            }
            SteamUserStats.ResetAllStats(true);
        }

        private void resetLocalStat()
        {
            localDataStats.resetStats();
        }

        private void resetLocalAchievements()
        {
            initLocalDataAchievements();
        }
        

        /// <summary>
        /// Adds to the current local value, e.g. a stat at 4 with the default increment of 1
        /// becomes 5, then applies the evaluate and store options. A call with only three arguments
        /// binds to the three-parameter overload below, not this one.
        /// </summary>
        public void increaseStat(string _eStat, int _incrementValue = 1, bool _evaluateAllAchievements = false, bool _storeToSteam = false)
        {
            int newValue = getLocalStatValue(_eStat) + _incrementValue;
            setStat(_eStat, newValue, _evaluateAllAchievements, _storeToSteam);
        }

        /// <summary>
        /// Need <see cref="evaluateAllAchievements"/> if update value and not all stats,
        /// Because damn achievements when using this for modify directly the value.
        /// </summary>
        public void setStat(string _eStat, int _statValue, bool _evaluateAllAchievements = false, bool _storeToSteam = false)
        {
            // Three arguments bind to the three-parameter overload, so this does not recurse; the
            // stat is set without storing so that achievements unlocked next are included in the
            // single upload that follows.
            setStat(_eStat, _statValue, false);
            if (_evaluateAllAchievements)
            {
                // Store is off for each achievement; subscribers are notified once after all are
                // checked.
                evaluateAllAchievements(false, true);
            }
            if (_storeToSteam)
            {
                storeStatToSteam();
            }
        }

        public void increaseStat(string _eStat, int _incrementValue = 1, bool _storeToSteam = false)
        {
            int newValue = getLocalStatValue(_eStat) + _incrementValue;
            setStat(_eStat, newValue, _storeToSteam);
        }

        public void setStat(string _eStat, int _newValue, bool _storeToSteam = false)
        {
            setLocalStat(_eStat, _newValue);

            if (_storeToSteam)
            {
                storeStatToSteam();
            }
        }

        /// <summary>
        /// Uploads values already passed to SetStat and SetAchievement, but only when Steam is
        /// initialized and Steam stats were enabled in load.
        /// </summary>
        public void storeStatToSteam()
        {
            if (!isSteamInitialized())
            {
                return;
            }

            if (EnableSteamStatsAndAchievement)
            {
                SteamUserStats.StoreStats();
            }
        }
        

        private int getLocalStatValue(string _eStats)
        {
            return localDataStats.getStatValue(_eStats);
        }

        public void printStats()
        {
            Debug.Log("-----Stats-----");
            foreach (var stat in localDataStats.getStats())
            {
                Debug.Log($"Stat {stat.Key}: {stat.Value}");
            }
            Debug.Log("-----EndStats-----");
        }

        public void printAchievement()
        {
            Debug.Log("-----Achievements-----");
            foreach (AchievementData achievementData in localDataAchievements.getAchievements())
            {
                Debug.Log($"{achievementData.getAchievementName()}: {achievementData.isAchieved()}");
            }
            Debug.Log("-----EndAchievements-----");
        }

        public List<AchievementData> getAchievements()
        {
            return localDataAchievements.getAchievements();
        }

        /// <summary>
        /// Already achieved entries are skipped, so this pass can unlock but never clear an
        /// achievement. Each entry is evaluated without notifying, and one notification is sent at
        /// the end if asked for.
        /// </summary>
        private void evaluateAllAchievements(bool _storeToSteam = false, bool _notify = false)
        {
            foreach (AchievementData achievementData in localDataAchievements.getAchievements())
            {
                if (achievementData.isAchieved())
                {
                    continue;
                }
                
                evaluateAchievement(achievementData.getAchievementId(), _storeToSteam, false);
            }
            
            
            
            if (_notify)
            {
                observerNotify();
            }
        }

        /// <summary>
        /// The local flag is set to the result even when it is false, so calling this directly can
        /// clear a local unlock. Steam is touched only when the goal is met, and Steam is never
        /// told to clear.
        /// </summary>
        public void evaluateAchievement(int _achievementId, bool _storeToSteam = false, bool _notify = false)
        {
            bool goalMet = isRequirementMet(_achievementId);
            
            localDataAchievements.setAchieved(_achievementId, goalMet);
            
            if (_notify)
            {
                observerNotify();
            }
            
            if (goalMet)
            {
                if (!isSteamInitialized())
                {
                    return;
                }

                if (mappingDatabaseSteamAchievements == null)
                {
                    return;
                }
                
                string steamFlag = mappingDatabaseSteamAchievements.getSteamAPIAchievementId(_achievementId);
                bool success = SteamUserStats.SetAchievement(steamFlag);
                Debug.Log($"LocalSteamUserStats.SetAchievement({steamFlag}): {success}");
            }

            if (_storeToSteam)
            {
                storeStatToSteam();
            }
        }

        /// <summary>
        /// Compares the current local value of the achievement's mapped stat with its threshold,
        /// e.g. 7 against 10 is not met, and 10 against 10 is met. It returns false when there is
        /// no mapping.
        /// </summary>
        private bool isRequirementMet(int _achievementId)
        {
            if (mappingDatabaseSteamAchievements == null)
            {
                return false;
            }
            string statFlag = mappingDatabaseSteamAchievements.getSteamAPIStatId(_achievementId);
            int currentStatValue = getLocalStatValue(statFlag);
            
            int valueCompleteAchievement = mappingDatabaseSteamAchievements.getValueToComplete(_achievementId);
            return currentStatValue >= valueCompleteAchievement;
        }

        /// <summary>
        /// Handles the result of StoreStats. On InvalidParam it builds a successful
        /// received-callback for this game and runs the normal receive path, reloading
        /// achievements, and stats when syncing is on, from Steam's current values.
        /// </summary>
        private void OnUserStatsStored(UserStatsStored_t _pCallback)
        {
            if ((ulong)gameID == _pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == _pCallback.m_eResult)
                {
                    Debug.Log("StoreStats - success");
                }
                else if (EResult.k_EResultInvalidParam == _pCallback.m_eResult)
                {
                    Debug.Log("StoreStats - some failed to validate");
                    UserStatsReceived_t userStatsReceived = new UserStatsReceived_t();
                    userStatsReceived.m_eResult = EResult.k_EResultOK;
                    userStatsReceived.m_nGameID = (ulong)gameID;
                    OnUserStatsReceived(userStatsReceived);
                }
                else
                {
                    Debug.Log("StoreStats - failed, " + _pCallback.m_eResult);
                }
            }
        }

        private void OnAchievementStored(UserAchievementStored_t _pCallback)
        {
            if ((ulong)gameID == _pCallback.m_nGameID)
            {
                // A max progress of zero is treated as a full unlock; anything else is logged as a
                // progress update.
                if (_pCallback.m_nMaxProgress == 0)
                {
                    Debug.Log("Achievement '" + _pCallback.m_rgchAchievementName + "' unlocked!");
                }
                else
                {
                    Debug.Log("Achievement '" + _pCallback.m_rgchAchievementName + "' progress callback, (" +
                              _pCallback.m_nCurProgress + "," + _pCallback.m_nMaxProgress + ")");
                }
            }
        }

        private void OnUserAchievementIconFetched(UserAchievementIconFetched_t _pCallback)
        {
            if (gameID == _pCallback.m_nGameID)
            {
                int iconId = _pCallback.m_nIconHandle;
                loadIconFromSteam(iconId);
            }
        }

        /// <summary>
        /// Steam is asked only when the cache has no texture. A failed read stores null, which the
        /// next lookup treats as missing, so a later call tries again.
        /// </summary>
        private void loadIconFromSteam(int _iconId)
        {
            Texture2D texture2D = getAchievementIcon(_iconId);
            if (texture2D == null)
            {
                texture2D = getImageFromSteam(_iconId);
                addAchievementIcon(_iconId, texture2D);
            }
        }

        /// <summary>
        /// Returns null when Steam cannot report the image size or pixels; otherwise builds an
        /// uncompressed RGBA32 texture without mipmaps from the raw pixel buffer.
        /// </summary>
        private Texture2D getImageFromSteam(int _imageId)
        {
            Texture2D texture = null;

            if (SteamUtils.GetImageSize(_imageId, out uint width, out uint height))
            {
                byte[] image = new byte[width * height * 4 * 2];

                int imageSize = (int)(width * height) * 4 * 2;

                if (SteamUtils.GetImageRGBA(_imageId, image, imageSize))
                {
                    texture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
                    texture.LoadRawTextureData(image);
                    texture.Apply();

                    Debug.Log("TextureValid: " + texture);
                }
            }

            return texture;
        }

        private void addAchievementIcon(int _iconId, Texture2D _texture)
        {
            iconAchievements[_iconId] = _texture;
        }

        /// <summary>
        /// Returns null for a handle that is not cached.
        /// </summary>
        public Texture2D getAchievementIcon(int _iconId)
        {
            return iconAchievements.GetValueOrDefault(_iconId);
        }
        

        /// <summary>
        /// Returns current stat value and target as x and y, e.g. 3 of 10 gives (3, 10); it returns
        /// zero when no mapping was loaded.
        /// </summary>
        public Vector2 getProgress(int _achievementId)
        {
            if (mappingDatabaseSteamAchievements == null)
            {
                return Vector2.zero;
            }
            string statFlag = mappingDatabaseSteamAchievements.getSteamAPIStatId(_achievementId);
            int valueCompleteAchievement = mappingDatabaseSteamAchievements.getValueToComplete(_achievementId);
            return new Vector2(localDataStats.getStatValue(statFlag), valueCompleteAchievement);
        }
    }
}
