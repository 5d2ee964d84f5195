/*
 * Reads an object's [SerializeField] fields by reflection and splits them into two results. Values
 * of a fixed set of simple types (numbers, strings, bools, enums, Unity vectors, quaternions,
 * colors, rects, bool3) go into a JObject keyed by field name. Fields holding a UnityEngine.Object
 * go into a dictionary. Call extract, then read getAttributes and getUnityObjectAttributes, which
 * hand back the live collections held by this instance.
 */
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
            // GetFields does not return private fields declared in base classes, so a private
            // [SerializeField] on a parent type is skipped; public and protected inherited fields
            // are included.
            var fields = target.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            
            foreach (var field in fields)
            {
                if (field.GetCustomAttribute(typeof(SerializeField)) == null)
                {
                    continue;
                }
                
                // The simple-type check runs first, and a Unity object reference is looked for
                // only when it returns null, so a field lands in at most one of the two
                // collections.
                JToken attribute = getAttributeFromSerializeField(field);
                if (attribute != null)
                {
                    // A string "TRUE" or "FALSE" is stored as a JSON boolean; any other value is
                    // stored unchanged.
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

        private JToken getAttributeFromSerializeField(FieldInfo _field)
        {
            if (_field.FieldType == typeof(int) ||
                _field.FieldType == typeof(float) ||
                _field.FieldType == typeof(string) ||
                _field.FieldType == typeof(bool) ||
                _field.FieldType.IsEnum ||
                _field.FieldType == typeof(Vector2) ||
                _field.FieldType == typeof(Vector3) ||
                _field.FieldType == typeof(Vector4) ||
                _field.FieldType == typeof(Quaternion) ||
                _field.FieldType == typeof(Color) ||
                _field.FieldType == typeof(Rect) ||
                _field.FieldType == typeof(bool3))
            { 
                return JToken.FromObject(_field.GetValue(target));
            }

            return null;
        }

        private UnityEngine.Object getUnityObjectAttributeFromSerializeField(FieldInfo _field)
        {
            // A field of any other type whose current value is not a UnityEngine.Object is
            // ignored.
            if (_field.GetValue(target) is UnityEngine.Object objectAttribute)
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
