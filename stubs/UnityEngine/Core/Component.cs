// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (not the real engine): lifecycle magic methods found by reflection, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject gameObjectValue;
        internal bool awoken;
        internal bool enableCalled;
        internal bool started;

        public GameObject gameObject => gameObjectValue;
        public Transform transform => gameObjectValue?.transform;

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public bool TryGetComponent<T>(out T component) { return gameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>(bool includeInactive = false) { return gameObject.GetComponentInParent<T>(includeInactive); }

        internal virtual bool IsEnabled => true;

        // Awake once, then OnEnable when enabled: what the engine does when the object becomes active.
        internal void Activate() {
            if (destroyed) return;
            if (!awoken) {
                awoken = true;
                Magic.Call(this, "Awake");
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (IsEnabled && !enableCalled) {
                enableCalled = true;
                Magic.Call(this, "OnEnable");
            }
        }

        internal void Deactivate() {
            if (enableCalled) {
                enableCalled = false;
                Magic.Call(this, "OnDisable");
            }
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal void DestroyComponent(bool deactivate = true) {
            if (destroyed) return;
            if (deactivate) Deactivate();
            if (awoken) Magic.Call(this, "OnDestroy");
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component {
        internal bool enabledValue = true;

        public bool enabled {
            get => enabledValue;
            set {
                if (enabledValue == value) return;
                enabledValue = value;
                if (destroyed || !awoken || !gameObject.activeInHierarchy) return;
                if (value) Activate();
                else if (enableCalled) { enableCalled = false; Magic.Call(this, "OnDisable"); }
            }
        }

        public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy;

        internal override bool IsEnabled => enabledValue;
    }

    public class MonoBehaviour : Behaviour {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(IEnumerator routine) {
            foreach (var co in coroutines.ToArray()) if (co.Runs(routine)) co.Stop();
        }

        /// <summary>
        /// StopAllCoroutines is internal in this stub, so game code cannot call it; in Unity it is
        /// a public MonoBehaviour method.
        /// </summary>
        internal void StopAllCoroutines() {
            foreach (var co in coroutines.ToArray()) co.Stop();
        }
    }

    // Finds magic methods (Awake, Update, OnTriggerEnter...) by name, private ones and those of base types too: the most-derived declaration is called once.
    internal static class Magic {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount) {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
                }
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        internal static bool Has(object target, string name, int argCount = 0) { return Find(target.GetType(), name, argCount) != null; }

        // Calls the method if the object has it; an exception it throws is logged and the caller goes on, as the engine does.
        internal static void Call(object target, string name, params object[] args) {
            var m = Find(target.GetType(), name, args.Length);
            if (m == null) return;
            try {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
            } catch (ArgumentException e) {
                Debug.LogException(e);
            }
        }
    }
}
