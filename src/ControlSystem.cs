/*
 * Holds the player's five input actions under Player, each with one fixed binding. Enable and
 * Disable turn all of them on or off together, and an action gives values and callbacks only while
 * enabled.
 */
using UnityEngine.InputSystem;

// In Unity this class is generated from the project's input actions: the Player map, one binding each.
public class ControlSystem
{
    public PlayerActions Player { get; } = new PlayerActions();

    public class PlayerActions
    {
        public InputAction Movement { get; } = new InputAction("Movement", binding: "<Gamepad>/leftStick");
        public InputAction Look { get; } = new InputAction("Look", binding: "<Mouse>/delta");
        public InputAction Run { get; } = new InputAction("Run", binding: "<Keyboard>/leftShift");
        public InputAction Jump { get; } = new InputAction("Jump", binding: "<Keyboard>/space");
        public InputAction Intract { get; } = new InputAction("Intract", binding: "<Keyboard>/e");

        /// <summary>
        /// Built anew on each access, but each property is set once, so it always lists the same
        /// five actions. An action left out here is never enabled.
        /// </summary>
        private InputAction[] All => new[] { Movement, Look, Run, Jump, Intract };

        public void Enable()
        {
            foreach (InputAction action in All)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in All)
            {
                action.Disable();
            }
        }
    }
}
