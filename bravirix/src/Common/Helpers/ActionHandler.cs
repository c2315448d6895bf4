/*
 * Connects the shared Actions interaction to a Xamarin.Forms action sheet on a given page. A
 * caller passes an ActionSheetArgs, the registered handler shows the sheet, and the handler hands
 * back the text of the tapped button as the interaction's output. Each handler is tied to the
 * caller's CompositeDisposable, so disposing it detaches the page.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Xamarin.Forms;

namespace bravirix.Common.Helpers
{
    public static class ActionHandler
    {
        public static void RegisterActionHandler(Page page, CompositeDisposable disposable)
        {
            Interactions.Actions.RegisterHandler(async interaction =>
            {
                var option = interaction.Input;
                var result = await page
                    .DisplayActionSheet(option.Title, option.Cancel, null, option.Options);

                interaction.SetOutput(result);
            })
            .DisposeWith(disposable);
        }

        /// <summary>
        /// Works the same as RegisterActionHandler but also passes a destructive-button label,
        /// which the sheet shows apart from the ordinary options; the other method passes null
        /// there, so it shows no such button.
        /// </summary>
        public static void RegisterActionHandlerWithDestroy(Page page, string destroy, CompositeDisposable disposable)
        {
            Interactions.Actions.RegisterHandler(async interaction =>
            {
                var option = interaction.Input;
                var result = await page.DisplayActionSheet(option.Title, option.Cancel, destroy, option.Options);
                interaction.SetOutput(result);
            })
            .DisposeWith(disposable);
        }
    }

    public class ActionSheetArgs
    {
        public ActionSheetArgs(string title, string[] options, string cancel = "Отмена")
        {
            Title = title;
            Options = options;
            Cancel = cancel;
        }

        public string Title { get; set; }
        public string Cancel { get; set; }
        public string[] Options { get; set; }
    }
}
