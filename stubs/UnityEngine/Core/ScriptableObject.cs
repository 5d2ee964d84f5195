// Stand-in for Unity's UnityEngine.ScriptableObject and the inspector/serialization attributes (not the real engine).
using System;

namespace UnityEngine {
    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type) { return CreateInstance(type, null); }

        // Awake then OnEnable run at creation, as the engine does for a new asset instance, once its loaded values are in.
        internal static ScriptableObject CreateInstance(Type type, Action<ScriptableObject> load) {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = "";
            load?.Invoke(instance);
            Magic.Call(instance, "Awake");
            Magic.Call(instance, "OnEnable");
            return instance;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Serialization {
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}
