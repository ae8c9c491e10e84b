/*
 * Moves and turns the owning client's player with a CharacterController driven by Input System
 * actions. Each frame Update reads input, moves by the shared velocity, yaws from look input, then
 * updates vertical velocity. The jump callback sets that same velocity's y between frames, and
 * non-owners skip all of it.
 */
using UnityEngine;
using Unity.Netcode;
using UnityEngine.InputSystem;

public class PlayerMovementSystem : NetworkBehaviour
{
    [SerializeField] private float movementSpeed;
    [SerializeField] private float runSpeed;

    [SerializeField] private float gravitySpeed;
    [SerializeField] private float jumpHeight;
    [SerializeField] private float rotationSense;

    private CharacterController characterController;
    private Vector3 velocity;
    private ControlSystem controls;

    private void Awake()
    {
        characterController = GetComponent<CharacterController>();
        controls = new ControlSystem();
    }

    private void Update()
    {
        if (!IsOwner) return;

        HandleInput();
        Move();
        HandleRotation();
        HandleGravity();
    }

    /// <summary>
    /// The player counts as grounded when a ray from its centre hits something within half the
    /// controller height plus 0.1 units below.
    /// </summary>
    private bool IsGrounded() => Physics.Raycast(transform.position, Vector3.down, characterController.height / 2 + 0.1f);

    private void HandleInput()
    {
        if (!IsGrounded()) return; // Skip horizontal input if not grounded

        Vector2 movementInput = controls.Player.Movement.ReadValue<Vector2>();
        velocity = new Vector3(movementInput.x, velocity.y, movementInput.y);
        
        // Running needs forward input: with input (0,1) and Run held, z becomes runSpeed.
        float speed = controls.Player.Run.IsPressed() && movementInput.y > 0 ? runSpeed : movementSpeed;
        velocity.x *= speed;
        velocity.z *= speed;
    }

    private void Move()
    {
        // Velocity is kept in local space, so forward input follows the player's facing.
        Vector3 moveDirection = transform.TransformDirection(velocity);
        characterController.Move(moveDirection * Time.deltaTime);
    }

    private void HandleRotation()
    {
        Vector2 mouseInput = controls.Player.Look.ReadValue<Vector2>();
        transform.Rotate(0, mouseInput.x * rotationSense * Time.deltaTime * 100f, 0);
    }

    private void HandleGravity()
    {
        if (!IsGrounded())
        {
            // Gravity is applied after Move, so the changed vertical velocity only takes effect on
            // the next frame.
            velocity.y -= gravitySpeed * Time.deltaTime;
        }
        else
        {
            velocity.y = 0f;
        }
    }

    private void Jump()
    {
        if (!IsOwner || !IsGrounded()) return;
        
        // jumpHeight is used directly as an upward speed rather than as a height.
        velocity.y = jumpHeight;
        Debug.Log("Jumped");
    }

    private void OnJumpPerformed(InputAction.CallbackContext ctx) => Jump();

    /// <summary>
    /// Awake runs before OnEnable, so controls already exists when the handler is added, and
    /// OnDisable removes the same handler.
    /// </summary>
    private void OnEnable()
    {
        controls.Player.Enable();
        controls.Player.Jump.performed += OnJumpPerformed;
        
    }

    private void OnDisable()
    {
        controls.Player.Disable();
        controls.Player.Jump.performed -= OnJumpPerformed;
    }
}
