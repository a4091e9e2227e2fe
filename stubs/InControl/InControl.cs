// Stand-in for the InControl input library: keyboard-bound player actions read from UnityEngine's
// Input, and the active device as a virtual controller whose values its caller sets.
using System;
using UnityEngine;

namespace InControl {
    /// <summary>The keys that can be bound; each reads the UnityEngine key of the same name.</summary>
    public enum Key {
        LeftArrow,
        RightArrow,
        UpArrow,
        Return,
    }

    public class PlayerAction {
        private Key[] keys = new Key[0];

        public void AddDefaultBinding(Key key) {
            Array.Resize(ref keys, keys.Length + 1);
            keys[keys.Length - 1] = key;
        }

        /// <summary>One of the bound keys went down this frame.</summary>
        public bool WasPressed => Array.Exists(keys, k => Input.GetKeyDown(Enum.Parse<KeyCode>(k.ToString())));
    }

    public class PlayerActionSet {
        protected PlayerAction CreatePlayerAction(string name) => new PlayerAction();
    }

    public class InputControl {
        public bool IsPressed;
    }

    public class InputDevice {
        public float LeftStickX;
        public float LeftStickY;
        public InputControl Action1 = new InputControl();
        public InputControl Action2 = new InputControl();
    }

    public static class InputManager {
        /// <summary>The controller last used; no controller is attached to it here.</summary>
        public static InputDevice ActiveDevice { get; } = new InputDevice();
    }
}
