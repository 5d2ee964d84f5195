// Stand-in for Unity's UnityEngine vector types Vector2, Vector3 and Vector4 (not the real engine).
using System;
using System.Runtime.Serialization;

namespace UnityEngine {
    [Serializable, DataContract]
    public struct Vector2 : IEquatable<Vector2> {
        [DataMember] public float x;
        [DataMember] public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

        public bool Equals(Vector2 other) { return x == other.x && y == other.y; }
        public override bool Equals(object obj) { return obj is Vector2 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y); }
        public override string ToString() { return $"({x:F2}, {y:F2})"; }
    }

    [Serializable, DataContract]
    public struct Vector3 : IEquatable<Vector3> {
        [DataMember] public float x;
        [DataMember] public float y;
        [DataMember] public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public float this[int i] {
            get => i == 0 ? x : i == 1 ? y : z;
            set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
        }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public bool Equals(Vector3 other) { return x == other.x && y == other.y && z == other.z; }
        public override bool Equals(object obj) { return obj is Vector3 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return $"({x:F2}, {y:F2}, {z:F2})"; }
    }

    [Serializable, DataContract]
    public struct Vector4 {
        [DataMember] public float x;
        [DataMember] public float y;
        [DataMember] public float z;
        [DataMember] public float w;
    }
}
