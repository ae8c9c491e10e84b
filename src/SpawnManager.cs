/*
 * On start, collects the children of the scene object named SpawnManager as spawn points. It then
 * moves this object to the point indexed by its owner's client id.
 */
using UnityEngine;
using Unity.Netcode;

public class SpawnManager : NetworkBehaviour
{
    [SerializeField] private Transform[] spawnPoses;

    private void Start()
    {
        InitializeSpawnPoses();
        SpawnPlayer();
    }

    private void InitializeSpawnPoses()
    {
        GameObject spawnManager = GameObject.Find("SpawnManager");
        // If that object is missing, the array set in the Inspector is kept.
        if (spawnManager != null)
        {
            int childCount = spawnManager.transform.childCount;
            spawnPoses = new Transform[childCount];

            for (int i = 0; i < childCount; i++)
            {
                spawnPoses[i] = spawnManager.transform.GetChild(i);
            }
        }
        else
        {
            Debug.LogError("SpawnManager not found in the scene.");
        }
    }

    private void SpawnPlayer()
    {
        // The owner's client id picks the point: id 0 takes the first child and id 1 the second.
        int clientIndex = (int)OwnerClientId;

        // A large ulong id can wrap to a negative int, and any out-of-range id leaves the object
        // where it spawned.
        if (clientIndex < 0 || clientIndex >= spawnPoses.Length) return;

        transform.position = spawnPoses[clientIndex].position;
        transform.rotation = spawnPoses[clientIndex].rotation;
    }
}
