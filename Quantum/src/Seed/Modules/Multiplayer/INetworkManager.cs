/*
 * Mirror-based network session contract. Server events cover server start, client disconnects, and
 * player spawning before and after it, each spawn event carrying the player GameObject, its client
 * connection and a NetworkMessage; client events cover connect and disconnect, with a general
 * OnReady. The transport can be set directly, switched by System.Type, or handled by an injected
 * ITransportSwitcher. Member status is set to host, participant or single player and read back as
 * a string, alongside start and stop controls, ping latency, and load and unload.
 */
using System;
using Mirror;
using UnityEngine;

namespace Quantum.Seed.Modules.Multiplayer {
    public interface INetworkManager {
        event Action Server_OnStartServer;
        event Action<GameObject, NetworkConnectionToClient, NetworkMessage> Server_OnBeforePlayerSpawned;
        event Action<NetworkConnectionToClient> Server_OnClientDisconnect;
        event Action<GameObject, NetworkConnectionToClient, NetworkMessage> Server_OnPlayerSpawned;

        event Action Client_OnClientConnect;
        event Action Client_OnClientDisconnect;
        
        event Action OnReady;
        Transport getTransport();
        void setTransport(Transport _transport);
        void setTransportSwitcher(ITransportSwitcher _transportSwitcher);
        void switchTransport(Type _type);
        /// <summary>
        /// Takes both a transport type and a server address, joining as a client in one call.
        /// </summary>
        void connectToOnlineHostAsClient(Type _transportType, string _serverAddress);
        void setMemberStatusAsHost();
        void setMemberStatusAsParticipant();
        void setMemberStatusAsSinglePlayer();
        string getMemberStatus();
        string getMultiplayerStatus();
        int getMaxConnections();
        void startClient();
        void startHost();
        void setNetworkAddress(string _networkAddress);
        NetworkIdentity getLocalPlayer();
        void stopClient();
        void stopServer();
        void stopHost();
        double getPingLatency();
        void load();
        bool isHost();
        bool isClient();
        bool isSinglePlayer();
        bool isHostOrSinglePlayer();
        void unload();
    }
}
