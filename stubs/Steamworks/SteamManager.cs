// Stand-in for Steamworks.NET's SteamManager script for Unity (not the real script): starts the Steam API on Awake, runs its callbacks each Update, shuts it down when destroyed.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour {
    internal static SteamManager instance;
    bool initialized;

    public static bool Initialized => instance != null && instance.initialized;

    protected virtual void Awake() {
        if (instance != null) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
        initialized = SteamAPI.Init();
        if (!initialized) Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed.");
    }

    protected virtual void OnDestroy() {
        if (instance != this) return;
        instance = null;
        if (initialized) SteamAPI.Shutdown();
    }

    protected virtual void Update() {
        if (initialized) SteamAPI.RunCallbacks();
    }
}
