// Stand-in for Netcode for GameObjects (Unity.Netcode) with Unity Transport and its relay data:
// the machines run in one process. A host listens on its transport's endpoint (its relay
// allocation, else the transport's own address); a client connects to the host listening on its own.
using System.Collections.Generic;
using System.Linq;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        private static readonly Dictionary<string, NetworkManager> hosts = new Dictionary<string, NetworkManager>();
        private readonly List<NetworkManager> clients = new List<NetworkManager>();
        private NetworkSceneManager sceneManager;

        // The manager enabled last: enabling one switches machines.
        public static NetworkManager Singleton { get; private set; }
        public bool IsListening { get; private set; }
        public bool IsServer { get; private set; }
        public ulong LocalClientId { get; private set; }
        public NetworkSceneManager SceneManager => sceneManager ??= new NetworkSceneManager { manager = this };

        private void OnEnable() => Singleton = this;

        private string Endpoint => GetComponent<Transports.UTP.UnityTransport>().endpoint;

        public bool StartHost()
        {
            hosts[Endpoint] = this;
            LocalClientId = 0;
            return IsServer = IsListening = true;
        }

        public bool StartClient()
        {
            if (!hosts.TryGetValue(Endpoint, out NetworkManager host) || !host.IsListening) return false;
            host.clients.Add(this);
            LocalClientId = (ulong)host.clients.Count;
            return IsListening = true;
        }

        public void Shutdown()
        {
            if (IsServer) hosts.Remove(Endpoint);
            IsServer = IsListening = false;
        }

        internal IEnumerable<NetworkManager> Machines => clients.Append(this);
    }

    public class NetworkSceneManager
    {
        internal NetworkManager manager;
        public string ActiveScene { get; private set; }

        // On the server: the scene becomes the active one of the server and of every connected client.
        public void LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            foreach (NetworkManager machine in manager.Machines) machine.SceneManager.ActiveScene = sceneName;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool IsServer => NetworkManager.Singleton.IsServer;
        public bool IsOwner => GetComponent<NetworkObject>().IsOwner;
        public ulong OwnerClientId => GetComponent<NetworkObject>().OwnerClientId;
    }

    public class NetworkObject : MonoBehaviour
    {
        // Set by the host's part, as a spawn would.
        public ulong OwnerClientId;
        public bool IsOwner => OwnerClientId == NetworkManager.Singleton.LocalClientId;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        internal string endpoint = "127.0.0.1:7777";

        public void SetRelayServerData(Networking.Transport.Relay.RelayServerData serverData) => endpoint = serverData.endpoint;
    }
}

namespace Unity.Networking.Transport.Relay
{
    // Carries the host's relay allocation as the endpoint.
    public struct RelayServerData
    {
        internal readonly string endpoint;
        public RelayServerData(Allocation allocation, string connectionType) => endpoint = "relay/" + allocation.AllocationId;
        public RelayServerData(JoinAllocation allocation, string connectionType) => endpoint = "relay/" + allocation.hostAllocationId;
    }
}
