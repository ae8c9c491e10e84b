/*
 * Highlights an object while the player looks at it by toggling its required Outline component.
 */
using UnityEngine;

[RequireComponent(typeof(Outline))]
public class ObservableObject : MonoBehaviour, IObserving
{
    private Outline outline;

    // Start is called before the first frame update
    void Start()
    {
        outline = GetComponent<Outline>();
    }

    public void PlayerIsLooking()
    {
        // This null check covers calls that arrive before Start has fetched the Outline.
        if(outline != null)
        {
            outline.enabled = true;
        }
    }

    public void PlayerIsNotLooking()
    {
        if(outline != null)
        {
            outline.enabled = false;
        }
    }
}
