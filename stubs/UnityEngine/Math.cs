// Stand-in for the Unity engine's value types: Vector2, Vector3, Quaternion, Color, Rect and Mathf,
// with only the members the scripts use.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public override string ToString() { return "(" + x.ToString("0.##") + ", " + y.ToString("0.##") + ", " + z.ToString("0.##") + ")"; }
    }

    /// <summary>Kept as Euler angles: the scripts only set identity and read angles back.</summary>
    [Serializable]
    public struct Quaternion
    {
        Vector3 mEuler;
        public static Quaternion identity { get { return new Quaternion(); } }
        /// <summary>
        /// Unlike Unity, which turns the angles into a unit rotation, Euler only wraps each angle
        /// into 0 to 360 (so -90 becomes 270) and stores it; there is no Quaternion multiplication
        /// or rotating of vectors here.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { mEuler = Normalize(new Vector3(x, y, z)) }; }
        public Vector3 eulerAngles { get { return mEuler; } }

        internal static Vector3 Normalize(Vector3 v) { return new Vector3(Angle(v.x), Angle(v.y), Angle(v.z)); }
        static float Angle(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
        public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
        public static Color operator *(Color x, float f) { return new Color(x.r * f, x.g * f, x.b * f, x.a * f); }
        public override string ToString() { return "RGBA(" + r.ToString("0.###") + ", " + g.ToString("0.###") + ", " + b.ToString("0.###") + ", " + a.ToString("0.###") + ")"; }
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Asin(float f) { return (float)Math.Asin(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    }
}
