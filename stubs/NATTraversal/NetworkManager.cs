// Stand-in for the NAT Traversal plug-in's NATTraversal.NetworkManager: a UNet NetworkManager that
// fetches this peer's external address from a web source, learns its internal address, connects to
// a facilitator for a peer guid and starts hosts and clients for matches. Every peer is on this
// machine: the facilitator is in-process, and matches start as plain UNet hosts and clients.
using System.Collections;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

namespace NATTraversal
{
    public class NATHelper
    {
        public ulong guid;
    }

    public class NetworkManager : UnityEngine.Networking.NetworkManager
    {
        private static ulong lastGuid;

        public string externalIPSource = "http://127.0.0.1/";
        public float externalIPTimeout = 5f;
        public string externalIP;
        public string hostInternalIP;
        public bool isDoneFetchingExternalIPv4;
        [System.NonSerialized] public NATHelper natHelper = new NATHelper();

        protected virtual void Start()
        {
            hostInternalIP = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork).Select(a => a.ToString())
                .FirstOrDefault() ?? "127.0.0.1";
            // The in-process facilitator accepts every peer and hands out the next guid.
            natHelper.guid = ++lastGuid;
            OnDoneConnectingToFacilitator(natHelper.guid);
            StartCoroutine(getExternalIP());
        }

        public virtual IEnumerator getExternalIP()
        {
            var www = new WWW(externalIPSource);
            float startTime = Time.realtimeSinceStartup;
            while (!www.isDone && Time.realtimeSinceStartup - startTime < externalIPTimeout) yield return null;
            externalIP = www.isDone && string.IsNullOrEmpty(www.error) ? www.text.Trim() : string.Empty;
            isDoneFetchingExternalIPv4 = true;
        }

        public virtual void OnDoneConnectingToFacilitator(ulong guid) { }

        // The match is hosted on this machine without a matchmaker, so its settings go unused.
        public void StartHostAll(string matchName, uint matchSize, bool listen = true, string password = "")
        {
            StartHost();
        }

        // Peers behind the same external address reach each other on the internal one.
        public void StartClientAll(string hostExternalIP, string hostInternalIP, ulong hostGUID)
        {
            networkAddress = hostExternalIP == externalIP ? hostInternalIP : hostExternalIP;
            StartClient();
        }
    }
}
