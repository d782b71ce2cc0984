// Stand-in for the Unity engine: the value types and math helpers that the scripts call
// (Vector2, Vector3, Quaternion, Color, Rect, Mathf, Random).
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0f) { }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        /// <summary>
        /// Unlike Unity's Lerp, t is not clamped to 0..1, so an OutBack ratio of 1.1 from 0 to 2
        /// gives 2.2 here, where Unity stops at 2.
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    /// <summary>
    /// Keeps the Euler angles it was made from: the scripts only build rotations from angles and
    /// read them back.
    /// </summary>
    public struct Quaternion
    {
        /// <summary>
        /// Read back exactly as given, so Euler(-10, 0, 0) gives -10; Unity wraps eulerAngles into
        /// 0..360 and gives 350.
        /// </summary>
        public Vector3 eulerAngles;

        public static Quaternion identity { get { return new Quaternion(); } }

        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
        public static Quaternion Euler(Vector3 euler) { return new Quaternion { eulerAngles = euler }; }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Rad2Deg = 180f / PI;

        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
    }

    /// <summary>
    /// Seeded anew by Host.Reset, so a run repeats. The int overload leaves out max; either bound
    /// may be the larger.
    /// </summary>
    public static class Random
    {
        internal static System.Random generator = new System.Random(1);

        public static int Range(int min, int max)
        {
            return min == max ? min : min + (int)Math.Floor(generator.NextDouble() * (max - min));
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max never comes back here; Unity's float Range can
            // return max.
            return min + (float)generator.NextDouble() * (max - min);
        }
    }
}
