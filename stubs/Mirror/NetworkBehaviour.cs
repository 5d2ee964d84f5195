// Stand-in for Mirror's NetworkIdentity, NetworkBehaviour and its attributes (not the real library): no weaver, so [Command]/[ClientRpc]/[Server] methods are plain calls and [SyncVar] hooks are raised by NetworkServer's frame check.
using System;
using System.Linq;
using UnityEngine;

namespace Mirror {
    public enum SyncDirection { ServerToClient }

    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public bool requiresAuthority = true; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }

    // The object's network id and roles; set while the object is spawned on this process's server and seen by its client.
    public sealed class NetworkIdentity : MonoBehaviour {
        public uint netId { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; internal set; }
        internal bool sceneObject;
        internal NetworkBehaviour[] behaviours = new NetworkBehaviour[0];

        // A copy made by Instantiate starts unspawned, whatever its original was.
        void Awake() { netId = 0; isServer = isClient = isLocalPlayer = false; connectionToClient = null; sceneObject = false; }

        void OnDestroy() { NetworkServer.Unspawn(this); }

        internal void FindBehaviours() { behaviours = GetComponentsInChildren<NetworkBehaviour>(true).Where(b => b.netIdentity == this).ToArray(); }

        internal void Each(Action<NetworkBehaviour> call, string what) {
            foreach (var b in behaviours) {
                try { call(b); } catch (Exception e) { Debug.LogError("Exception in " + what + " of " + b.GetType().Name + ": " + e); }
            }
        }
    }

    public class NetworkBehaviour : MonoBehaviour {
        public SyncDirection syncDirection = SyncDirection.ServerToClient;

        public NetworkIdentity netIdentity => GetComponentInParent<NetworkIdentity>(true);
        public bool isServer { get { var id = netIdentity; return id != null && id.isServer; } }
        public bool isClient { get { var id = netIdentity; return id != null && id.isClient; } }
        public bool isLocalPlayer { get { var id = netIdentity; return id != null && id.isLocalPlayer; } }
        public NetworkConnectionToClient connectionToClient { get { var id = netIdentity; return id != null ? id.connectionToClient : null; } }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }

        // Mirror's weaver marks the classes it processed; the stand-in processes none.
        public virtual bool Weaved() { return false; }
    }
}
