// Stand-in for the Unity.Burst package: the BurstCompile attribute (code runs as plain .NET).
namespace Unity.Burst
{
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Method | System.AttributeTargets.Assembly)]
    public class BurstCompileAttribute : System.Attribute
    {
        public BurstCompileAttribute() { }
    }
}
