/*
 * Pairs a private JObject of attributes with a private dictionary of Unity object references keyed
 * by string.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Quantum.Core.Data.Transient
{
    public class TransientAttributes
    {
        private JObject jObjectAttributes;
        private Dictionary<string, Object> unityObjectAttributes;
    }
}
