/*
 * Component holding a display name that sight events pass to the UI.
 */
using UnityEngine;

public class ObjectDataHolder : MonoBehaviour
{
    public string Name;
}
