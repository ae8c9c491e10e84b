/*
 * Fills a content holder with one entry per lobby returned by the Lobby service and hands each
 * lobby to the entry's LobbyDataDisplayer. The list is rebuilt every time the component is
 * enabled.
 */
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
      
public class LobbyFinder : MonoBehaviour
{
     [SerializeField] private float lobbyHeartbeat;   
     [SerializeField] private GameObject ContentHolder;
     [SerializeField] private GameObject LobbyDataPrefab;

     private void Start()
     {
     }

     public async void ListLobbies()
     {
         // Old entries are destroyed first so that a refresh does not duplicate them. Destroy
         // takes effect at the end of the frame.
         foreach (Transform child in ContentHolder.transform)
         {
             Destroy(child.gameObject);
         }
         try
         {
             QueryResponse queryResponse = await LobbyService.Instance.QueryLobbiesAsync();
             
             Debug.Log("LobbiesFound: " + queryResponse.Results);   
             
             foreach (Lobby lobby in queryResponse.Results)
             {
                 // The prefab must carry a LobbyDataDisplayer, because the GetComponent result is
                 // used directly.
                 var NewLobby = Instantiate(LobbyDataPrefab, ContentHolder.transform); 
                 NewLobby.GetComponent<LobbyDataDisplayer>().GetLobbyInfo(lobby);
                 Debug.Log(lobby.Name + " " + lobby.MaxPlayers);
             }
         }
         catch (LobbyServiceException e)
         {
             Debug.LogError(e);
         }
     }

     private async void QuickJoinLobby()
     {
         try{
             var lobby = await LobbyService.Instance.QuickJoinLobbyAsync();
         }
         catch (LobbyServiceException e)
         {
             Debug.LogError(e);
         }
     }

     private void OnEnable()
     {
         ListLobbies();
     }
}
