// Stand-in for Unity's Input System package (not the real one): action assets from JSON, maps and actions with started/performed/canceled;
// the host plays the input device through InputAction.StandInPress/StandInRelease/StandInSetValue or StandInInputDevice.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem.Utilities {
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue> {
        readonly TValue[] array;

        internal ReadOnlyArray(TValue[] array) { this.array = array; }

        public int Count => array?.Length ?? 0;
        public TValue this[int index] => array[index];
        public IEnumerator<TValue> GetEnumerator() { return ((IEnumerable<TValue>)(array ?? Array.Empty<TValue>())).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace UnityEngine.InputSystem {
    public interface IInputActionCollection2 {
        void Enable();
        void Disable();
    }

    public class InputActionAsset : ScriptableObject, IInputActionCollection2 {
        internal static readonly List<WeakReference<InputActionAsset>> live = new List<WeakReference<InputActionAsset>>();
        InputActionMap[] maps = Array.Empty<InputActionMap>();

        // { "name": "X", "maps": [ { "name": "Player", "actions": [ { "name": "Move", "type": "Value" }, ... ] }, ... ] }
        // An action's type is Value (the default), Button or PassThrough.
        public static InputActionAsset FromJson(string json) {
            JObject root = JObject.Parse(json);
            var asset = CreateInstance<InputActionAsset>();
            asset.name = (string)root["name"] ?? "";
            asset.maps = (root["maps"] as JArray ?? new JArray()).Select(m => new InputActionMap((string)m["name"],
                (m["actions"] as JArray ?? new JArray()).Select(a => new InputAction((string)a["name"],
                    (InputAction.Kind)Enum.Parse(typeof(InputAction.Kind), (string)a["type"] ?? "Value", true))))).ToArray();
            lock (live) live.Add(new WeakReference<InputActionAsset>(asset));
            return asset;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) {
            InputActionMap map = maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound) throw new ArgumentException("Cannot find action map '" + nameOrId + "' in '" + name + "'");
            return map;
        }

        public void Enable() { foreach (var map in maps) map.Enable(); }

        public void Disable() { foreach (var map in maps) map.Disable(); }
    }

    public sealed class InputActionMap : IInputActionCollection2 {
        readonly InputAction[] actionArray;

        internal InputActionMap(string name, IEnumerable<InputAction> actions) {
            this.name = name;
            actionArray = actions.ToArray();
            foreach (var action in actionArray) action.actionMap = this;
        }

        public string name { get; }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) {
            InputAction action = actionArray.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound) throw new ArgumentException("No action '" + actionNameOrId + "' in '" + name + "'");
            return action;
        }

        public void Enable() { foreach (var action in actionArray) action.Enable(); }

        public void Disable() { foreach (var action in actionArray) action.Disable(); }

        public override string ToString() { return name; }
    }

    // The control that drove an action, holding the value it had at that moment.
    public class InputControl {
        readonly object value;

        internal InputControl(object value) { this.value = value; }

        // Actuated at or past the default press point (0.5).
        public bool IsPressed() { return InputAction.Magnitude(value) >= InputAction.PressPoint; }
    }

    public sealed class InputAction {
        internal enum Kind { Value, Button, PassThrough }
        enum Phase { Waiting, Started, Performed }

        internal const float PressPoint = 0.5f;

        readonly Kind kind;
        Phase phase;
        object value;
        internal InputActionMap actionMap;

        internal InputAction(string name, Kind kind) {
            this.name = name;
            this.kind = kind;
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public struct CallbackContext {
            readonly object value;

            internal CallbackContext(InputAction action, object value) {
                this.action = action;
                this.value = value;
                control = new InputControl(value);
            }

            public InputAction action { get; }
            public InputControl control { get; }

            public TValue ReadValue<TValue>() where TValue : struct { return Convert<TValue>(value, action); }
        }

        public void Enable() { enabled = true; }

        // An action in progress is canceled first, and its value goes back to default.
        public void Disable() {
            if (!enabled) return;
            value = null;
            if (phase != Phase.Waiting) {
                phase = Phase.Waiting;
                Fire(canceled);
            }
            enabled = false;
        }

        public TValue ReadValue<TValue>() where TValue : struct { return Convert<TValue>(value, this); }

        // ---- Host side: the input device acting on this action (nothing happens while it is disabled) ----

        // A button press (value 1).
        public void StandInPress() { Drive(1f); }

        // Lets go: the value goes back to default.
        public void StandInRelease() { Drive(null); }

        // Moves the control to a value (a Vector2 for sticks and pointers, a float for triggers and buttons).
        // Value actions start on leaving the default, perform on every actuated value and cancel on coming back to it;
        // button actions start and perform on reaching the press point and cancel below it; pass-through ones perform on every value.
        public void StandInSetValue<TValue>(TValue value) where TValue : struct { Drive(value); }

        void Drive(object newValue) {
            if (!enabled) return;
            value = newValue;
            float magnitude = Magnitude(newValue);
            if (kind == Kind.PassThrough) {
                Fire(performed);
            } else if (kind == Kind.Button ? magnitude >= PressPoint : magnitude > 0f) {
                if (phase == Phase.Waiting) {
                    phase = Phase.Started;
                    Fire(started);
                } else if (kind == Kind.Button) {
                    return;
                }
                phase = Phase.Performed;
                Fire(performed);
            } else if (phase != Phase.Waiting) {
                phase = Phase.Waiting;
                Fire(canceled);
            }
        }

        // Each listener runs even if another throws; the exception is logged, as the input system does.
        void Fire(Action<CallbackContext> callbacks) {
            if (callbacks == null) return;
            var context = new CallbackContext(this, value);
            foreach (Action<CallbackContext> callback in callbacks.GetInvocationList()) {
                try {
                    callback(context);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }

        internal static float Magnitude(object value) {
            switch (value) {
                case null: return 0f;
                case float f: return Math.Abs(f);
                case double d: return (float)Math.Abs(d);
                case int i: return Math.Abs(i);
                case bool b: return b ? 1f : 0f;
                case Vector2 v2: return v2.magnitude;
                case Vector3 v3: return v3.magnitude;
                default: return 1f;
            }
        }

        // Reads the value as the type asked for: the same type, a number as another number, or default when there is none.
        internal static TValue Convert<TValue>(object value, object source) where TValue : struct {
            if (value == null) return default;
            if (value is TValue same) return same;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(TValue)) && !(value is string))
                return (TValue)System.Convert.ChangeType(value, typeof(TValue));
            throw new InvalidOperationException("Cannot read value of type '" + typeof(TValue).Name + "' from '" + source + "' holding a " + value.GetType().Name);
        }

        public override string ToString() { return actionMap != null ? actionMap.name + "/" + name : name; }
    }

    // A value sent with an input message (OnMove, OnJump...).
    public class InputValue {
        readonly object value;

        InputValue(object value) { this.value = value; }

        public TValue Get<TValue>() where TValue : struct { return InputAction.Convert<TValue>(value, this); }

        public bool isPressed => InputAction.Magnitude(value) >= InputAction.PressPoint;
    }

    // Host side: one device acting on every live action asset at once, as a real device reaches every enabled action bound to it.
    // The path is "Map/Action"; each call answers how many enabled actions it reached.
    public static class StandInInputDevice {
        public static int Press(string path) { return Each(path, a => a.StandInPress()); }

        public static int Release(string path) { return Each(path, a => a.StandInRelease()); }

        public static int SetValue<TValue>(string path, TValue value) where TValue : struct { return Each(path, a => a.StandInSetValue(value)); }

        static int Each(string path, Action<InputAction> act) {
            int slash = path.IndexOf('/');
            if (slash <= 0) throw new ArgumentException("Expected a path 'Map/Action', got '" + path + "'");
            string mapName = path.Substring(0, slash), actionName = path.Substring(slash + 1);
            var reached = new List<InputAction>();
            lock (InputActionAsset.live) {
                InputActionAsset.live.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (var weak in InputActionAsset.live) {
                    if (!weak.TryGetTarget(out var asset)) continue;
                    InputAction action = asset.FindActionMap(mapName)?.FindAction(actionName);
                    if (action != null && action.enabled) reached.Add(action);
                }
            }
            foreach (var action in reached) act(action);
            return reached.Count;
        }
    }
}
