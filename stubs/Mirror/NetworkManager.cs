// Stand-in for Mirror's NetworkManager (not the real library): one singleton starting and stopping the in-process server, host client and client.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror {
    public enum HeadlessStartOptions { DoNothing }

    public class NetworkManager : MonoBehaviour {
        static NetworkManager() { StandInHost.Resetting += () => { singleton = null; startPositions.Clear(); startPositionIndex = 0; }; }

        public static NetworkManager singleton { get; internal set; }
        public static List<Transform> startPositions = new List<Transform>();
        public static int startPositionIndex;

        public GameObject playerPrefab;
        public string networkAddress = "localhost";
        /// <summary>
        /// This stub never checks this count, so any number of clients can join. Mirror's server
        /// turns away connections beyond it.
        /// </summary>
        public int maxConnections = 100;
        public Transport transport;
        // Only a headless server build starts by itself; the stand-in runs as a client build.
        public HeadlessStartOptions headlessStartMode = HeadlessStartOptions.DoNothing;

        public virtual void Awake() {
            if (singleton != null && singleton != this) { Destroy(gameObject); return; }
            singleton = this;
            DontDestroyOnLoad(gameObject);
            if (transport != null) Transport.active = transport;
        }

        public virtual void Start() { }

        public void StartServer() {
            if (NetworkServer.active) { Debug.LogWarning("Server already started."); return; }
            NetworkServer.Listen();
            Safe(OnStartServer);
            NetworkServer.SpawnObjects(playerPrefab);
        }

        public void StartHost() {
            if (NetworkServer.active || NetworkClient.active) { Debug.LogWarning("Server or Client already started."); return; }
            StartServer();
            NetworkClient.ConnectHost();
            Safe(OnClientConnect);
        }

        public void StartClient() {
            if (NetworkClient.active) { Debug.LogWarning("Client already started."); return; }
            if (string.IsNullOrWhiteSpace(networkAddress)) { Debug.LogError("Must set the Network Address field in the manager"); return; }
            // In this stub the connect never completes, so OnClientConnect never follows. In
            // Mirror, reaching a server at this address brings it.
            NetworkClient.Connect(networkAddress);
        }

        public void StopClient() {
            if (!NetworkClient.active) return;
            NetworkClient.Disconnect();
            Safe(OnClientDisconnect);
        }

        public void StopServer() {
            if (!NetworkServer.active) return;
            if (NetworkClient.isConnected) StopClient();
            Safe(OnStopServer);
            NetworkServer.Shutdown();
        }

        public void StopHost() {
            StopClient();
            StopServer();
        }

        // Round robin over the registered start positions; null when there are none.
        public Transform GetStartPosition() {
            startPositions.RemoveAll(t => t == null);
            if (startPositions.Count == 0) return null;
            // This is always round robin. Mirror's manager chooses by its playerSpawnMethod field,
            // which defaults to random.
            return startPositions[startPositionIndex++ % startPositions.Count];
        }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnClientConnect() { }
        public virtual void OnClientDisconnect() { }
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) { NetworkServer.DestroyPlayerForConnection(conn); }

        static void Safe(Action callback) {
            try { callback(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
