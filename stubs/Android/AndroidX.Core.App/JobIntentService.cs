// Stands in for AndroidX Core's JobIntentService: EnqueueWork creates the service and runs OnHandleWork on a
// background thread, one work item after the other per service type (host hook JobIntentService.Work holds the
// tasks, so the host can wait for them).
using Android.Content;

namespace AndroidX.Core.App
{
    public abstract class JobIntentService : Android.App.Service
    {
        private static readonly Dictionary<Type, Task> _queues = new Dictionary<Type, Task>();

        protected JobIntentService() { }

        /// <summary>Host hook: the work enqueued so far (service type, job id, intent, task).</summary>
        public static List<(Type Service, int JobId, Intent Work, Task Task)> Work { get; } = new List<(Type, int, Intent, Task)>();

        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work)
        {
            var type = cls.Type;
            Task task;
            lock (_queues)
            {
                _queues.TryGetValue(type, out var previous);
                task = (previous ?? Task.CompletedTask).ContinueWith(_ =>
                {
                    var service = (JobIntentService)Activator.CreateInstance(type);
                    service.OnCreate();
                    try
                    {
                        service.OnHandleWork(work);
                    }
                    finally
                    {
                        service.OnDestroy();
                    }
                }, TaskScheduler.Default);
                _queues[type] = task;
            }
            lock (Work) Work.Add((type, jobId, work, task));
        }

        protected abstract void OnHandleWork(Intent intent);
    }
}
