/*
 * Registers on the shared Alerts interaction a handler that shows the AlertArgs title and body in
 * a one-button alert on the page. The handler is removed when the given CompositeDisposable is
 * disposed.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Xamarin.Forms;

namespace bravirix.Common.Helpers
{
    public static class AlertHandler
    {
        public static void RegisterAlertHandler(Page page, CompositeDisposable disposable)
        {
            Interactions.Alerts.RegisterHandler(async interaction =>
                {
                    var option = interaction.Input;
                    await page
                        .DisplayAlert(option.Title, option.Body, "OK");

                    // The alert has only one button, so once it closes the answer is always true.
                    interaction.SetOutput(true);
                })
                .DisposeWith(disposable);
        }
    }

    public class AlertArgs
    {
        public AlertArgs(string title, string body)
        {
            Title = title;
            Body = body;
        }

        public string Title { get; set; }
        public string Body { get; set; }
    }
}
