// Stand-in for Unity's UnityEngine value helpers Color, Rect, Mathf and Random (not the real engine).
using System;
using System.Runtime.Serialization;

namespace UnityEngine {
    [Serializable, DataContract]
    public struct Color : IEquatable<Color> {
        [DataMember] public float r;
        [DataMember] public float g;
        [DataMember] public float b;
        [DataMember] public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color clear => new Color(0, 0, 0, 0);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color blue => new Color(0, 0, 1, 1);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color grey => gray;

        public static Color Lerp(Color a, Color b, float t) {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }
        public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
        public static bool operator ==(Color x, Color y) { return x.Equals(y); }
        public static bool operator !=(Color x, Color y) { return !x.Equals(y); }
        public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
        public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

        public bool Equals(Color o) { return r == o.r && g == o.g && b == o.b && a == o.a; }
        public override bool Equals(object obj) { return obj is Color c && Equals(c); }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        public override string ToString() { return $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})"; }
    }

    [Serializable, DataContract]
    public struct Rect : IEquatable<Rect> {
        [DataMember] public float x;
        [DataMember] public float y;
        [DataMember] public float width;
        [DataMember] public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public static Rect zero => new Rect(0, 0, 0, 0);
        public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
        public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
        public Vector2 center => new Vector2(x + width / 2, y + height / 2);
        public float xMin => x;
        public float yMin => y;
        public float xMax => x + width;
        public float yMax => y + height;

        public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }

        public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
        public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }
        public bool Equals(Rect o) { return x == o.x && y == o.y && width == o.width && height == o.height; }
        public override bool Equals(object obj) { return obj is Rect r && Equals(r); }
        public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }
        public override string ToString() { return $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})"; }
    }

    public static class Mathf {
        public const float PI = MathF.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public const float Epsilon = float.Epsilon;

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
        public static float InverseLerp(float a, float b, float value) { return a == b ? 0f : Clamp01((value - a) / (b - a)); }
        public static float MoveTowards(float current, float target, float maxDelta) {
            return MathF.Abs(target - current) <= maxDelta ? target : current + MathF.Sign(target - current) * maxDelta;
        }
        public static float Abs(float f) { return MathF.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Min(float a, float b) { return MathF.Min(a, b); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return MathF.Max(a, b); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Sqrt(float f) { return MathF.Sqrt(f); }
        public static float Pow(float f, float p) { return MathF.Pow(f, p); }
        public static float Sin(float f) { return MathF.Sin(f); }
        public static float Cos(float f) { return MathF.Cos(f); }
        public static float Atan2(float y, float x) { return MathF.Atan2(y, x); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Floor(float f) { return MathF.Floor(f); }
        public static float Ceil(float f) { return MathF.Ceiling(f); }
        public static float Round(float f) { return MathF.Round(f); }
        public static int FloorToInt(float f) { return (int)MathF.Floor(f); }
        public static int CeilToInt(float f) { return (int)MathF.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)MathF.Round(f); }
        public static bool Approximately(float a, float b) { return MathF.Abs(b - a) < MathF.Max(1e-6f * MathF.Max(MathF.Abs(a), MathF.Abs(b)), 1e-6f); }
        public static float Repeat(float t, float length) { return Clamp(t - MathF.Floor(t / length) * length, 0f, length); }
        public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - MathF.Abs(t - length); }
    }

    public static class Random {
        static System.Random random = new System.Random();

        public static void InitState(int seed) { random = new System.Random(seed); }

        // Upper bound excluded.
        public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive); }

        // Both bounds included.
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive); }

        public static float value => (float)random.NextDouble();
        public static Vector2 insideUnitCircle {
            get { float a = Range(0f, Mathf.PI * 2), r = MathF.Sqrt(value); return new Vector2(MathF.Cos(a) * r, MathF.Sin(a) * r); }
        }
    }
}
