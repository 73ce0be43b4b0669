// Stand-in for Unity's UNet object layer (UnityEngine.Networking): NetworkInstanceId, NetworkIdentity,
// NetworkBehaviour and its callbacks, NetworkAnimator and the attributes. There is no weaver: the
// game calls [Command]/[ClientRpc]/[TargetRpc] methods directly, which on a host is where they run.
using System;

namespace UnityEngine.Networking
{
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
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
        public bool isServer { get { return server && NetworkServer.active; } }
        public bool hasAuthority { get; internal set; }
        public NetworkConnection connectionToClient { get; internal set; }
        internal bool server, sceneObject, markedForReset;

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

        internal void StartAuthority()
        {
            if (hasAuthority) return;
            hasAuthority = true;
            Each(b => b.OnStartAuthority());
        }

        // An unspawned object keeps its state (for its OnDestroy) until it is spawned again.
        internal void ResetState()
        {
            netId = default(NetworkInstanceId);
            server = hasAuthority = markedForReset = false;
            connectionToClient = null;
        }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] private NetworkIdentity identity;
        private NetworkIdentity myView { get { return identity ? identity : (identity = GetComponent<NetworkIdentity>()); } }

        public NetworkInstanceId netId { get { return myView.netId; } }
        public bool isServer { get { return myView.isServer; } }
        public bool hasAuthority { get { return myView.hasAuthority; } }
        public NetworkConnection connectionToClient { get { return myView.connectionToClient; } }

        public virtual void OnStartServer() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
    }

    // Syncs an Animator to remote clients; a host has none, so it holds nothing here.
    public class NetworkAnimator : NetworkBehaviour { }

    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { }
}
