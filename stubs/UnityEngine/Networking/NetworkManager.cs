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

        public int networkPort = 7777;
        public string networkAddress = "localhost";
        public bool dontDestroyOnLoad = true;
        public bool autoCreatePlayer = true;
        public GameObject playerPrefab;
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

        public NetworkClient StartHost()
        {
            OnStartHost();
            if (!StartServer()) return null;
            var localClient = client = new NetworkClient();
            OnServerConnect(NetworkServer.AddLocalClient());
            NetworkServer.PostToLocalClient(() => { if (client == localClient) ClientConnect(); });
            return client;
        }

        public bool StartServer()
        {
            // A running server still holds the port.
            if (NetworkServer.active)
            {
                Debug.LogError("StartServer listen failed.");
                return false;
            }
            NetworkServer.active = true;
            NetworkServer.SpawnObjects();
            return true;
        }

        public NetworkClient StartClient()
        {
            if (LogFilter.logDebug) Debug.Log("NetworkManager StartClient address:" + networkAddress + " port:" + networkPort);
            var failed = client = new NetworkClient();
            // No server listens anywhere this client can reach: the connection attempt fails, and
            // the client stops as UNet's OnClientDisconnect does.
            NetworkServer.PostToLocalClient(() => { if (client == failed) StopClient(); });
            return client;
        }

        public void StopHost()
        {
            if (NetworkServer.active)
            {
                OnStopServer();
                NetworkServer.Shutdown();
            }
            StopClient();
        }

        public void StopClient()
        {
            client = null;
            ClientScene.ready = false;
            NetworkServer.DestroyAllClientObjects();
        }

        public void ServerChangeScene(string newSceneName)
        {
            NetworkServer.SetAllClientsNotReady();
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
        // spawns its network objects and makes the local client ready again.
        internal static void UpdateScene()
        {
            if (!sceneLoadDone) return;
            loadingScene = sceneLoadDone = false;
            NetworkServer.SpawnObjects();
            if (singleton != null && NetworkServer.localConnection != null) singleton.ClientSceneChanged();
        }

        internal static void ResetInternal()
        {
            singleton = null;
            loadingScene = sceneLoadDone = false;
            SceneManager.sceneLoaded -= OnSceneLoadedInternal;
        }

        public virtual void OnStartHost() { }
        public virtual void OnStopServer() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            conn.isReady = true;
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

        // UNet's OnClientConnect.
        private void ClientConnect()
        {
            ClientScene.Ready();
            if (autoCreatePlayer) ClientScene.AddPlayer();
        }

        // UNet's OnClientSceneChanged: the player object is added again only if the scene change
        // destroyed it.
        private void ClientSceneChanged()
        {
            ClientScene.Ready();
            if (autoCreatePlayer && !ClientScene.HasLivePlayer()) ClientScene.AddPlayer();
        }
    }
}
