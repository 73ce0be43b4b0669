// Stand-in for Unity's UNet server and client side (UnityEngine.Networking): NetworkServer,
// NetworkConnection, NetworkClient, ClientScene, ConnectionConfig, LogFilter. Only a host runs on
// this machine: the server and its local client share one process and the same objects. Messages
// from the server to the local client are queued and delivered by StepInternal once a frame, as
// UNet's LocalClient does; messages from the local client reach the server at once.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int hostId = -1;
        public int connectionId;
        public bool isReady;
        public string address;
        internal readonly List<NetworkIdentity> players = new List<NetworkIdentity>();

        public override string ToString()
        {
            return string.Format("hostId: {0} connectionId: {1} isReady: {2}", hostId, connectionId, isReady);
        }
    }

    public class ConnectionConfig
    {
        public uint DisconnectTimeout { get; set; } = 2000;
    }

    public class NetworkClient
    {
        public NetworkConnection connection { get; internal set; }
        public bool isConnected { get; internal set; }

        // Round-trip time in milliseconds; the local client of a host has none.
        public int GetRTT() { return 0; }
    }

    public static class LogFilter
    {
        public const int Developer = 0, Debug = 1, Info = 2, Warn = 3, Error = 4;
        public static int currentLogLevel = Info;
        public static bool logDebug { get { return currentLogLevel <= Debug; } }
        public static bool logWarn { get { return currentLogLevel <= Warn; } }
        public static bool logError { get { return currentLogLevel <= Error; } }
    }

    public static class NetworkServer
    {
        private static readonly List<NetworkConnection> connectionList = new List<NetworkConnection>();
        private static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        private static readonly Queue<Action> localClientMessages = new Queue<Action>();
        private static uint nextNetId = 1;

        public static bool active { get; private set; }
        public static bool localClientActive { get; private set; }
        public static ReadOnlyCollection<NetworkConnection> connections { get; } = connectionList.AsReadOnly();
        internal static NetworkConnection localConnection { get; private set; }

        internal static void Listen() { active = true; }

        // Queues a message to the local client.
        internal static void PostToLocalClient(Action message) { localClientMessages.Enqueue(message); }

        // Called once a frame by the engine: delivers the messages queued before this step (those
        // queued while delivering wait for the next one), then finishes a server scene change.
        public static void StepInternal()
        {
            for (int count = localClientMessages.Count; count > 0 && localClientMessages.Count > 0; count--)
            {
                try { localClientMessages.Dequeue()(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            NetworkManager.UpdateScene();
        }

        public static void ResetInternal()
        {
            connectionList.Clear();
            objects.Clear();
            localClientMessages.Clear();
            active = localClientActive = false;
            localConnection = null;
            nextNetId = 1;
            ClientScene.ResetInternal();
            NetworkManager.ResetInternal();
        }

        // The local client's connection takes index 0, with the address UNet gives it.
        internal static NetworkConnection AddLocalClient()
        {
            localConnection = new NetworkConnection { address = "localClient" };
            if (connectionList.Count == 0) connectionList.Add(localConnection);
            else connectionList[0] = localConnection;
            localClientActive = true;
            // Objects spawned before the local client existed start on it now.
            foreach (var identity in objects.Values)
            {
                if (identity && !identity.isClient) identity.StartClient();
            }
            return localConnection;
        }

        public static void Shutdown()
        {
            active = localClientActive = false;
            connectionList.Clear();
            localConnection = null;
            localClientMessages.Clear();
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity identity;
            return objects.TryGetValue(netId, out identity) && identity ? identity.gameObject : null;
        }

        private static NetworkIdentity GetIdentity(GameObject obj, string caller)
        {
            var identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null) Debug.LogError(caller + " " + obj.name + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj.name);
            return identity;
        }

        public static void Spawn(GameObject obj)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj.name + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            var identity = GetIdentity(obj, "SpawnObject");
            if (identity != null) SpawnIdentity(identity);
        }

        private static void SpawnIdentity(NetworkIdentity identity)
        {
            if (identity.markedForReset) identity.ResetState();
            if (identity.netId.IsEmpty())
            {
                identity.netId = new NetworkInstanceId(nextNetId++);
            }
            objects[identity.netId] = identity;
            identity.isServer = true;
            identity.hasAuthority = !identity.localPlayerAuthority;
            identity.Each(b => b.OnStartServer());
            if (localClientActive) identity.StartClient();
            if (identity.hasAuthority) identity.Each(b => b.OnStartAuthority());
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            if (!conn.isReady)
            {
                Debug.LogError("SpawnWithClientAuthority NetworkConnection is not ready!");
                return false;
            }
            Spawn(obj);
            var identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null || !identity.isServer) return false;
            if (!identity.localPlayerAuthority)
            {
                Debug.LogError("AssignClientAuthority can only be used for NetworkIdentity component with LocalPlayerAuthority set.");
                return false;
            }
            identity.clientAuthorityOwner = conn;
            // The owner learns of its authority through a message.
            if (conn == localConnection) PostToLocalClient(() => { if (identity) identity.SetAuthority(true); });
            return true;
        }

        // Spawns the scene's network objects that are not spawned yet.
        public static void SpawnObjects()
        {
            if (!active) return;
            foreach (var identity in Object.FindObjectsOfType<NetworkIdentity>())
            {
                if (!identity.netId.IsEmpty() && !identity.markedForReset) continue;
                identity.sceneObject = true;
                SpawnIdentity(identity);
            }
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            var identity = GetIdentity(player, "AddPlayer:");
            if (identity == null) return false;
            conn.players.Add(identity);
            identity.connectionToClient = conn;
            identity.playerControllerId = playerControllerId;
            SetClientReady(conn);
            SpawnIdentity(identity);
            // The local client's player is set up at once: owner, authority, local player.
            if (conn == localConnection)
            {
                identity.clientAuthorityOwner = conn;
                identity.connectionToServer = ClientScene.readyConnection;
                identity.SetAuthority(true);
                identity.isLocalPlayer = true;
                identity.Each(b => b.OnStartLocalPlayer());
            }
            return true;
        }

        public static void Destroy(GameObject obj)
        {
            var identity = GetIdentity(obj, "NetworkServer.Destroy:");
            if (identity == null) return;
            objects.Remove(identity.netId);
            if (localClientActive) identity.Each(b => b.OnNetworkDestroy());
            Object.Destroy(obj);
            identity.markedForReset = true;
        }

        // The host's client drops every spawned object when it stops: runtime objects are destroyed,
        // scene objects deactivated; all are marked to spawn again.
        internal static void DestroyAllClientObjects()
        {
            foreach (var identity in objects.Values)
            {
                if (!identity) continue;
                if (identity.sceneObject) identity.gameObject.SetActive(false);
                else Object.Destroy(identity.gameObject);
                identity.markedForReset = true;
            }
            objects.Clear();
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
        }

        public static void SetClientNotReady(NetworkConnection conn)
        {
            if (!conn.isReady) return;
            conn.isReady = false;
            if (conn == localConnection) PostToLocalClient(() => ClientScene.ready = false);
        }

        public static void SetAllClientsNotReady()
        {
            foreach (var conn in connectionList)
            {
                if (conn != null) SetClientNotReady(conn);
            }
        }
    }

    public static class ClientScene
    {
        public static bool ready { get; internal set; }
        public static NetworkConnection readyConnection { get; private set; }

        internal static void ResetInternal()
        {
            ready = false;
            readyConnection = null;
        }

        // The host's client shares the server's objects.
        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return NetworkServer.FindLocalObject(netId);
        }

        public static bool Ready(NetworkConnection conn)
        {
            if (ready)
            {
                Debug.LogError("A connection has already been set as ready. There can only be one.");
                return false;
            }
            ready = true;
            readyConnection = conn;
            var server = NetworkServer.localConnection;
            if (server != null)
            {
                if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerReady(server);
                else NetworkServer.SetClientReady(server);
            }
            return true;
        }

        public static bool AddPlayer(short playerControllerId)
        {
            return AddPlayer(readyConnection, playerControllerId);
        }

        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            if (readyConn == null || !ready)
            {
                Debug.LogError("Must call AddPlayer() with a connection the first time to become ready.");
                return false;
            }
            var server = NetworkServer.localConnection;
            if (server != null && NetworkManager.singleton != null) NetworkManager.singleton.OnServerAddPlayer(server, playerControllerId);
            return true;
        }

        internal static bool HasLivePlayer()
        {
            var server = NetworkServer.localConnection;
            return server != null && server.players.Exists(p => p);
        }

        internal static void Shutdown()
        {
            ResetInternal();
            NetworkServer.DestroyAllClientObjects();
        }
    }
}
