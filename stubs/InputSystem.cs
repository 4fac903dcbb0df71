// Stand-in for the Unity Input System: Mouse.current.position and InputAction(Reference); the host moves the mouse and clicks.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>
    /// Mouse.current holds a position the host writes; InputAction fires performed only when
    /// Perform is called.
    /// </summary>
    public class Vector2Control
    {
        internal Vector2 _value;

        public Vector2 ReadValue() => _value;
    }
}

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        private static Mouse s_current;

        public static Mouse current => s_current ??= new Mouse();

        public Vector2Control position { get; } = new Vector2Control();

        internal static void Reset() => s_current = null;
    }

    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public sealed class InputAction
    {
        internal static readonly List<InputAction> s_all = new List<InputAction>();
        internal readonly string _binding;

        public InputAction(string name = null, InputActionType type = default, string binding = null,
            string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            _binding = binding;
            s_all.Add(this);
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> performed;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            // Only a mouse position binding yields a value, enabled or not; other bindings give
            // default, unlike the Input System, which reads the bound control.
            if (_binding == "<Mouse>/position" && Mouse.current.position.ReadValue() is TValue v)
                return v;
            return default;
        }

        internal void Perform() => performed?.Invoke(new CallbackContext(this));

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action) => this.action = action;

            public InputAction action { get; }

            public TValue ReadValue<TValue>() where TValue : struct => action.ReadValue<TValue>();
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.action = action;
            return reference;
        }
    }
}
