/*
 * Wraps the ControlSystem input actions: Awake registers a singleton and builds the controls, the
 * enable hooks switch the Player map on and off, the getters read the current movement and look
 * vectors, and the interact action is re-raised as a plain OnInteract event.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class InputManager : MonoBehaviour
{
    private static InputManager _Singleton;
    public static InputManager Singleton => _Singleton;

    public event Action OnInteract;

    public ControlSystem controls;

    void Awake()
    {
        if (_Singleton != null && _Singleton != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _Singleton = this;
        }

        // Built in Awake so it exists before OnEnable, which Unity calls right after Awake,
        // enables and subscribes to it.
        controls = new ControlSystem();
    }

    public Vector2 GetMovement()
    {
        return controls.Player.Movement.ReadValue<Vector2>();
    }

    public Vector2 GetLook()
    {
        return controls.Player.Look.ReadValue<Vector2>();
    }

    void OnEnable()
    {
        controls.Player.Enable();
        controls.Player.Intract.performed += OnIntractPerformed;
    }

    void OnDisable()
    {
        controls.Player.Disable();
        controls.Player.Intract.performed -= OnIntractPerformed;
    }

    private void OnIntractPerformed(InputAction.CallbackContext ctx)
    {
        OnInteract?.Invoke();
    }
}
