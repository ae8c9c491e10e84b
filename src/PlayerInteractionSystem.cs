using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;

public class PlayerInteractionSystem : NetworkBehaviour
{
    [SerializeField]
    private int castLength;

    [SerializeField]
    private LayerMask castMask;

    [SerializeField]
    private GameObject currentObject;

    [SerializeField]
    private EventManager eventManager;

    // Update is called once per frame
    void Update()
    {
        RaycastHit hit;

        if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, castLength, castMask))
        {
            //draws the ray to what the player is looking at
            Debug.DrawRay(Camera.main.transform.position, Camera.main.transform.forward * hit.distance, Color.yellow);

            GameObject target = hit.collider.gameObject;

            // check if the target is a different object than the current one
            if (target != currentObject)
            {
                //removes the effect from what object the player just stoped looking at
                notLooking();

                //then aplies the effect to the object the player is now looking at
                currentObject = target;
                currentObject.GetComponent<IObserving>().PlayerIsLooking();

                ObjectDataHolder data = currentObject.GetComponent<ObjectDataHolder>();

                // Send the event with data to the UI
                if (data != null)
                {
                    eventManager.SawSomething(data);
                }
            }
        }
        else
        {
            notLooking();

            currentObject = null;
        }
    }

    void notLooking()
    {
        if (currentObject == null)
        {
            return;
        }

        currentObject.GetComponent<IObserving>().PlayerIsNotLooking();

        eventManager.NotSeeSomething();

    }

    void Interact()
    {
        if (!IsOwner || currentObject == null)
        {
            return;
        }
        Debug.Log("hey");

        currentObject.GetComponent<IInteractable>()?.Interact();
    }

    void OnEnable()
    {
        StartCoroutine(WaitForInputManager());
    }

    private IEnumerator WaitForInputManager()
    {
        // Wait until the InputManager is initialized before subscribing
        while (InputManager.Singleton == null)
        {
            yield return null;  // Wait until the next frame
        }

        // Now subscribe to the OnInteract event
        InputManager.Singleton.OnInteract += Interact;
    }

    void OnDisable()
    {
        if (InputManager.Singleton != null)
        {
            InputManager.Singleton.OnInteract -= Interact;
        }
    }

}
