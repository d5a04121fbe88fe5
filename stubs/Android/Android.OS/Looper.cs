// Stands in for Android's main looper: one thread (the host's) runs the queued work of the UI in order.
// Host hooks: Looper.PrepareMainLooper() on the UI thread, then Looper.Loop() (until Looper.MainLooper.Quit()) or
// Looper.RunUntilIdle(quiet) to run what is queued. Application.SynchronizationContext posts to it.
using System.Collections.Concurrent;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private volatile bool _quit;

        private Looper()
        {
            SynchronizationContext = new LooperSynchronizationContext(this);
        }

        public static Looper MainLooper { get; } = new Looper();

        public Thread Thread { get; private set; }

        internal SynchronizationContext SynchronizationContext { get; }

        public bool IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

        /// <summary>Makes the calling thread the UI thread: its SynchronizationContext posts to the main looper.</summary>
        public static void PrepareMainLooper()
        {
            MainLooper.Thread = System.Threading.Thread.CurrentThread;
            System.Threading.SynchronizationContext.SetSynchronizationContext(MainLooper.SynchronizationContext);
        }

        /// <summary>Runs queued work on the UI thread until Quit.</summary>
        public static void Loop()
        {
            var looper = MainLooper;
            while (!looper._quit)
            {
                if (looper._queue.TryTake(out var item, 100)) looper.Run(item);
            }
        }

        /// <summary>Runs queued work until nothing has been queued for <paramref name="quiet"/>.</summary>
        public static void RunUntilIdle(TimeSpan quiet)
        {
            var looper = MainLooper;
            while (looper._queue.TryTake(out var item, quiet)) looper.Run(item);
        }

        public void Quit() { _quit = true; }

        internal void Post(SendOrPostCallback callback, object state) => _queue.Add((callback, state));

        private void Run((SendOrPostCallback Callback, object State) item)
        {
            try
            {
                item.Callback(item.State);
            }
            catch (Exception ex)
            {
                if (!Android.Runtime.AndroidEnvironment.RaiseUnhandledException(ex)) throw;
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper) { _looper = looper; }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(d, state);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                Exception error = null;
                _looper.Post(_ =>
                {
                    try { d(state); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
                if (error != null) throw error;
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
