/*
 * Lazily creates and caches one enabled Input System button action per supported key or mouse
 * button. Each public property checks its dictionary slot, calls InitializeButtonInputAction on
 * first access and then returns the cached action, so every caller of a property shares the same
 * InputAction object. Actions are created on demand and stay enabled; nothing here disables or
 * disposes them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public static class InputManager
{
    /// <summary>
    /// Every key is pre-registered with null so the indexer lookups in the properties never throw
    /// KeyNotFoundException; a new key needs an entry here as well as a property, and a null value
    /// means the action has not been created yet.
    /// </summary>
    private static readonly Dictionary<string, InputAction>
        _inputActions = new Dictionary<string,InputAction>()
        {
            { "esc", null },
            { "alt", null },
            { "space", null },
            { "lmb", null },
            { "rmb", null },
            { "1", null },
            { "2", null },
            { "3", null },
            { "q", null },
            { "w", null },
            { "e", null },
            { "r", null },
            { "c", null },
            { "i", null }
        };

    /// <summary>
    /// Returns an input action that triggers when the Escape key is pressed.
    /// </summary>
    public static InputAction EscPressedAction
    {
        // The first read of EscPressedAction finds "esc" null, builds an "Escape" action bound to
        // <Keyboard>/escape and stores it; every later read returns that same stored instance.
        get
        {
            if (_inputActions["esc"] == null)
            {
                InitializeButtonInputAction("esc", "Escape", new string[] { "<Keyboard>/escape" });
            }
            return _inputActions["esc"];
        }
    }
    public static InputAction AltPressedAction
    {
        get
        {
            if (_inputActions["alt"] == null)
            {
                InitializeButtonInputAction("alt", "Left Alt", new string[] { "<Keyboard>/alt" });
            }
            return _inputActions["alt"];
        }
    }
    public static InputAction SpacePressedAction
    {
        get
        {
            if (_inputActions["space"] == null)
            {
                InitializeButtonInputAction("space", "Space", new string[] { "<Keyboard>/space" });
            }
            return _inputActions["space"];
        }
    }
    public static InputAction LMBPressedAction
    {
        get
        {
            if (_inputActions["lmb"] == null)
            {
                InitializeButtonInputAction("lmb", "LeftMouseButton", new string[] { "<Mouse>/leftButton" });
            }
            return _inputActions["lmb"];
        }
    }
    public static InputAction RMBPressedAction
    {
        get
        {
            if (_inputActions["rmb"] == null)
            {
                InitializeButtonInputAction("rmb", "RightMouseButton", new string[] { "<Mouse>/rightButton" });
            }
            return _inputActions["rmb"];
        }
    }
    public static InputAction NumOnePressedAction
    {
        get
        {
            if (_inputActions["1"] == null)
            {
                InitializeButtonInputAction("1", "NumberOne", new string[] { "<Keyboard>/1" });
            }
            return _inputActions["1"];
        }
    }
    public static InputAction NumTwoPressedAction
    {
        get
        {
            if (_inputActions["2"] == null)
            {
                InitializeButtonInputAction("2", "NumberTwo", new string[] { "<Keyboard>/2" });
            }
            return _inputActions["2"];
        }
    }
    public static InputAction NumThreePressedAction
    {
        get
        {
            if (_inputActions["3"] == null)
            {
                InitializeButtonInputAction("3", "NumberThree", new string[] { "<Keyboard>/3" });
            }
            return _inputActions["3"];
        }
    }
    public static InputAction LetterQPressedAction
    {
        get
        {
            if (_inputActions["q"] == null)
            {
                InitializeButtonInputAction("q", "LetterQ", new string[] { "<Keyboard>/q" });
            }
            return _inputActions["q"];
        }
    }
    public static InputAction LetterWPressedAction
    {
        get
        {
            if (_inputActions["w"] == null)
            {
                InitializeButtonInputAction("w", "LetterW", new string[] { "<Keyboard>/w" });
            }
            return _inputActions["w"];
        }
    }
    public static InputAction LetterEPressedAction
    {
        get
        {
            if (_inputActions["e"] == null)
            {
                InitializeButtonInputAction("e", "LetterE", new string[] { "<Keyboard>/e" });
            }
            return _inputActions["e"];
        }
    }
    public static InputAction LetterRPressedAction
    {
        get
        {
            if (_inputActions["r"] == null)
            {
                InitializeButtonInputAction("r", "LetterR", new string[] { "<Keyboard>/r" });
            }
            return _inputActions["r"];
        }
    }
    public static InputAction LetterCPressedAction
    {
        get
        {
            if (_inputActions["c"] == null)
            {
                InitializeButtonInputAction("c", "LetterC", new string[] { "<Keyboard>/c" });
            }
            return _inputActions["c"];
        }
    }
    public static InputAction LetterIPressedAction
    {
        get
        {
            if (_inputActions["i"] == null)
            {
                InitializeButtonInputAction("i", "LetterI", new string[] { "<Keyboard>/i" });
            }
            return _inputActions["i"];
        }
    }

    /// <summary>
    /// Builds, binds and enables the action for key only if its slot is still empty, then returns
    /// whatever the slot holds; name is only the action's label, while key decides where it is
    /// cached.
    /// </summary>
    private static InputAction InitializeButtonInputAction(string key, string name, string[] bindings)
    {
        // The repeated null check keeps a second call from replacing a live action, which would
        // leave earlier callers holding a different, still-enabled one.
        if (_inputActions[key] == null)
        {
            // Button type makes the action report press and release phases rather than a
            // continuous value.
            _inputActions[key] = new InputAction(name, InputActionType.Button);

            foreach (var binding in bindings)
            {
                // Each binding path is added to the same action, so passing several paths would
                // let any of them trigger it; every property here passes exactly one.
                InputActionSetupExtensions.AddBinding(_inputActions[key], binding);
            }
            // Enabling here means callers can poll the action straight away without enabling it
            // themselves.
            _inputActions[key].Enable();
        }

        // Callers ignore this return value and re-read the dictionary, which gives the same
        // object.
        return _inputActions[key];
    }
}
