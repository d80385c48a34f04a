// Stand-in for the Unity.Mathematics package: the math functions src calls.
#pragma warning disable CS8981
namespace Unity.Mathematics
{
    public static class math
    {
        public static float round(float x) => System.MathF.Round(x);
        public static float lerp(float x, float y, float s) => x + s * (y - x);
    }
}
