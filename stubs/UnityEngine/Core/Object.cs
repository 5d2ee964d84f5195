// Stand-in for Unity's UnityEngine.Object (not the real engine): names, "destroyed equals null", Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        static int nextId;
        int id = ++nextId;
        string objectName;
        internal bool destroyed;
        internal bool keepOnLoad;

        public string name {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : objectName; }
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else objectName = value; }
        }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b) {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null)) return !Alive(b);
            if (ReferenceEquals(b, null)) return !Alive(a);
            return false;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) {
            if (other == null) return !Alive(this);
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Instantiate ----
        // A copy at the original's world position and rotation.
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
        // A copy under the parent, keeping the original's local position, rotation and scale.
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation); }

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation) {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) {
                var copy = (Object)original.MemberwiseClone();
                copy.destroyed = false;
                copy.id = ++nextId;
                copy.keepOnLoad = false;
                copy.objectName = original.objectName + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map) {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            Transform t = clone.transform;
            if (parent != null) t.SetParent(parent, false);
            else if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else { t.position = source.transform.position; t.rotation = source.transform.rotation; }
            clone.ActivateTree();
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
            var clone = new GameObject(source.name);
            clone.activeSelfValue = source.activeSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            Transform st = source.transform, ct = clone.transform;
            ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
            map[st] = ct;
            foreach (var c in source.components) {
                if (c is Transform) continue;
                var cc = clone.AttachComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).enabledValue = b.enabledValue;
                map[c] = cc;
            }
            for (int i = 0; i < st.childCount; i++) {
                var child = CloneTree(st.GetChild(i).gameObject, map);
                child.transform.SetParentRaw(ct);
            }
            return clone;
        }

        // Copies what the engine would serialize: every field of the engine's own component types, and the public or
        // [SerializeField] fields of scripts; references into the copied hierarchy point to the copy's objects.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0) {
            for (Type type = from.GetType(); IsPart(type); type = type.BaseType) {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!engineType && !Serialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, engineType ? 10 : depth));
                }
            }
        }

        static bool Serialized(FieldInfo f) {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth) {
            switch (value) {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case UnityEngine.Events.UnityEventBase _: return Activator.CreateInstance(value.GetType(), true); // listeners added at run time stay behind
            }
            Type type = value.GetType();
            if (type.IsValueType || depth >= 10) return value;
            if (value is Array array) {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var item in (System.Collections.IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate)) {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        // Every class below the core's own bookkeeping classes keeps its fields when cloned (scripts, UI parts, colliders...).
        static bool IsPart(Type type) {
            return type != null && type != typeof(object) && type != typeof(Object) && type != typeof(Component) && type != typeof(Behaviour)
                && type != typeof(MonoBehaviour) && type != typeof(Transform) && type != typeof(GameObject) && type != typeof(ScriptableObject);
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) {
            if (!Alive(obj)) return;
            if (t > 0f || StandInHost.InFrame) StandInHost.ScheduleDestroy(obj, Time.time + t);
            else DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj) {
            if (!Alive(obj)) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target) {
            if (!Alive(target)) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
            else target.keepOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        internal static Object[] FindObjectsOfType(Type type) {
            var found = new List<Object>();
            foreach (var go in GameObject.all.ToArray()) {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
