/*
 * Signs the player in to Unity Services and provides thin wrappers for starting Netcode as host or
 * client, loading a networked scene, and joining a Relay allocation.
 */
using Unity.Networking.Transport.Relay;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Services.Lobbies.Models;
using DataObject = Unity.Services.Lobbies.Models.DataObject;

public class LobbyManager : NetworkBehaviour
{
    private async void Start()
    {
        await UnityServices.InitializeAsync();
        // The handler is attached before sign-in is awaited, so the SignedIn event is logged.
        AuthenticationService.Instance.SignedIn += () =>
        {
            Debug.Log($"Signed in {AuthenticationService.Instance.PlayerId}");
        };
        await AuthenticationService.Instance.SignInAnonymouslyAsync();
    }

    public void StartHost()
    {
        NetworkManager.Singleton.StartHost();
    }

    public void StartClient()
    {
        NetworkManager.Singleton.StartClient();
    }

    public void ChangeScene(string sceneName)
    {
        // Only the server may load the scene. Netcode's scene manager then moves connected clients
        // to it.
        if (!IsServer)
            return;

        NetworkManager.Singleton.SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
    }

    /// <summary>
    /// Only configures the transport, so StartClient has to be called after this finishes. Because
    /// it is async void, the caller gets no completion or success signal.
    /// </summary>
    public async void JoinWithRelay(string joinCode)
    {
        try
        {
            JoinAllocation allocation = await RelayService.Instance.JoinAllocationAsync(joinCode);
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(new RelayServerData(allocation, "dtls"));
            Debug.Log("Relay join successful.");
        }
        catch (RelayServiceException e)
        {
            Debug.LogError($"Error joining relay: {e.Message}");
        }
    }
}
