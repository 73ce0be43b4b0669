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
        // Round-trip time in milliseconds; the local client of a host has none.
        public int GetRTT() { return 0; }
    }

    public static class LogFilter
    {
        public static int currentLogLevel = 2; // Info: Developer 0, Debug 1, Info 2, Warn 3, Error 4
        public static bool logDebug { get { return currentLogLevel <= 1; } }
        public static bool logWarn { get { return currentLogLevel <= 3; } }
    }

    public static class NetworkServer
    {
        private static readonly List<NetworkConnection> connectionList = new List<NetworkConnection>();
        private static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        private static readonly Queue<Action> localClientMessages = new Queue<Action>();
        private static uint nextNetId = 1;

        public static bool active { get; internal set; }
        public static ReadOnlyCollection<NetworkConnection> connections { get; } = connectionList.AsReadOnly();
        internal static NetworkConnection localConnection { get; private set; }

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
            Shutdown();
            objects.Clear();
            nextNetId = 1;
            ClientScene.ready = false;
            NetworkManager.ResetInternal();
        }

        // The local client's connection takes index 0, with the address UNet gives it.
        internal static NetworkConnection AddLocalClient()
        {
            localConnection = new NetworkConnection { address = "localClient" };
            connectionList.Insert(0, localConnection);
            return localConnection;
        }

        internal static void Shutdown()
        {
            active = false;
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

        // Objects with local player authority wait for a client to be given it; others belong to
        // the server.
        private static void SpawnIdentity(NetworkIdentity identity)
        {
            if (identity.markedForReset) identity.ResetState();
            if (identity.netId.IsEmpty()) identity.netId = new NetworkInstanceId(nextNetId++);
            objects[identity.netId] = identity;
            identity.server = true;
            identity.Each(b => b.OnStartServer());
            if (!identity.localPlayerAuthority) identity.StartAuthority();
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
            // The owner learns of its authority through a message.
            if (conn == localConnection) PostToLocalClient(() => { if (identity) identity.StartAuthority(); });
            return true;
        }

        // Spawns the scene's network objects that are not spawned yet.
        internal static void SpawnObjects()
        {
            if (!active) return;
            foreach (var identity in Object.FindObjectsOfType<NetworkIdentity>())
            {
                if (!identity.netId.IsEmpty() && !identity.markedForReset) continue;
                identity.sceneObject = true;
                SpawnIdentity(identity);
            }
        }

        // The local client's player is set up at once: authority, then local player.
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            var identity = GetIdentity(player, "AddPlayer:");
            if (identity == null) return false;
            conn.players.Add(identity);
            identity.connectionToClient = conn;
            conn.isReady = true;
            SpawnIdentity(identity);
            if (conn == localConnection)
            {
                identity.StartAuthority();
                identity.Each(b => b.OnStartLocalPlayer());
            }
            return true;
        }

        public static void Destroy(GameObject obj)
        {
            var identity = GetIdentity(obj, "NetworkServer.Destroy:");
            if (identity == null) return;
            objects.Remove(identity.netId);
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

        public static void SetAllClientsNotReady()
        {
            foreach (var conn in connectionList)
            {
                if (conn == null || !conn.isReady) continue;
                conn.isReady = false;
                if (conn == localConnection) PostToLocalClient(() => ClientScene.ready = false);
            }
        }
    }

    public static class ClientScene
    {
        public static bool ready { get; internal set; }

        // The host's client shares the server's objects.
        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return NetworkServer.FindLocalObject(netId);
        }

        // Readying the local client readies its connection on the server (OnServerReady).
        internal static void Ready()
        {
            if (ready)
            {
                Debug.LogError("A connection has already been set as ready. There can only be one.");
                return;
            }
            ready = true;
            NetworkManager.singleton.OnServerReady(NetworkServer.localConnection);
        }

        internal static void AddPlayer()
        {
            NetworkManager.singleton.OnServerAddPlayer(NetworkServer.localConnection, 0);
        }

        internal static bool HasLivePlayer()
        {
            return NetworkServer.localConnection.players.Exists(p => p);
        }
    }
}
