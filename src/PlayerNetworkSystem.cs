/*
 * At start, turns off the first-person camera on any player object this client does not own, and
 * leaves the third-person camera as it was set.
 */
using Unity.Cinemachine;
using Unity.Netcode;
using UnityEngine;

public class PlayerNetworkSystem : MonoBehaviour
{
    [SerializeField] private CinemachineCamera fpsCam;
    [SerializeField] private CinemachineCamera ThirdCam;

    private NetworkObject networkObject;

    private void Start()
    {
        networkObject = GetComponent<NetworkObject>();

        if (!networkObject.IsOwner)
        {
            fpsCam.enabled = false;
        }
    }
}
