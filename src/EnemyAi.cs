using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Holds an agent reference but sets no destination, so nothing moves yet.
/// </summary>
public class EnemyAi : MonoBehaviour
{
    private NavMeshAgent agent;
    // Start is called before the first frame update
    void Start()
    {
        // Returns null when this object has no NavMeshAgent.
        agent = GetComponent<NavMeshAgent>();
    }
}
