/*
 * Offers three ways to answer the shared Errors interaction with an alert on the given page, each
 * removed when the CompositeDisposable is disposed. Only the retry variant lets the user choose;
 * the other two always answer Abort.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Xamarin.Forms;

namespace bravirix.Common.Helpers {
    public static class ErrorHandler {
        public static void RegisterErrorHandlerWithRetry(Page page, CompositeDisposable disposable) {
            Interactions.Errors.RegisterHandler(async interaction => {
                var retry = await page.DisplayAlert("Упс!", "Видно, что-то произошло. Повторить?", "Да", "Нет");
                // DisplayAlert returns true for the accept button, so the first label maps to
                // Retry and the second to Abort.
                interaction.SetOutput(retry ? ErrorRecoveryOption.Retry : ErrorRecoveryOption.Abort);
            }
            ).DisposeWith(disposable);
        }

        public static void RegisterErrorHandler(Page page, CompositeDisposable disposable) =>
            Interactions.Errors.RegisterHandler(async interaction => {
                await page.DisplayAlert("Упс!", "Видно, что-то произошло.", "Хм");
                interaction.SetOutput(ErrorRecoveryOption.Abort);
            }
            ).DisposeWith(disposable);

        public static void RegisterErrorHandler(Page page, CompositeDisposable disposable, string message) =>
            Interactions.Errors.RegisterHandler(async interaction => {
                // A null message shows an empty body instead.
                await page.DisplayAlert("Упс!", message ?? "", "OK");
                interaction.SetOutput(ErrorRecoveryOption.Abort);
            }
            ).DisposeWith(disposable);
    }
}
