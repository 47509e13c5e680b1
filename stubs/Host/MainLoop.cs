// Stand-in for Android's UI thread: one queue of work run on the main thread, so that await in the
// pages resumes there; it counts the async-void handlers still running, to tell when the app is idle.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Valrevex.Droid
{
    class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int running;

        public Thread Thread { get; } = Thread.CurrentThread;

        public bool Idle => running == 0 && queue.Count == 0;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted() => Interlocked.Decrement(ref running);

        public override SynchronizationContext CreateCopy() => this;

        // Runs one piece of work, waiting for it up to the given time; an exception that the app
        // leaves unhandled is shown, as Android would report a crash.
        public bool RunOne(TimeSpan wait)
        {
            if (!queue.TryTake(out var work, wait))
                return false;
            try
            {
                work();
            }
            catch (Exception e)
            {
                Console.WriteLine("Unhandled exception: " + e);
            }
            return true;
        }
    }
}
