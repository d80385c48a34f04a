// Stand-in for the Unity.Jobs package: IJob, JobHandle and Schedule (Execute runs on the calling thread).
namespace Unity.Jobs
{
    public interface IJob { void Execute(); }

    public struct JobHandle
    {
        public void Complete() { }
    }

    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T job, JobHandle dependsOn = default) where T : struct, IJob { job.Execute(); return default; }
    }
}
