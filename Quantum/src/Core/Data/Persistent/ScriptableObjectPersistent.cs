/*
 * A ScriptableObject base for one persistent record with an inspector-set id. load scans the
 * subclass's [SerializeField] fields and replaces the empty attribute collections with the
 * extracted JSON values and Unity object references. hasAttribute and getAttribute then read those
 * collections through PersistentAttributeExtension. Until load runs both collections are empty, so
 * lookups find nothing.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Quantum.Core.Data.Attribute;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Quantum.Core.Data.Persistent
{
    public abstract class ScriptableObjectPersistent : ScriptableObject, ISerializableObjectPersistent
    {
        /// <summary>
        /// getId reads this field directly; because it is private to this base class, GetFields on
        /// the subclass does not return it, so it is not among the extracted attributes.
        /// </summary>
        [SerializeField] private int id;
        private JObject attributes = new JObject();
        private Dictionary<string, Object> unityObjectAttributes = new Dictionary<string, Object>();

        public void load()
        {
            extractAttributes();
        }

        private void extractAttributes()
        {
            SerializeFieldAttributeExtractor serializeFieldAttributeExtractor = new SerializeFieldAttributeExtractor(this);
            serializeFieldAttributeExtractor.extract();

            attributes = serializeFieldAttributeExtractor.getAttributes();
            unityObjectAttributes = serializeFieldAttributeExtractor.getUnityObjectAttributes();
        }
        
        public bool hasAttribute(string _id)
        {
            return PersistentAttributeExtension.persistentHasAttribute(this, _id);
        }

        public T getAttribute<T>(string _id)
        {
            return PersistentAttributeExtension.persistentGetAttribute<T>(this, _id);
        }

        public JObject getAttributes()
        {
            return attributes;
        }

        public Dictionary<string, Object> getUnityObjectAttributes()
        {
            return unityObjectAttributes;
        }

        public int getId()
        {
            return id;
        }
    }
}
