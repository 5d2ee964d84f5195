using Newtonsoft.Json.Linq;

namespace Quantum.Core.Data.Persistent
{
    public static class PersistentAttributeExtension
    {
        public static bool persistentHasAttribute(this ISerializableObjectPersistent _persistent, string _id)
        {
            return _persistent.getAttributes().ContainsKey(_id) || _persistent.getUnityObjectAttributes().ContainsKey(_id);
        }

        /// <summary>
        /// Unity object types are read from the Unity object attributes, everything else from the
        /// JSON attributes; a missing key gives default(T).
        /// </summary>
        public static T persistentGetAttribute<T>(this ISerializableObjectPersistent _persistent, string _id)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(typeof(T)))
            {
                return _persistent.getUnityObjectAttributes().TryGetValue(_id, out UnityEngine.Object _object) && _object is T _value ? _value : default(T);
            }

            JToken _token = _persistent.getAttributes()[_id];
            return _token == null ? default(T) : _token.ToObject<T>();
        }
    }
}
