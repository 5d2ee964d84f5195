namespace Quantum.Core.Data.Persistent
{
    public static class PersistentAttributeExtension
    {
        public static bool persistentHasAttribute(this ISerializableObjectPersistent _persistent, string _id)
        {
            return _persistent.getAttributes().ContainsKey(_id) || _persistent.getUnityObjectAttributes().ContainsKey(_id);
        }
    }
}
