/*
 * Wraps one JObject row and reads attributes from it by key. On construction, "TRUE"/"FALSE"
 * strings are turned into booleans in place. A missing key gives default(T), and a missing "id"
 * throws InvalidDataException.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Quantum.Core.Data.Attribute;

namespace Quantum.Core.Data.Persistent
{
    public class GenericPersistent : IGenericPersistent
    {
        private readonly JObject attributes;

        public GenericPersistent(JObject _attributes)
        {
            // The caller's JObject itself is modified and kept, not copied.
            convertSpecialAttributes(_attributes);
            attributes = _attributes;
        }

        private void convertSpecialAttributes(JObject _attributes)
        {
            new BooleanConverter().convert(_attributes);
        }

        public T getAttribute<T>(string _id)
        {
            var attribute = attributes[_id];

            if (attribute == null)
            {
                return default(T);
            }

            // ToObject throws when the stored value cannot be converted to T.
            return attribute.ToObject<T>();
        }

        public JObject getAttributes()
        {
            return attributes;
        }

        public int getId()
        {
            var id = attributes["id"];

            if (id == null)
            {
                throw new InvalidDataException("Persistent must contains id.");
            }

            return id.ToObject<int>();
        }
    }
}
