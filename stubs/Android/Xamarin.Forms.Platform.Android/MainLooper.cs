// Stand-in for the Android main looper under Xamarin.Forms: one main thread whose queue the
// host pumps. Posts from any thread, timers and await continuations all run on it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainLooper
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static int pendingTimers;

        public static int ThreadId { get; private set; } = -1;

        public static SynchronizationContext Context { get; } = new LooperContext();

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == ThreadId;

        /// <summary>
        /// Makes the calling thread the main thread.
        /// </summary>
        public static void Attach()
        {
            ThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        public static void Post(Action action)
        {
            queue.Add(action);
        }

        public static void PostDelayed(TimeSpan delay, Action action)
        {
            Interlocked.Increment(ref pendingTimers);
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                Post(action);
                Interlocked.Decrement(ref pendingTimers);
            }, null, delay, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs queued work on the calling (main) thread until the condition holds or the time is
        /// up; returns whether the condition held.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                var left = timeout - watch.Elapsed;
                if (left <= TimeSpan.Zero)
                {
                    return false;
                }
                if (queue.TryTake(out var action, left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50)))
                {
                    Run(action);
                }
            }
            return true;
        }

        /// <summary>
        /// Runs queued work until the queue has stayed empty for the quiet time (work in flight on
        /// other threads, such as a server call, posts back within it), or the timeout passes.
        /// </summary>
        public static void RunUntilIdle(TimeSpan quiet, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            var idle = Stopwatch.StartNew();
            while (watch.Elapsed < timeout && idle.Elapsed < quiet)
            {
                if (queue.TryTake(out var action, TimeSpan.FromMilliseconds(10)))
                {
                    Run(action);
                    idle.Restart();
                }
                else if (Network.InFlight > 0)
                {
                    // A request on the wire is work in progress: its answer comes back here.
                    idle.Restart();
                }
            }
        }

        public static void RunFor(TimeSpan time)
        {
            RunUntil(() => false, time);
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"main thread: {e}");
            }
        }

        class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainLooper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    MainLooper.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
