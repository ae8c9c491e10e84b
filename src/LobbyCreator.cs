/*
 * Hosts a game session by creating a private lobby through the Lobby service, allocating a Relay
 * server, publishing the Relay join code in the lobby data, and then starting the Netcode host.
 * The lobby data is rebuilt from the difficulty, map and join-code fields on every send, so the
 * join code must be stored before an update for clients to see it. While a lobby is held, Update
 * sends heartbeat pings on a timer. ExitLobby deletes the lobby and shuts the network session
 * down.
 */
using System.Threading.Tasks;
using Unity.Networking.Transport.Relay;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Lobbies;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using System.Collections.Generic;
using Unity.Services.Lobbies.Models;
using System;
public class LobbyCreator : MonoBehaviour
{
    /// <summary>
    /// Seconds between heartbeat pings. At 15 seconds and about 60 frames per second, roughly 900
    /// frames pass between pings.
    /// </summary>
    [SerializeField] private float heartBeatTimerMax = 15f;
    /// <summary>
    /// Starts with the inspector value and is replaced by the Relay join code in CreateRelay.
    /// Clients read it under the "JoinCode" key.
    /// </summary>
    [SerializeField] private string JoinCode = "hey";
    
    private string Difficulty = "Sx";
    private string MapName = "sxMap";
    private Lobby hostLobby;
    private float heartBeatTimer;
    public void Create()
    {
        CreateLobby();
    }

    public async void CreateLobby(string lobbyName = "MyLobby", int maxPlayers = 4)
    {
        try
        {
            CreateLobbyOptions options = new CreateLobbyOptions
            {
                Data = GetLobbyData(),
                IsPrivate = true
            };

            // An existing lobby is reused, so a repeated call only makes a new Relay allocation
            // and pushes a new join code into the same lobby.
            if (hostLobby == null)
            {
                hostLobby = await LobbyService.Instance.CreateLobbyAsync(lobbyName, maxPlayers, options);
                Debug.Log($"Created Lobby: {hostLobby.Name}, Max Players: {hostLobby.MaxPlayers}, Lobby ID: {hostLobby.Id}, Lobby Code: {hostLobby.LobbyCode}");
            }
            
            // A failed Relay allocation returns false here, so the host is never started without
            // Relay server data on the transport.
            if (!await CreateRelay(maxPlayers)) return;
            await UpdateLobby(); 

            NetworkManager.Singleton.StartHost();

            Debug.Log("Now" + hostLobby.Data["JoinCode"].Value + hostLobby.Data["GameDifficulty"].Value);
        }
        catch (LobbyServiceException e)
        {
            Debug.LogError($"Error creating lobby: {e.Message}");
        }
    }

    private async Task<bool> CreateRelay(int maxPlayers)
    {
        try
        {
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(maxPlayers);
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(new RelayServerData(allocation, "dtls"));
            
            JoinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            Debug.Log("Relay join code: " + JoinCode);
            
            await UpdateLobby();  
            return true;
        }
        catch (RelayServiceException e)
        {
            Debug.LogError($"Error creating Relay allocation: {e.Message}");
            return false;
        }
    }

    /// <summary>
    /// LobbyDataDisplayer reads these same key names. If a key is renamed, that entry shows
    /// "Unknown", or for "JoinCode" refuses to join.
    /// </summary>
    private Dictionary<string, DataObject> GetLobbyData()
    {
        return new Dictionary<string, DataObject>
        {
            { "GameDifficulty", new DataObject(DataObject.VisibilityOptions.Public, Difficulty, default) },
            { "MapName", new DataObject(DataObject.VisibilityOptions.Public, MapName, default) },
            { "JoinCode", new DataObject(DataObject.VisibilityOptions.Public, JoinCode, default) }
        };
    }

    private async void HandleLobbyHeartbeat()
    {
        if (hostLobby == null) return;

        // The timer starts at zero, so the first Update after a lobby exists sends a ping at once.
        // Later pings wait heartBeatTimerMax seconds.
        heartBeatTimer -= Time.deltaTime;
        if (heartBeatTimer <= 0f)
        {
            heartBeatTimer = heartBeatTimerMax;

            try
            {
                await LobbyService.Instance.SendHeartbeatPingAsync(hostLobby.Id);
                Debug.Log("Heartbeat sent to lobby.");
            }
            catch (LobbyServiceException e)
            {
                Debug.LogError($"Error sending heartbeat: {e.Message}");
            }
        }
    }

    void Update()
    {
        HandleLobbyHeartbeat();
    }
    
    /// <summary>
    /// Sends the current lobby data, switches the lobby to public, and replaces hostLobby with the
    /// returned copy. Service errors are logged rather than rethrown.
    /// </summary>
    private async Task UpdateLobby()
    {
        if (hostLobby == null) return;

        try
        {
            UpdateLobbyOptions options = new UpdateLobbyOptions
            {
                Data = GetLobbyData(),    
                IsPrivate = false         
            };

            hostLobby = await LobbyService.Instance.UpdateLobbyAsync(hostLobby.Id, options);
            Debug.Log("Lobby updated successfully.");
        }
        catch (LobbyServiceException e)
        {
            Debug.LogError($"Error updating lobby: {e.Message}");
        }
    }
    
    public async void ExitLobby()
    {
        // If the delete fails, hostLobby stays set, but the network session below is still shut
        // down.
        if (hostLobby != null)  
        {
            try
            {
                await LobbyService.Instance.DeleteLobbyAsync(hostLobby.Id);
                hostLobby = null;  
                Debug.Log("Lobby deleted successfully.");
            }
            catch (LobbyServiceException e)
            {
                Debug.LogError($"Failed to delete lobby: {e.Message}");
            }
            
            if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsListening)
            {
                NetworkManager.Singleton.Shutdown();
                Debug.Log("Network session shutdown.");
            }
        }
        else
        {
            Debug.LogWarning("Only the host can delete the lobby.");
        }
    }

    private void OnApplicationQuit()
    {
        ExitLobby(); 
    }
}
