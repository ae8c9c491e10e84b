// Stand-in for Unity's Input System package (UnityEngine.InputSystem): actions read the controls
// they are bound to. The devices are the host's part: InputSystem.Set gives a control its state.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly Dictionary<string, object> controls = new Dictionary<string, object>();
        internal static readonly List<InputAction> enabled = new List<InputAction>();

        // A Vector2 for a stick or pointer, a float for a button; pressing a button performs its enabled actions.
        public static void Set(string path, object value)
        {
            bool was = IsPressed(path);
            controls[path] = value;
            if (!was && IsPressed(path))
                foreach (InputAction action in enabled.ToArray())
                    if (action.binding == path) action.Perform();
        }

        internal static T Read<T>(string path) where T : struct => controls.TryGetValue(path, out object v) ? (T)v : default;

        internal static bool IsPressed(string path) => controls.TryGetValue(path, out object v) && v is float f && f >= 0.5f;
    }

    public class InputAction
    {
        internal readonly string binding;
        public event Action<CallbackContext> performed;

        public InputAction(string name = null, string binding = null) => this.binding = binding;

        private bool on => InputSystem.enabled.Contains(this);

        public void Enable()
        {
            if (!on) InputSystem.enabled.Add(this);
        }

        public void Disable() => InputSystem.enabled.Remove(this);

        public T ReadValue<T>() where T : struct => on ? InputSystem.Read<T>(binding) : default;

        public bool IsPressed() => on && InputSystem.IsPressed(binding);

        internal void Perform() => performed?.Invoke(default);

        public struct CallbackContext { }
    }
}
