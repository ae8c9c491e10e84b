/*
 * Singleton holding button handlers that start the Netcode NetworkManager as a client or as a
 * host; a duplicate instance destroys its GameObject on wake.
 */
using UnityEngine;
using Unity.Netcode;

public class UiManager : MonoBehaviour
{
    private static UiManager _Singleton;
    public static UiManager Singleton => _Singleton;

    void Awake()
    {
        if (_Singleton != null && _Singleton != this)
            Destroy(gameObject);
        else
            _Singleton = this;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    public void startClient()
    {
        NetworkManager.Singleton.StartClient();
    }

    public void startHost()
    {
        // A host runs the server and a local client in one process.
        NetworkManager.Singleton.StartHost();
    }

    public void GetItemData()
    {
        
    }

}
