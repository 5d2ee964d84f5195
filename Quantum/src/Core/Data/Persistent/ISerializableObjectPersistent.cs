/*
 * Persistent record with its own load step, typed and raw JSON attributes, an existence check, and
 * a name-keyed map of Unity object attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Quantum.Core.Data.Persistent {
    public interface ISerializableObjectPersistent : IPersistent {
        void load();
        T getAttribute<T>(string _id);
        bool hasAttribute(string _id);
        JObject getAttributes();
        /// <summary>
        /// Object here resolves to UnityEngine.Object, because System is not imported in this file.
        /// </summary>
        Dictionary<string, Object> getUnityObjectAttributes();
    }
}
