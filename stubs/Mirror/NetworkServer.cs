// Stand-in for Mirror's NetworkServer, NetworkClient, NetworkTime, NetworkConnectionToClient and NetworkMessage (not the real library): server and host client in one process; a client toward another address never connects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror {
    public interface NetworkMessage { }

    public class NetworkConnectionToClient {
        public readonly int connectionId;
        public NetworkIdentity identity { get; internal set; }

        public NetworkConnectionToClient(int networkConnectionId) { connectionId = networkConnectionId; }

        public override string ToString() { return "connection(" + connectionId + ")"; }
    }

    public static class NetworkServer {
        static NetworkServer() { StandInHost.Resetting += Reset; StandInHost.FrameUpdate += CheckSyncVars; }

        public static bool active { get; private set; }
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        internal static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        internal static NetworkConnectionToClient localConnection { get; private set; }

        static readonly Dictionary<Type, Action<NetworkConnectionToClient, NetworkMessage>> handlers = new Dictionary<Type, Action<NetworkConnectionToClient, NetworkMessage>>();
        static readonly Dictionary<NetworkBehaviour, object[]> syncValues = new Dictionary<NetworkBehaviour, object[]>();
        static readonly Dictionary<Type, (FieldInfo field, MethodInfo hook)[]> syncFields = new Dictionary<Type, (FieldInfo, MethodInfo)[]>();
        static uint nextNetId;
        static int nextConnectionId;

        static void Reset() {
            active = false;
            spawned.Clear(); connections.Clear(); handlers.Clear(); syncValues.Clear();
            localConnection = null;
            nextNetId = 0; nextConnectionId = 0;
        }

        /// <summary>
        /// requireAuthentication is ignored here, so every connection's messages reach the handler.
        /// Mirror refuses a message that needs authentication when it comes from a connection not
        /// yet authenticated.
        /// </summary>
        public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) where T : NetworkMessage {
            handlers[typeof(T)] = (conn, message) => handler(conn, (T)message);
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player) {
            var identity = player != null ? player.GetComponent<NetworkIdentity>() : null;
            if (identity == null) { Debug.LogWarning("AddPlayer: player GameObject has no NetworkIdentity: " + player); return false; }
            if (!active || conn.identity != null) { Debug.LogWarning("AddPlayer: server not active or " + conn + " already has a player"); return false; }
            conn.identity = identity;
            identity.connectionToClient = conn;
            bool local = conn == localConnection && NetworkClient.isConnected;
            if (local) { NetworkClient.localPlayer = identity; identity.isLocalPlayer = true; }
            if (identity.netId == 0) SpawnIdentity(identity);
            else if (local && identity.isClient) identity.Each(b => b.OnStartLocalPlayer(), "OnStartLocalPlayer");
            return true;
        }

        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null) {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            var identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity."); return; }
            if (ownerConnection != null) identity.connectionToClient = ownerConnection;
            SpawnIdentity(identity);
        }

        // ---- what the manager, the host client and NetworkIdentity call ----
        internal static void Listen() { active = true; }

        // Every active NetworkIdentity present when the server starts is a scene object (the player prefab excepted).
        internal static void SpawnObjects(GameObject playerPrefab) {
            // FindObjectsOfType skips inactive objects, so an inactive scene object stays
            // unspawned here. Mirror's SpawnObjects also takes inactive scene objects and
            // activates them.
            foreach (var identity in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>()) {
                if (identity.netId != 0 || (playerPrefab != null && identity.gameObject == playerPrefab)) continue;
                identity.sceneObject = true;
                SpawnIdentity(identity);
            }
        }

        static void SpawnIdentity(NetworkIdentity identity) {
            if (identity.netId != 0) return;
            identity.netId = ++nextNetId;
            identity.isServer = true;
            identity.FindBehaviours();
            spawned[identity.netId] = identity;
            foreach (var b in identity.behaviours) syncValues[b] = SyncFields(b.GetType()).Select(f => f.field.GetValue(b)).ToArray();
            identity.Each(b => b.OnStartServer(), "OnStartServer");
            if (NetworkClient.isConnected) ShowToHostClient(identity);
        }

        internal static void ShowToHostClient(NetworkIdentity identity) {
            if (identity.isClient) return;
            identity.isClient = true;
            identity.Each(b => b.OnStartClient(), "OnStartClient");
            if (identity.isLocalPlayer) identity.Each(b => b.OnStartLocalPlayer(), "OnStartLocalPlayer");
        }

        internal static void HideFromHostClient(NetworkIdentity identity) {
            if (!identity.isClient) return;
            identity.Each(b => b.OnStopClient(), "OnStopClient");
            identity.isClient = identity.isLocalPlayer = false;
            if (ReferenceEquals(NetworkClient.localPlayer, identity)) NetworkClient.localPlayer = null;
        }

        internal static void Unspawn(NetworkIdentity identity) {
            if (identity.netId == 0) return;
            spawned.Remove(identity.netId);
            HideFromHostClient(identity);
            identity.Each(b => b.OnStopServer(), "OnStopServer");
            foreach (var b in identity.behaviours) syncValues.Remove(b);
            var conn = identity.connectionToClient;
            if (conn != null && ReferenceEquals(conn.identity, identity)) conn.identity = null;
            identity.netId = 0;
            identity.isServer = false;
            identity.connectionToClient = null;
        }

        // Unspawned at once; the GameObject goes as Destroy does (end of frame inside the frame loop).
        internal static void DestroyObject(NetworkIdentity identity) {
            Unspawn(identity);
            UnityEngine.Object.Destroy(identity.gameObject);
        }

        internal static void DestroyPlayerForConnection(NetworkConnectionToClient conn) {
            if (conn.identity != null) DestroyObject(conn.identity);
        }

        internal static NetworkConnectionToClient Connect(bool local) {
            var conn = new NetworkConnectionToClient(local ? 0 : ++nextConnectionId);
            connections[conn.connectionId] = conn;
            if (local) localConnection = conn;
            return conn;
        }

        internal static void Disconnect(NetworkConnectionToClient conn) {
            if (!connections.Remove(conn.connectionId)) return;
            if (conn == localConnection) localConnection = null;
            var manager = NetworkManager.singleton;
            try {
                if (manager != null) manager.OnServerDisconnect(conn);
                else DestroyPlayerForConnection(conn);
            } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void OnMessage(NetworkConnectionToClient conn, NetworkMessage message) {
            if (!active || !connections.ContainsKey(conn.connectionId)) return;
            if (!handlers.TryGetValue(message.GetType(), out var handler)) { Debug.LogWarning("Unknown message " + message.GetType() + " from " + conn); return; }
            try { handler(conn, message); } catch (Exception e) { Debug.LogException(e); }
        }

        // Remote connections leave; runtime-spawned objects are destroyed, scene objects only unspawned.
        internal static void Shutdown() {
            foreach (var conn in connections.Values.ToArray()) Disconnect(conn);
            foreach (var identity in spawned.Values.ToArray()) {
                if (identity.sceneObject) Unspawn(identity);
                else DestroyObject(identity);
            }
            handlers.Clear();
            active = false;
        }

        // No weaver: a [SyncVar] field's change is found by comparing it once a frame; its hook runs where a client sees the object.
        static void CheckSyncVars() {
            foreach (var pair in syncValues.ToArray()) {
                var fields = SyncFields(pair.Key.GetType());
                for (int i = 0; i < fields.Length; i++) {
                    object old = pair.Value[i], now = fields[i].field.GetValue(pair.Key);
                    // A hook therefore runs up to a frame late. Several changes within one frame
                    // give one call with the first old and last new value, and a value set back to
                    // its start gives none. On a host, Mirror's generated setter calls the hook
                    // during the assignment.
                    if (Equals(old, now)) continue;
                    pair.Value[i] = now;
                    if (fields[i].hook == null || !pair.Key.isClient) continue;
                    try { fields[i].hook.Invoke(pair.Key, new[] { old, now }); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
            }
        }

        static (FieldInfo field, MethodInfo hook)[] SyncFields(Type type) {
            if (syncFields.TryGetValue(type, out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var list = new List<(FieldInfo, MethodInfo)>();
            for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType) {
                foreach (var f in t.GetFields(flags)) {
                    var attr = f.GetCustomAttribute<SyncVarAttribute>();
                    if (attr == null) continue;
                    MethodInfo hook = null;
                    for (Type h = type; attr.hook != null && hook == null && h != null; h = h.BaseType) hook = h.GetMethod(attr.hook, flags, null, new[] { f.FieldType, f.FieldType }, null);
                    if (attr.hook != null && hook == null) Debug.LogError("SyncVar hook " + attr.hook + "(" + f.FieldType.Name + ", " + f.FieldType.Name + ") not found on " + type);
                    list.Add((f, hook));
                }
            }
            return syncFields[type] = list.ToArray();
        }
    }

    public static class NetworkClient {
        static NetworkClient() { StandInHost.Resetting += () => { active = isConnected = false; localPlayer = null; }; }

        public static bool active { get; internal set; }        // connecting or connected
        public static bool isConnected { get; internal set; }   // only the host client connects in this process
        public static NetworkIdentity localPlayer { get; internal set; }

        public static void Send<T>(T message, int channelId = 0) where T : NetworkMessage {
            if (!isConnected) { Debug.LogError("NetworkClient.Send: not connected to a server"); return; }
            // The handler runs before Send returns, and channelId is ignored. In Mirror, even the
            // host client's messages are queued and handled on a later update.
            NetworkServer.OnMessage(NetworkServer.localConnection, message);
        }

        internal static void ConnectHost() {
            active = isConnected = true;
            NetworkServer.Connect(true);
            foreach (var identity in NetworkServer.spawned.Values.ToArray()) NetworkServer.ShowToHostClient(identity);
        }

        // Nothing answers at another address from this process: the attempt stays pending until stopped.
        internal static void Connect(string address) {
            active = true;
        }

        internal static void Disconnect() {
            if (isConnected && NetworkServer.localConnection != null) NetworkServer.Disconnect(NetworkServer.localConnection);
            foreach (var identity in NetworkServer.spawned.Values.ToArray()) NetworkServer.HideFromHostClient(identity);
            active = isConnected = false;
            localPlayer = null;
        }
    }

    public static class NetworkTime {
        /// <summary>
        /// Mirror measures rtt with ping messages. Here it is only the value set on MirrorStandIn.
        /// </summary>
        public static double rtt => NetworkClient.isConnected ? MirrorStandIn.RoundTripTime : 0;
    }

    // Host side of the stand-in (no Mirror API): what another player's client, or the link, would do to this process's server.
    public static class MirrorStandIn {
        static MirrorStandIn() { StandInHost.Resetting += () => RoundTripTime = 0; }

        // Round trip of the host client's link in seconds; in-process delivery takes none, so 0 unless set.
        public static double RoundTripTime { get; set; }

        public static NetworkConnectionToClient ConnectClient() {
            if (!NetworkServer.active) throw new InvalidOperationException("No server is running to connect to.");
            return NetworkServer.Connect(false);
        }

        public static void Send<T>(NetworkConnectionToClient connection, T message) where T : NetworkMessage { NetworkServer.OnMessage(connection, message); }

        public static void DisconnectClient(NetworkConnectionToClient connection) { NetworkServer.Disconnect(connection); }
    }
}
