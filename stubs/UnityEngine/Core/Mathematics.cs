// Stand-in for Unity.Mathematics' bool3 (not the real package): three booleans, serialized as x, y, z.
using System;

namespace Unity.Mathematics {
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public struct bool3 : IEquatable<bool3> {
        [System.Runtime.Serialization.DataMember] public bool x;
        [System.Runtime.Serialization.DataMember] public bool y;
        [System.Runtime.Serialization.DataMember] public bool z;

        public bool Equals(bool3 o) { return x == o.x && y == o.y && z == o.z; }
        public override bool Equals(object obj) { return obj is bool3 b && Equals(b); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return $"bool3({x}, {y}, {z})"; }
    }
}
