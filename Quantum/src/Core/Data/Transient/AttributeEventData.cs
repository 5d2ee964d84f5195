/*
 * Carries the new and previous value of an attribute change, held either as JSON tokens or as
 * engine objects depending on which constructor built it. Readers must call the getters that match
 * that kind, because the other pair of fields stays null.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Quantum.Core.Data.Transient
{
    public class AttributeEventData : IData
    {
        private readonly JToken? value;
        private readonly UnityEngine.Object? objectValue;
        private readonly JToken? prevValue;
        private readonly UnityEngine.Object? prevObjectValue;

        public AttributeEventData(JToken _value, JToken? _prevValue = null)
        {
            this.value = _value;
            this.prevValue = _prevValue;
        }

        public AttributeEventData(UnityEngine.Object _value, UnityEngine.Object? _prevValue = null)
        {
            this.objectValue = _value;
            this.prevObjectValue = _prevValue;
        }

        public T? getValue<T>()
        {
            // Throws NullReferenceException when the event was built from engine objects, since
            // the token is then null.
            return value!.ToObject<T>();
        }
        public T getObjectValue<T>() where T : UnityEngine.Object
        {
            return (T)objectValue!;
        }
        
        public T? getPrevValue<T>()
        {
            // A first assignment has no previous value, which reads as the default.
            return prevValue != null ? prevValue.ToObject<T>() : default;
        }
        public T? getPrevObjectValue<T>() where T : UnityEngine.Object
        {
            // Unlike getPrevValue, a missing previous object casts through as null rather than a
            // default.
            return (T)prevObjectValue!;
        }

        public JObject toJson()
        {
            var _data = new JObject();
            // JSON values are stored as tokens, while engine objects are stored only as their
            // ToString text.
            _data.Add("data", value ?? objectValue!.ToString());
            // With no previous value of either kind, prev_data holds a null.
            _data.Add("prev_data", prevValue ?? prevObjectValue?.ToString());
            return _data;
        }
    }
}
