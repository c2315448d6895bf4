// Stand-in for the Xamarin.Essentials package: only the members this app calls, plus host hooks.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Work already on the main thread runs at once; other work goes to Dispatcher, else to
    /// Xamarin.Forms' Device.BeginInvokeOnMainThread, else (Forms not started) runs inline.
    /// </summary>
    public static class MainThread
    {
        /// <summary>
        /// Host hook: queues an action on the main thread.
        /// </summary>
        public static Action<Action> Dispatcher { get; set; }

        /// <summary>
        /// Host hook: tells whether the calling thread is the main thread.
        /// </summary>
        public static Func<bool> IsMainThreadProbe { get; set; }

        public static bool IsMainThread
        {
            get
            {
                var probe = IsMainThreadProbe;
                if (probe != null)
                {
                    return probe();
                }

                try
                {
                    return !Device.IsInvokeRequired;
                }
                catch (InvalidOperationException)
                {
                    return true;
                }
            }
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (IsMainThread)
            {
                action();
                return;
            }

            var dispatcher = Dispatcher;
            if (dispatcher != null)
            {
                dispatcher(action);
                return;
            }

            try
            {
                Device.BeginInvokeOnMainThread(action);
            }
            catch (InvalidOperationException)
            {
                action();
            }
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync(() =>
            {
                action();
                return Task.CompletedTask;
            });
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            if (funcTask == null)
            {
                throw new ArgumentNullException(nameof(funcTask));
            }

            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await funcTask();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }
}
