/*
 * Extends Mirror's NetworkManager with a member status (single player, participant or host), a
 * pluggable transport switcher, and events raised around server start, player spawning and
 * disconnects. Clients ask for a player with a CreatePlayerMessage as soon as they connect. The
 * server answers by creating the player object, raising events before and after adding it, and
 * tracking its identity in players. Status becomes participant when connecting to a host and host
 * when a second player is added. It returns to single player when the server stops, when a
 * participant disconnects, or when the manager is unloaded.
 */
using System;
using System.Collections.Generic;
using Mirror;
using Quantum.Seed.Modules.Multiplayer.Data;
using UnityEngine;

namespace Quantum.Seed.Modules.Multiplayer
{
    public class BasicQuantumNetworkManager : NetworkManager, INetworkManager
    {
        protected readonly List<NetworkIdentity> players = new();
        protected ITransportSwitcher transportSwitcher;
        /// <summary>
        /// Plain string from MultiplayerMemberStatus that every is* check and getMultiplayerStatus
        /// compare against.
        /// </summary>
        private string memberStatus = MultiplayerMemberStatus.SINGLE_PLAYER;

        /// <summary>
        /// Separates the first load, where Start raises OnReady, from later loads after unload,
        /// which raise it directly.
        /// </summary>
        private bool initialLoad = true;
        private bool loaded;

        public static INetworkManager getInstance()
        {
            return singleton as INetworkManager;
        }

        public override void Awake()
        {
            // Set before base.Awake so Mirror does not start a server or client on its own in a
            // headless build.
            headlessStartMode = HeadlessStartOptions.DoNothing;
            base.Awake();
        }

        public override void Start()
        {
            base.Start();
            OnReady?.Invoke();
        }

        public override void OnStopServer()
        {
            base.OnStopServer();
            // Resetting here lets a later session start as single player with an empty list.
            players.Clear();
            setMemberStatusAsSinglePlayer();
        }

        /// <summary>
        /// Does nothing while already loaded; otherwise reactivates the object. On reloads it
        /// raises OnReady itself, because Unity runs Start only once for a component.
        /// </summary>
        public void load()
        {
            if (loaded)
            {
                return;
            }

            gameObject.SetActive(true);
            loaded = true;

            if (initialLoad)
            {
                initialLoad = false;
            }
            else
            {
                OnReady?.Invoke();
            }
        }

        public event Action Server_OnStartServer;
        public event Action<GameObject, NetworkConnectionToClient, NetworkMessage> Server_OnBeforePlayerSpawned;
        public event Action<GameObject, NetworkConnectionToClient, NetworkMessage> Server_OnPlayerSpawned;
        public event Action<NetworkConnectionToClient> Server_OnClientDisconnect;
        public event Action Client_OnClientConnect;
        public event Action Client_OnClientDisconnect;
        public event Action OnReady;

        public virtual void setTransportSwitcher(ITransportSwitcher _transportSwitcher)
        {
            transportSwitcher = _transportSwitcher;
        }

        public virtual void switchTransport(Type _type)
        {
            // setTransportSwitcher must have been called first.
            transportSwitcher.switchTransport(_type);
        }

        /// <summary>
        /// Stops any running host first so the client start does not run alongside a local server,
        /// then switches to the given transport.
        /// </summary>
        public virtual void connectToOnlineHostAsClient(Type _transportType, string _serverAddress)
        {
            stopHost();
            switchTransport(_transportType);
            networkAddress = _serverAddress;

            startClient();
            setMemberStatusAsParticipant();
        }

        public void setMemberStatusAsHost()
        {
            memberStatus = MultiplayerMemberStatus.HOST;
        }

        public void setMemberStatusAsParticipant()
        {
            memberStatus = MultiplayerMemberStatus.PARTICIPANT;
        }

        public void setMemberStatusAsSinglePlayer()
        {
            memberStatus = MultiplayerMemberStatus.SINGLE_PLAYER;
        }

        public string getMemberStatus()
        {
            return memberStatus;
        }

        public string getMultiplayerStatus()
        {
            // Host and participant both count as multiplayer; a null or empty status counts as
            // single player.
            if (!string.IsNullOrEmpty(memberStatus) && memberStatus != MultiplayerMemberStatus.SINGLE_PLAYER)
            {
                return MultiplayerStatus.MULTIPLAYER;
            }

            return MultiplayerStatus.SINGLEPLAYER;
        }

        public bool isHost()
        {
            return getMemberStatus() == MultiplayerMemberStatus.HOST;
        }

        public bool isClient()
        {
            return getMemberStatus() == MultiplayerMemberStatus.PARTICIPANT;
        }

        public bool isSinglePlayer()
        {
            return getMemberStatus() == MultiplayerMemberStatus.SINGLE_PLAYER;
        }

        public bool isHostOrSinglePlayer()
        {
            return isHost() || isSinglePlayer();
        }

        public override void OnStartServer()
        {
            base.OnStartServer();

            // Registered on every server start so clients' CreatePlayerMessage requests reach
            // onCreatePlayer.
            NetworkServer.RegisterHandler<CreatePlayerMessage>(onCreatePlayer);

            Server_OnStartServer?.Invoke();
        }

        public override void OnClientConnect()
        {
            base.OnClientConnect();
            // Sends the player request right after connecting, so each connected client gets a
            // player from the server.
            requestToAddPlayer();

            Client_OnClientConnect?.Invoke();
        }

        protected virtual void requestToAddPlayer()
        {
            NetworkClient.Send(getPlayerMessage());
        }

        public override void OnServerDisconnect(NetworkConnectionToClient _conn)
        {
            // Raised before the base handling so subscribers still see the connection in its
            // pre-disconnect state.
            Server_OnClientDisconnect?.Invoke(_conn);

            base.OnServerDisconnect(_conn);
        }

        public override void OnClientDisconnect()
        {
            base.OnClientDisconnect();

            // A participant whose link to the host ends plays alone again.
            if (isClient())
            {
                setMemberStatusAsSinglePlayer();
            }

            Client_OnClientDisconnect?.Invoke();
        }

        protected virtual CreatePlayerMessage getPlayerMessage()
        {
            return new CreatePlayerMessage();
        }

        protected virtual void onCreatePlayer(NetworkConnectionToClient _connection, CreatePlayerMessage _message)
        {
            var go = createPlayerGameObject();

            // Subscribers can prepare the new object before it is added for the connection; the
            // second event fires after it is added and tracked.
            Server_OnBeforePlayerSpawned?.Invoke(go, _connection, _message);

            addMultiplayerPlayer(_connection, go);

            Server_OnPlayerSpawned?.Invoke(go, _connection, _message);
        }

        protected virtual GameObject createPlayerGameObject()
        {
            // GetStartPosition gives null when no start positions exist, and the prefab then
            // spawns at its own default position and rotation.
            var startPos = GetStartPosition();
            return startPos != null
                ? Instantiate(playerPrefab, startPos.position, startPos.rotation)
                : Instantiate(playerPrefab);
        }

        /// <summary>
        /// The host's own player is the first entry, so a second player means another peer has
        /// joined and this side becomes HOST. The list is emptied when the server stops, but never
        /// pruned on disconnect.
        /// </summary>
        protected virtual void addMultiplayerPlayer(NetworkConnectionToClient _connection, GameObject _gameObject)
        {
            NetworkServer.AddPlayerForConnection(_connection, _gameObject);
            players.Add(_gameObject.GetComponent<NetworkIdentity>());

            if (players.Count > 1)
            {
                setMemberStatusAsHost();
            }
        }

        [Server]
        public virtual List<NetworkIdentity> server_getPlayers()
        {
            // Returns the list itself rather than a copy, so callers share it with the manager and
            // can change it.
            return players;
        }

        public Transport getTransport()
        {
            return transport;
        }

        public void setTransport(Transport _transport)
        {
            transport = _transport;
        }

        public int getMaxConnections()
        {
            return maxConnections;
        }

        public void startClient()
        {
            StartClient();
        }

        public void startHost()
        {
            StartHost();
        }

        public void setNetworkAddress(string _networkAddress)
        {
            networkAddress = _networkAddress;
        }

        public NetworkIdentity getLocalPlayer()
        {
            return NetworkClient.localPlayer;
        }

        /// <summary>
        /// Stops whatever runs locally: the client if active, and also the server, so on a host
        /// both sides stop.
        /// </summary>
        public void stopClient()
        {
            if (NetworkClient.active)
            {
                Debug.Log("Disconnect Local Client");
                StopClient();
            }

            if (NetworkServer.active)
            {
                Debug.Log("Disconnect Local Server");
                stopServer();
            }
        }

        public void stopServer()
        {
            StopServer();
        }

        public void stopHost()
        {
            StopHost();
        }

        public double getPingLatency()
        {
            // Returns 999 instead of a measured value when no client is active.
            if (!NetworkClient.active)
            {
                return 999;
            }
            else
            {
                // Round-trip time is in seconds, so 0.0431 s becomes 43 ms.
                return Math.Round(NetworkTime.rtt * 1e3);
            }
        }

        public virtual void unload()
        {
            // Clears tracked players and drops every event subscriber, so handlers from an earlier
            // session cannot fire after a reload.
            players.Clear();

            Server_OnStartServer = null;
            Server_OnBeforePlayerSpawned = null;
            Server_OnPlayerSpawned = null;
            Server_OnClientDisconnect = null;
            Client_OnClientConnect = null;
            Client_OnClientDisconnect = null;
            OnReady = null;

            loaded = false;
            memberStatus = MultiplayerMemberStatus.SINGLE_PLAYER;

            if (isHost())
            {
                stopHost();
            }
            else
            {
                stopClient();
            }
        }
    }
}
