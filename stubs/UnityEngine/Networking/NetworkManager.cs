// Stand-in for Unity's UNet UnityEngine.Networking.NetworkManager: the singleton that starts and stops
// a host (server plus local client on one connection), a client, and server scene changes, with
// the virtual callbacks in UNet's order. No transport exists: a client that is not the host's own
// cannot reach a server, and its connection fails.
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public static string networkSceneName = "";

        public int networkPort = 7777;
        public string networkAddress = "localhost";
        public bool dontDestroyOnLoad = true;
        public bool autoCreatePlayer = true;
        public GameObject playerPrefab;
        public string matchName = "default";
        public uint matchSize = 4;
        public ConnectionConfig connectionConfig { get; } = new ConnectionConfig();
        public NetworkClient client;

        private static bool loadingScene, sceneLoadDone;

        public virtual void Awake()
        {
            if (singleton == this) return;
            if (dontDestroyOnLoad)
            {
                if (singleton != null)
                {
                    Destroy(gameObject);
                    return;
                }
                singleton = this;
                DontDestroyOnLoad(gameObject);
            }
            else singleton = this;
        }

        public virtual NetworkClient StartHost()
        {
            OnStartHost();
            if (!StartServer()) return null;
            var localServerSide = NetworkServer.AddLocalClient();
            client = new NetworkClient { connection = new NetworkConnection { address = "localServer" }, isConnected = true };
            OnServerConnect(localServerSide);
            OnStartClient(client);
            var localClient = client;
            NetworkServer.PostToLocalClient(() => { if (client == localClient) OnClientConnect(localClient.connection); });
            return client;
        }

        public bool StartServer()
        {
            OnStartServer();
            // A running server still holds the port.
            if (NetworkServer.active)
            {
                Debug.LogError("StartServer listen failed.");
                return false;
            }
            NetworkServer.Listen();
            NetworkServer.SpawnObjects();
            return true;
        }

        public NetworkClient StartClient()
        {
            client = new NetworkClient { connection = new NetworkConnection { address = networkAddress, connectionId = 1, hostId = 0 } };
            OnStartClient(client);
            // No server listens anywhere this client can reach: the connection attempt fails.
            var failed = client;
            NetworkServer.PostToLocalClient(() => { if (client == failed) OnClientDisconnect(failed.connection); });
            return client;
        }

        public virtual void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            networkSceneName = "";
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                client.isConnected = false;
                client = null;
            }
            ClientScene.Shutdown();
        }

        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            loadingScene = true;
            sceneLoadDone = false;
            SceneManager.sceneLoaded -= OnSceneLoadedInternal;
            SceneManager.sceneLoaded += OnSceneLoadedInternal;
            SceneManager.LoadScene(newSceneName);
        }

        private static void OnSceneLoadedInternal(Scene scene, LoadSceneMode mode)
        {
            if (loadingScene) sceneLoadDone = true;
        }

        // Called by NetworkServer.StepInternal: once the scene of a server scene change has loaded,
        // spawns its network objects and makes the clients ready again.
        internal static void UpdateScene()
        {
            if (!sceneLoadDone) return;
            loadingScene = sceneLoadDone = false;
            var manager = singleton;
            if (manager == null) return;
            if (NetworkServer.active)
            {
                NetworkServer.SpawnObjects();
                manager.OnServerSceneChanged(networkSceneName);
            }
            if (manager.client != null && manager.client.isConnected) manager.OnClientSceneChanged(manager.client.connection);
        }

        internal static void ResetInternal()
        {
            singleton = null;
            networkSceneName = "";
            loadingScene = sceneLoadDone = false;
            SceneManager.sceneLoaded -= OnSceneLoadedInternal;
        }

        public virtual void OnServerConnect(NetworkConnection conn) { }

        public virtual void OnServerDisconnect(NetworkConnection conn) { }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            if (conn.players.Count == 0 && LogFilter.logDebug) Debug.Log("Ready with no player object");
            NetworkServer.SetClientReady(conn);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
        }

        public virtual void OnServerSceneChanged(string sceneName) { }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer) ClientScene.AddPlayer(0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer && !ClientScene.HasLivePlayer()) ClientScene.AddPlayer(0);
        }

        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopHost() { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }
    }
}
