// Stand-in for the Unity engine: UnityEngine.Random (xorshift128 generator, seeded by InitState).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint a, b, c, d;
        static Random() { InitState(Environment.TickCount); }
        public static void InitState(int seed)
        {
            a = (uint)seed; b = a * 1812433253u + 1; c = b * 1812433253u + 1; d = c * 1812433253u + 1;
        }
        static uint Next()
        {
            uint t = a ^ (a << 11);
            a = b; b = c; c = d;
            return d = d ^ (d >> 19) ^ t ^ (t >> 8);
        }
        // 0..1 inclusive, as in the engine.
        public static float value => (Next() & 0x7FFFFF) / 8388607f;
        public static float Range(float min, float max) => min + (max - min) * value;
        // max is exclusive; equal bounds give min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + Next() % (uint)((long)max - min));
            return (int)(min - Next() % (uint)((long)min - max));
        }
        public static Vector2 insideUnitCircle
        {
            get { float r = MathF.Sqrt(value), t = value * 2f * MathF.PI; return new Vector2(r * MathF.Cos(t), r * MathF.Sin(t)); }
        }
        public static Vector3 onUnitSphere
        {
            get { float z = Range(-1f, 1f), t = value * 2f * MathF.PI, r = MathF.Sqrt(1f - z * z); return new Vector3(r * MathF.Cos(t), r * MathF.Sin(t), z); }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt(value);
    }
}
