// Stand-in for Unity's UnityEngine value helpers Color, Rect, Mathf and Random (not the real engine).
using System;
using System.Runtime.Serialization;

namespace UnityEngine {
    [Serializable, DataContract]
    public struct Color {
        [DataMember] public float r;
        [DataMember] public float g;
        [DataMember] public float b;
        [DataMember] public float a;
    }

    [Serializable, DataContract]
    public struct Rect {
        [DataMember] public float x;
        [DataMember] public float y;
        [DataMember] public float width;
        [DataMember] public float height;
    }

    public static class Mathf {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = MathF.PI / 180f;

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public static class Random {
        static readonly System.Random random = new System.Random();

        // Upper bound excluded.
        public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive); }
    }
}
