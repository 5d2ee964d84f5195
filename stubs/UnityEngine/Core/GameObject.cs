// Stand-in for Unity's UnityEngine.GameObject (not the real engine): components, hierarchy activation and the magic-method lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public sealed class GameObject : Object {
        // Every live GameObject (roots and children): the scene list the frame loop walks.
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        Transform transformValue;

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform => transformValue;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) {
            this.name = name;
            transformValue = new Transform();
            transformValue.gameObjectValue = this;
            components.Add(transformValue);
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                Type needed = required.m_Type0;
                if (typeof(Component).IsAssignableFrom(needed) && !needed.IsAbstract && GetComponent(needed) == null) AddComponent(needed);
            }
            var component = AttachComponent(type);
            if (activeInHierarchy) component.Activate();
            return component;
        }

        // Adds a component without running its magic methods (cloning runs them once the whole copy is built).
        internal Component AttachComponent(Type type) {
            if (type == typeof(Transform)) return transformValue;
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObjectValue = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }

        public bool TryGetComponent<T>(out T component) {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found) {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children) CollectInChildren(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>(bool includeInactive = false) {
            for (Transform t = transform; t != null; t = t.parent) {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SetActive(bool value) {
            if (destroyed || activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (!was && activeInHierarchy) ActivateTree();
            else if (was && !activeInHierarchy) DeactivateTree();
        }

        // Runs Awake and OnEnable for this active object and its active children.
        internal void ActivateTree() {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray()) if (!c.destroyed && activeInHierarchy) c.Activate();
            foreach (var child in transform.children.ToArray()) child.gameObject.ActivateTree();
        }

        // Runs OnDisable for the enabled behaviours of this object and its children that were active; stops their coroutines.
        internal void DeactivateTree() {
            foreach (var c in components.ToArray()) c.Deactivate();
            foreach (var child in transform.children.ToArray()) if (child.gameObject.activeSelfValue) child.gameObject.DeactivateTree();
        }

        internal void DestroyTree() {
            if (destroyed) return;
            if (activeInHierarchy) DeactivateTree();
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (var c in components.ToArray()) c.DestroyComponent(false);
            destroyed = true;
            transform.SetParentRaw(null);
            all.Remove(this);
        }
    }
}
