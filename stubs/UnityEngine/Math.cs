// Stand-in for the Unity engine's value types and maths: Vector2, Vector3, Rect, Color, Mathf, Random.
using System;

namespace UnityEngine
{
    public record struct Vector2(float x, float y);

    /// <summary>
    /// Equality here is exact, whereas Unity's Vector3 and Color == count tiny differences as
    /// equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z = 0f)
    {
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) =>
            new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
    }

    public record struct Rect(float x, float y, float width, float height);

    public record struct Color(float r, float g, float b, float a = 1f)
    {
        public static Color white => new Color(1f, 1f, 1f);
        public static Color green => new Color(0f, 1f, 0f);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Sin(float f) => (float)Math.Sin(f);

        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        private static readonly System.Random Generator = new System.Random();

        /// <summary>An int between min (included) and max (excluded).</summary>
        public static int Range(int min, int max) => Generator.Next(min, max);

        /// <summary>
        /// Never 1 here, whereas Unity's Random.value can return 1.
        /// </summary>
        public static float value => (float)Generator.NextDouble();
    }
}
