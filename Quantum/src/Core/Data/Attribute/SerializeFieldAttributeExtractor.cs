using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Unity.Mathematics;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Quantum.Core.Data.Attribute
{
    public class SerializeFieldAttributeExtractor
    {
        private readonly object target;
        private readonly JObject attributes = new JObject();
        private readonly Dictionary<string, Object> unityObjectAttributes = new Dictionary<string, Object>();

        public SerializeFieldAttributeExtractor(object _target)
        {
            target = _target;
        }

        public void extract()
        {
            var fields = target.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            
            foreach (var field in fields)
            {
                if (field.GetCustomAttribute(typeof(SerializeField)) == null)
                {
                    continue;
                }
                
                JToken attribute = getAttributeFromSerializeField(field);
                if (attribute != null)
                {
                    attributes[field.Name] = convertSpecialAttribute(attribute);
                    continue;
                }

                UnityEngine.Object unityObjectAttribute = getUnityObjectAttributeFromSerializeField(field);

                if (unityObjectAttribute != null)
                {
                    unityObjectAttributes[field.Name] = unityObjectAttribute;
                }
            }
        }

        private JToken convertSpecialAttribute(JToken _attribute)
        {
            return new BooleanConverter().convertAttribute(_attribute) ?? _attribute;
        }

        private JToken getAttributeFromSerializeField(FieldInfo _property)
        {
            if (_property.FieldType == typeof(int) ||
                _property.FieldType == typeof(float) ||
                _property.FieldType == typeof(string) ||
                _property.FieldType == typeof(bool) ||
                _property.FieldType.IsEnum ||
                _property.FieldType == typeof(Vector2) ||
                _property.FieldType == typeof(Vector3) ||
                _property.FieldType == typeof(Vector4) ||
                _property.FieldType == typeof(Quaternion) ||
                _property.FieldType == typeof(Color) ||
                _property.FieldType == typeof(Rect) ||
                _property.FieldType == typeof(bool3))
            { 
                return JToken.FromObject(_property.GetValue(target));
            }

            return null;
        }

        private UnityEngine.Object getUnityObjectAttributeFromSerializeField(FieldInfo _property)
        {
            if (_property.GetValue(target) is UnityEngine.Object objectAttribute)
            {
                return objectAttribute;
            }

            return null;
        }

        public JObject getAttributes()
        {
            return attributes;
        }

        public Dictionary<string, UnityEngine.Object> getUnityObjectAttributes()
        {
            return unityObjectAttributes;
        }
    }
}
