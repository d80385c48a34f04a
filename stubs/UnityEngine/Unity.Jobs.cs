// Stand-in for the Unity.Jobs package: IJob, JobHandle and Schedule (Execute runs on the calling thread).
namespace Unity.Jobs
{
    public interface IJob { void Execute(); }

    public struct JobHandle
    {
        public bool IsCompleted => true;
        public void Complete() { }
        public static void ScheduleBatchedJobs() { }
    }

    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T job, JobHandle dependsOn = default) where T : struct, IJob { job.Execute(); return default; }
        public static void Run<T>(this T job) where T : struct, IJob => job.Execute();
    }
}
