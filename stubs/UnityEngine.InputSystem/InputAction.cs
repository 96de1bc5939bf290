// Stand-in for the Unity Input System package (UnityEngine.InputSystem): Unity cannot run on
// these machines and there is no device. An action keeps its bindings; the host presses and
// releases a control by its binding path (Press/Release), which raises started, then canceled,
// on every enabled action bound to it.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Waiting, Started, Canceled }

    public class InputAction
    {
        static readonly List<InputAction> all = new List<InputAction>();

        public struct CallbackContext
        {
            public InputAction action;
            public InputActionPhase phase;
            public bool started => phase == InputActionPhase.Started;
            public bool canceled => phase == InputActionPhase.Canceled;
        }

        public readonly string name;
        public readonly InputActionType type;
        internal readonly List<string> bindings = new List<string>();
        public bool enabled { get; private set; }
        bool pressed;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null, InputActionType type = InputActionType.Value)
        {
            this.name = name;
            this.type = type;
            all.Add(this);
        }

        public void Enable() => enabled = true;

        /// <summary>Host side: the control at this binding path (e.g. "&lt;Keyboard&gt;/space") goes down.</summary>
        public static void Press(string bindingPath)
        {
            foreach (InputAction a in Bound(bindingPath))
            {
                if (a.pressed) continue;
                a.pressed = true;
                a.started?.Invoke(new CallbackContext { action = a, phase = InputActionPhase.Started });
            }
        }

        /// <summary>Host side: the control at this binding path goes up.</summary>
        public static void Release(string bindingPath)
        {
            foreach (InputAction a in Bound(bindingPath))
            {
                if (!a.pressed) continue;
                a.pressed = false;
                a.canceled?.Invoke(new CallbackContext { action = a, phase = InputActionPhase.Canceled });
            }
        }

        static List<InputAction> Bound(string bindingPath)
        {
            var result = new List<InputAction>();
            foreach (InputAction a in all)
            {
                if (a.enabled && a.bindings.Exists(b => string.Equals(b, bindingPath, StringComparison.OrdinalIgnoreCase))) result.Add(a);
            }
            return result;
        }
    }

    public static class InputActionSetupExtensions
    {
        public static void AddBinding(this InputAction action, string path) => action.bindings.Add(path);
    }
}
