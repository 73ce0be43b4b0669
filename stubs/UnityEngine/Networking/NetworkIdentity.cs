// Stand-in for Unity's UNet object layer (UnityEngine.Networking): NetworkInstanceId, NetworkIdentity,
// NetworkBehaviour and its callbacks, NetworkAnimator and the attributes. There is no weaver: the
// game calls [Command]/[ClientRpc]/[TargetRpc] methods directly, which on a host is where they run.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
        public NetworkInstanceId(uint value) { Value = value; }
        public uint Value { get; }
        public bool IsEmpty() { return Value == 0; }
        public bool Equals(NetworkInstanceId other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId id && Equals(id); }
        public override int GetHashCode() { return (int)Value; }
        public override string ToString() { return Value.ToString(); }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.Value == b.Value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.Value != b.Value; }
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        [SerializeField] private bool m_LocalPlayerAuthority;
        public bool localPlayerAuthority { get { return m_LocalPlayerAuthority; } set { m_LocalPlayerAuthority = value; } }

        public NetworkInstanceId netId { get; internal set; }
        // A stopped server's objects are no longer server objects.
        public bool isServer { get { return server && NetworkServer.active; } internal set { server = value; } }
        public bool isClient { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public bool hasAuthority { get; internal set; }
        public short playerControllerId { get; internal set; } = -1;
        public NetworkConnection connectionToClient { get; internal set; }
        public NetworkConnection connectionToServer { get; internal set; }
        public NetworkConnection clientAuthorityOwner { get; internal set; }
        internal bool sceneObject, markedForReset;
        private bool server;

        // Calls a callback on every NetworkBehaviour of the object; UNet logs a callback's exception
        // and goes on with the next one.
        internal void Each(Action<NetworkBehaviour> callback)
        {
            foreach (var behaviour in GetComponents<NetworkBehaviour>())
            {
                try { callback(behaviour); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void StartClient()
        {
            isClient = true;
            Each(b => b.OnStartClient());
        }

        internal void SetAuthority(bool authority)
        {
            if (hasAuthority == authority) return;
            hasAuthority = authority;
            Each(b => { if (authority) b.OnStartAuthority(); else b.OnStopAuthority(); });
        }

        // An unspawned object keeps its state (for its OnDestroy) until it is spawned again.
        internal void ResetState()
        {
            markedForReset = false;
            netId = default(NetworkInstanceId);
            isServer = isClient = isLocalPlayer = hasAuthority = false;
            playerControllerId = -1;
            connectionToClient = connectionToServer = clientAuthorityOwner = null;
        }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] private NetworkIdentity identity;
        private NetworkIdentity myView { get { return identity ? identity : (identity = GetComponent<NetworkIdentity>()); } }

        public NetworkInstanceId netId { get { return myView.netId; } }
        public bool isServer { get { return myView.isServer; } }
        public bool isClient { get { return myView.isClient; } }
        public bool isLocalPlayer { get { return myView.isLocalPlayer; } }
        public bool hasAuthority { get { return myView.hasAuthority; } }
        public short playerControllerId { get { return myView.playerControllerId; } }
        public NetworkConnection connectionToClient { get { return myView.connectionToClient; } }
        public NetworkConnection connectionToServer { get { return myView.connectionToServer; } }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
        public virtual void OnNetworkDestroy() { }
    }

    // Syncs an Animator to remote clients; a host has none, so it holds nothing here.
    public class NetworkAnimator : NetworkBehaviour { }

    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Class)] public class NetworkSettingsAttribute : Attribute { public int channel; public float sendInterval = 0.1f; }
}
