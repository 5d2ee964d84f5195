/*
 * Turns JSON values that equal the strings "TRUE" or "FALSE" into JSON booleans, either for a
 * single token or for every property of a JObject. Every other value is left as it was.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Quantum.Core.Data.Attribute
{
    public class BooleanConverter : IAttributeConverter
    {
        public JToken convertAttribute(JToken _value)
        {
            if (_value == null)
            {
                return null;
            }

            // convertAttribute returns null for anything but the two strings, so callers can use
            // ?? to keep the original token.
            if (_value.Equals(JToken.FromObject("TRUE")))
            {
                return JToken.FromObject(true);
            }

            if (_value.Equals(JToken.FromObject("FALSE")))
            {
                return JToken.FromObject(false);
            }

            return null;
        }
        
        public JObject convert(JObject _attributes)
        {
            // Matches are collected first and written back in a second loop, so the JObject is not
            // modified while it is being enumerated.
            Dictionary<string, bool> convertBoolValues = new Dictionary<string, bool>();

            foreach (KeyValuePair<string, JToken> attributePair in _attributes)
            {
                JToken attributeValue = attributePair.Value;
                if (attributeValue == null)
                {
                    continue;
                }

                if (attributeValue.Equals(JToken.FromObject("TRUE")))
                {
                    convertBoolValues.Add(attributePair.Key, true);
                    continue;
                }

                if (attributeValue.Equals(JToken.FromObject("FALSE")))
                {
                    convertBoolValues.Add(attributePair.Key, false);
                }
            }

            foreach (KeyValuePair<string, bool> boolPair in convertBoolValues)
            {
               _attributes[boolPair.Key] = JToken.FromObject(boolPair.Value);
            }
            
            // The same JObject is changed in place and returned.
            return _attributes;
        }
    }
}
