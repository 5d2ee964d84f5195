/*
 * Persistent singleton facade that exposes the game's subsystems through static properties. Some
 * properties read inspector-assigned fields of the single Seed instance, others return
 * Singleton<T> instances, so the facade holds no state for those. load runs once and, in order,
 * finds the loading screen and scene loader, configures the event tracker and sends INIT_GAME,
 * then passes the product id to feedback. Awake keeps only the first Seed, and on quit the tracker
 * records the exit before Steam is shut down.
 */
using Quantum.Core.Common;
using Quantum.Core.Data;
using Quantum.Core.Processes;
using Quantum.Seed.Modules.InputSystem;
using Quantum.Seed.Modules.LoadingScreen;
using Quantum.Seed.Modules.Multiplayer;
using Quantum.Seed.Modules.ServerRequest.EventTracker;
using Quantum.Seed.Modules.ServerRequest.Feedback;
using Quantum.Seed.Modules.SaveLoad;
using Quantum.Seed.Modules.Scene;
using Quantum.Seed.Modules.Steam;
using Quantum.Seed.Modules.Player;
using Quantum.Seed.Modules.Steam.Lobby;
using Quantum.Seed.Modules.Steam.StatsAndAchievements;
using Quantum.Seed.Modules.Version;
using Quantum.Seed.Modules.Language;
using Steamworks;
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Quantum.Seed.Modules.Sound;

namespace Quantum.Seed.Facades
{
    public class Seed : DDOLSingleton<Seed>
    {
        [Header("Event Trackers")]
        [SerializeField] private bool trackerDebugMode = false;
        /// <summary>
        /// One product id shared by the event tracker and the feedback manager.
        /// </summary>
        [SerializeField] private int trackerProductId;

        [Header("Multiplayer")]
        [FormerlySerializedAs("playerManager")]
        [SerializeField] private PlayerManagerLogic playerManagerLogic;
        [SerializeField] private Mirror.NetworkManager networkManager;
        [SerializeField] private SteamLobby steamLobby;

        [Header("InputSystem")]
        [SerializeField] private BaseInputManager inputManager;

        [Header("Save Load")]
        [SerializeField] private SaveLoadSystem saveLoadSystem;

        [Header("Version")]
        [SerializeField] private GameVersion version;

        /// <summary>
        /// Guards load so a second call does not find objects again or send INIT_GAME twice.
        /// </summary>
        private bool initiated = false;
        private LoadingScreenLogic loadingScreen;
        private SceneLoader sceneLoader;

        public static SteamStatsAndAchievements Steam => Singleton<SteamStatsAndAchievements>.getInstance();
        public static SteamLobby SteamLobby => DDOLSingleton<Seed>.getInstance().steamLobby;
        public static EventTrackerManager Tracker => Singleton<EventTrackerManager>.getInstance();
        public static FeedbackManager Feedback => Singleton<FeedbackManager>.getInstance();
        public static IPlayerManager Player => DDOLSingleton<Seed>.getInstance().playerManagerLogic;
        public static PlayerSessionManager Session => Singleton<PlayerSessionManager>.getInstance();
        public static GameVersion Version => DDOLSingleton<Seed>.getInstance().version;
        public static Lang Lang => Singleton<Lang>.getInstance();
        public static ISaveLoadSystem SaveLoad => DDOLSingleton<Seed>.getInstance().saveLoadSystem;
        public static MonoProcess MonoProcess => MonoProcess.getInstance();
        /// <summary>
        /// Explicit cast: the assigned Mirror manager must implement INetworkManager, or reading
        /// this throws InvalidCastException.
        /// </summary>
        public static INetworkManager NetworkManager => (INetworkManager)DDOLSingleton<Seed>.getInstance().networkManager;
        public static BaseInputManager InputManager => DDOLSingleton<Seed>.getInstance().inputManager;
        /// <summary>
        /// Finds a SceneLoader in the scene when none is cached and caches it; every read also
        /// hands the current loading screen to the loader, so one set via the setter still gets it.
        /// </summary>
        public static SceneLoader Scene
        {
            get
            {
                SceneLoader _loader = DDOLSingleton<Seed>.getInstance().sceneLoader;
                if (_loader == null) _loader = DDOLSingleton<Seed>.getInstance().sceneLoader = FindObjectOfType<SceneLoader>();

                _loader.setLoadingScreen(DDOLSingleton<Seed>.getInstance().loadingScreen);
                return _loader;
            }
            set
            {
                DDOLSingleton<Seed>.getInstance().sceneLoader = value;
            }
        }
        public static ILoadingScreen LoadingScreen => DDOLSingleton<Seed>.getInstance().loadingScreen;

        public void load()
        {
            if (initiated) return;
            initiated = true;

            initLoading();
            initTrackers();
            initFeedback();
        }

        private void initLoading()
        {
            loadingScreen = FindObjectOfType<LoadingScreenLogic>();
            sceneLoader = FindObjectOfType<SceneLoader>();
        }

        private void initFeedback()
        {
            Feedback.setProductId(trackerProductId);
        }

        private void initTrackers()
        {
            Tracker
                .setDebugMode(trackerDebugMode)
                .setProductId(trackerProductId);

            Tracker.track(ESeedTracker.INIT_GAME);
        }

        protected override void Awake()
        {
            // A second Seed destroys its whole GameObject and skips base.Awake, so the static
            // properties keep reading the first instance's fields.
            if (instance != null && this != instance)
            {
                Destroy(this.gameObject);
                return;
            }

            base.Awake();
        }

        void OnApplicationQuit()
        {
            Tracker.track(ESeedTracker.ON_APPLICATION_QUIT);

            // The quit event is tracked whether or not Steam started; shutdown runs only when
            // SteamManager is initialized.
            if (!SteamManager.Initialized) { return; }

            SteamAPI.Shutdown();
        }
    }
}
