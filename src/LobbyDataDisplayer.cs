/*
 * Shows one lobby's name, map, difficulty and player count in a list entry, and lets the player
 * join that lobby. LobbyFinder instantiates the entry and calls GetLobbyInfo, which stores the
 * lobby. Start then runs before the next frame and, finding a lobby, starts a coroutine that
 * refreshes it from the service. Joining reads the Relay join code from the lobby data, joins the
 * Relay allocation, joins the lobby and starts the Netcode client, in that order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Networking.Transport.Relay;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LobbyDataDisplayer : MonoBehaviour
{
    [SerializeField] private TMPro.TextMeshProUGUI lobbyNameText;
    [SerializeField] private TMPro.TextMeshProUGUI lobbyMap;

    [SerializeField] private TMPro.TextMeshProUGUI playersInLobby;
    [SerializeField] private TMPro.TextMeshProUGUI lobbyDifficulty;
    [SerializeField] private float pollInterval = 2f; 

    /// <summary>
    /// Set by GetLobbyInfo and replaced on each poll. Polling only begins if this is set before
    /// Start runs.
    /// </summary>
    [SerializeField] private Lobby Lobby;

    private Coroutine pollCoroutine;

    public void GetLobbyInfo(Lobby lobby)
    {
        if (lobby == null)
        {
            Debug.LogError("Lobby is null!");
            return;
        }

        Lobby = lobby;
        lobbyNameText.text = lobby.Name; 
        // For example, two players in a four-player lobby shows "2/4".
        playersInLobby.text = $"{lobby.Players.Count}/{lobby.MaxPlayers}";
        // A lobby without the key shows "Unknown" instead of throwing on the missing entry.
        lobbyDifficulty.text = lobby.Data.ContainsKey("GameDifficulty") ? lobby.Data["GameDifficulty"].Value : "Unknown";
        lobbyMap.text = lobby.Data.ContainsKey("MapName") ? lobby.Data["MapName"].Value : "Unknown";
    }

    public async void JoinLobby()
    {
        Poll();
        if (Lobby == null)
        {
            Debug.LogError("No lobby selected to join.");
            return;
        }

        Debug.Log("Loading Has Started");

        try
        {
            // This is the code LobbyCreator stored after its Relay allocation. A missing or empty
            // value ends the join here, and the finally block still logs the end of loading.
            string joinCode = Lobby.Data.ContainsKey("JoinCode") ? Lobby.Data["JoinCode"].Value : null;
            if (string.IsNullOrEmpty(joinCode))
            {
                Debug.LogError("Join code is missing or invalid.");
                return;
            }

            Debug.Log("Join code received: " + joinCode);

            // Step 1: Join the Relay server to get in-game connection data
            if (!await JoinWithRelay(joinCode)) return;

            // Step 2: Join the lobby 
            await LobbyService.Instance.JoinLobbyByIdAsync(Lobby.Id);

            // Step 3: Start the client connection with relay data
            NetworkManager.Singleton.StartClient();
        }
        catch (LobbyServiceException e)
        {
            Debug.LogError($"Error joining lobby: {e.Message}");
        }
        finally
        {
            Debug.Log("Loading Has Ended");
        }
    }


    /// <summary>
    /// Sets the transport's Relay server data over DTLS, which must happen before StartClient so
    /// the client connects through Relay. It returns false instead of throwing, so JoinLobby stops
    /// before joining the lobby.
    /// </summary>
    private async Task<bool> JoinWithRelay(string joinCode)
    {
        try
        {
            JoinAllocation allocation = await RelayService.Instance.JoinAllocationAsync(joinCode);
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(new RelayServerData(allocation, "dtls"));
            Debug.Log("Relay join successful.");
            return true;
        }
        catch (RelayServiceException e)
        {
            Debug.LogError($"Error joining relay: {e.Message}");
            return false;
        }
    }

    private IEnumerator PollForLobbyUpdates()
    {
        while (true)
        {
            HandleButton();
            Poll();
            // With the default of 2, the lobby is fetched about every two seconds until OnDisable
            // stops the coroutine.
            yield return new WaitForSeconds(pollInterval);
        }
    }

    private async void Poll()
    {
        if (Lobby == null)
        {
            Debug.LogError("Lobby object is null, unable to poll for updates.");
            return;
        }

        try
        {
            // Fetches a fresh copy by Id and redraws it through GetLobbyInfo, which also replaces
            // the stored Lobby.
            Lobby updatedLobby = await LobbyService.Instance.GetLobbyAsync(Lobby.Id);
            GetLobbyInfo(updatedLobby); 
        }
        catch (LobbyServiceException e)
        {
            Debug.LogError($"Error polling lobby: {e.Message}");
        }
    }

    private void HandleButton()
    {
     
    }


    private void Start()
    {
        if (Lobby != null)
        {
            // Start runs only once per component, so polling stopped in OnDisable does not restart
            // when the object is enabled again.
            pollCoroutine = StartCoroutine(PollForLobbyUpdates());
        }
        else
        {
            Debug.LogError("Lobby object is not assigned, cannot start polling.");
        }
    }

    private void OnDisable()
    {
        if (pollCoroutine != null)
        {
            StopCoroutine(pollCoroutine);  // Stop polling when object is disabled/destroyed
            pollCoroutine = null;
        }
    }
}
