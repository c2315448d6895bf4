using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Acr.UserDialogs;
using bravirix.Common.Helpers;
using bravirix.ViewModels;
using bravirix.Views;
using ReactiveUI;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix
{
    /// <summary>
    /// The app's Shell: the sign-in page, the tabs, the routes of the other pages, and the
    /// handlers of the shared interactions.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        private readonly CompositeDisposable handlers = new CompositeDisposable();

        public AppShell()
        {
            InitializeComponent();

            AlertHandler.RegisterAlertHandler(this, handlers);
            ActionHandler.RegisterActionHandler(this, handlers);
            ErrorHandler.RegisterErrorHandler(this, handlers);

            Interactions.Navigate.RegisterHandler(async interaction =>
            {
                await GoToAsync(interaction.Input);
                interaction.SetOutput((CurrentPage as IViewFor)?.ViewModel as BaseViewModel);
            }).DisposeWith(handlers);

            Interactions.Confirms.RegisterHandler(async interaction =>
            {
                var popup = new ConfirmPopup();
                popup.ViewModel.Title = interaction.Input.Title;
                popup.ViewModel.Body = interaction.Input.Body;
                popup.ViewModel.Ok = interaction.Input.Ok;
                popup.ViewModel.Cancel = interaction.Input.Cancel;
                var closed = popup.ViewModel.CloseCommand.Take(1).ToTask();
                await PopupNavigation.Instance.PushAsync(popup);
                interaction.SetOutput(await closed is bool ok && ok);
            }).DisposeWith(handlers);

            Interactions.Messages.RegisterHandler(interaction =>
            {
                UserDialogs.Instance.Toast(interaction.Input);
                interaction.SetOutput(Unit.Default);
            }).DisposeWith(handlers);

            Interactions.DatePicker.RegisterHandler(async interaction =>
            {
                interaction.SetOutput(await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig
                {
                    Title = interaction.Input.Title,
                    SelectedDate = interaction.Input.Date,
                    OkText = interaction.Input.Ok,
                    CancelText = interaction.Input.Cancel
                }));
            }).DisposeWith(handlers);

            Interactions.TimePicker.RegisterHandler(async interaction =>
            {
                interaction.SetOutput(await UserDialogs.Instance.TimePromptAsync(new TimePromptConfig
                {
                    Title = interaction.Input.Title,
                    SelectedTime = interaction.Input.Time,
                    OkText = interaction.Input.Ok,
                    CancelText = interaction.Input.Cancel
                }));
            }).DisposeWith(handlers);
        }

        /// <summary>
        /// Opens the popup page of a view model type for Interactions.Popup: the caller configures
        /// the new view model before the popup is shown.
        /// </summary>
        private void RegisterPopup<TViewModel, TPage>(Func<TPage, TViewModel> viewModelOf) where TPage : Rg.Plugins.Popup.Pages.PopupPage, new()
        {
            Interactions.Popup<TViewModel>.Interaction.RegisterHandler(async interaction =>
            {
                var page = new TPage();
                interaction.Input?.Invoke(viewModelOf(page));
                await PopupNavigation.Instance.PushAsync(page);
                interaction.SetOutput(Unit.Default);
            }).DisposeWith(handlers);
        }
    }
}
