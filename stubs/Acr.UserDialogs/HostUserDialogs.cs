// Stand-in for the Acr.UserDialogs package: only the members this app calls.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Dialogs answered by the host program: a toast raises ToastShown; a prompt asks DatePrompt or
    /// TimePrompt, which the host sets to show the prompt and to answer it with the user's choice.
    /// A prompt with no handler, or cancelled through its token, returns Ok = false with the value
    /// it was opened with.
    /// </summary>
    public class HostUserDialogs : IUserDialogs
    {
        public event EventHandler<ToastShownEventArgs> ToastShown;

        public Func<DatePromptConfig, Task<DatePromptResult>> DatePrompt { get; set; }

        public Func<TimePromptConfig, Task<TimePromptResult>> TimePrompt { get; set; }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            var toast = new ToastShownEventArgs(title, dismissTimer ?? TimeSpan.FromSeconds(3));
            ToastShown?.Invoke(this, toast);
            return toast;
        }

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
        {
            var cancelled = new DatePromptResult(false, config.SelectedDate ?? DateTime.Today);
            return AskAsync(DatePrompt, config, cancelled, cancelToken);
        }

        public Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null)
        {
            return DatePromptAsync(new DatePromptConfig { Title = title, SelectedDate = selectedDate }, cancelToken);
        }

        public Task<TimePromptResult> TimePromptAsync(TimePromptConfig config, CancellationToken? cancelToken = null)
        {
            var cancelled = new TimePromptResult(false, config.SelectedTime ?? DateTime.Now.TimeOfDay);
            return AskAsync(TimePrompt, config, cancelled, cancelToken);
        }

        public Task<TimePromptResult> TimePromptAsync(string title = null, TimeSpan? selectedTime = null, CancellationToken? cancelToken = null)
        {
            return TimePromptAsync(new TimePromptConfig { Title = title, SelectedTime = selectedTime }, cancelToken);
        }

        private static async Task<TResult> AskAsync<TConfig, TResult>(Func<TConfig, Task<TResult>> handler, TConfig config, TResult cancelled, CancellationToken? cancelToken)
        {
            var token = cancelToken ?? CancellationToken.None;
            if (handler == null || token.IsCancellationRequested)
            {
                return cancelled;
            }

            var answer = handler(config);
            var whenCancelled = Task.Delay(Timeout.Infinite, token);
            var first = await Task.WhenAny(answer, whenCancelled);
            return first == answer ? await answer : cancelled;
        }
    }

    /// <summary>
    /// A toast that the host shows; IsDismissed turns true when the app disposes it.
    /// </summary>
    public class ToastShownEventArgs : EventArgs, IDisposable
    {
        public ToastShownEventArgs(string message, TimeSpan duration)
        {
            Message = message;
            Duration = duration;
        }

        public string Message { get; }

        public TimeSpan Duration { get; }

        public bool IsDismissed { get; private set; }

        public void Dispose()
        {
            IsDismissed = true;
        }
    }
}
