using UnityEngine;

public class InteractableObject : MonoBehaviour, IInteractable
{
    // Start is called before the first frame update
    void Start()
    {

    }

    public void Interact()
    {
        Debug.Log("im a cube");
    }
}
