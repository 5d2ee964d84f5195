/*
 * Copies an object's public instance properties into a JObject by reflection, naming each key by
 * converting the property name to snake case. A value the JSON serializer can't convert is skipped
 * with a warning, and the same JObject comes back so calls can be chained.
 */
using System.Reflection;
using Quantum.Core.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Quantum.Core.Data.Extensions
{
    public static class DataExtension
    {
        public static JObject fillAttributesFromProperties(this JObject _jObject, IData _data)
        {
            PropertyInfo[] properties = _data.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            
            foreach (var _property in properties)
            {
                string _key = StringConverter.toSnakeCase(_property.Name);
                // The try below covers conversion only, so an exception thrown by a property
                // getter here propagates out of the loop.
                object _value = _property.GetValue(_data);
                try
                {
                    // A null value becomes an explicit JSON null, and a key already present is
                    // overwritten rather than duplicated.
                    _jObject[_key] = _value != null ? JToken.FromObject(_value) : JValue.CreateNull();
                }
                catch (System.Exception)
                {
                    Debug.LogWarning("Failed to convert " + _property.Name + " to JToken");
                }
            }
            
            return _jObject;
        }
    }
}
