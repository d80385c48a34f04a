// Stand-in for the Unity engine: Color and Gradient (colour keys and alpha keys, blend evaluation).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color blue => new Color(0, 0, 1, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color Lerp(Color x, Color y, float t) => LerpUnclamped(x, y, Mathf.Clamp01(t));
        public static Color LerpUnclamped(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        /// <summary>
        /// Only member-wise exact Equals is defined here. Unity's Color also has == and !=
        /// operators, which allow a small tolerance, and it has arithmetic operators.
        /// </summary>
        public bool Equals(Color o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public enum GradientMode { Blend, Fixed }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are plain public fields here, so edits to the arrays take effect at once. In
        /// Unity, colorKeys and alphaKeys are properties whose getters return copies.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public GradientMode mode;
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys != null && colorKeys.Length > 0)
            {
                Pick(Array.ConvertAll(colorKeys, k => k.time), time, out int i, out int j, out float f);
                c = Color.LerpUnclamped(colorKeys[i].color, colorKeys[j].color, f);
            }
            if (alphaKeys != null && alphaKeys.Length > 0)
            {
                Pick(Array.ConvertAll(alphaKeys, k => k.time), time, out int i, out int j, out float f);
                c.a = Mathf.LerpUnclamped(alphaKeys[i].alpha, alphaKeys[j].alpha, f);
            }
            else c.a = 1;
            return c;
        }
        // Keys are taken in time order; i and j bracket the time, f is the blend between them.
        void Pick(float[] times, float time, out int i, out int j, out float f)
        {
            int[] idx = new int[times.Length];
            for (int k = 0; k < idx.Length; k++) idx[k] = k;
            Array.Sort((float[])times.Clone(), idx);
            i = j = idx[0]; f = 0;
            if (time <= times[i]) return;
            i = j = idx[idx.Length - 1];
            if (time >= times[i]) return;
            for (int k = 0; k < idx.Length - 1; k++)
            {
                float t0 = times[idx[k]], t1 = times[idx[k + 1]];
                if (time >= t0 && time <= t1)
                {
                    i = idx[k]; j = idx[k + 1];
                    f = mode == GradientMode.Fixed ? 1 : (t1 > t0 ? (time - t0) / (t1 - t0) : 0);
                    return;
                }
            }
        }
    }
}
