/*
 * Sets up the app's Shell. It registers the page routes and the popups, then wires the app-wide
 * flows: MessagingCenter events from the welcome page, invitation deeplinks and the ReactiveUI
 * interactions for navigation, confirmations, toasts and date and time prompts. Each interaction
 * handler and the deeplink subscription is added to handlers. The welcome page handlers act only
 * when Container.AppShell is this shell, so a shell that has been replaced ignores them.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Acr.UserDialogs;
using bravirix.Common.Helpers;
using bravirix.Common.Managers;
using bravirix.Models.RestResponse;
using bravirix.Rest;
using bravirix.Rest.Api;
using bravirix.ViewModels.PagesViewModels;
using Splat;
using bravirix.ViewModels;
using bravirix.Views;
using ReactiveUI;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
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
        /// <summary>
        /// Collects every interaction registration and the deeplink subscription made in the
        /// constructor, each added through DisposeWith, so that disposing it ends them together.
        /// </summary>
        private readonly CompositeDisposable handlers = new CompositeDisposable();

        public AppShell()
        {
            InitializeComponent();

            // Routes must be registered before GoToAsync is asked for them.
            Routing.RegisterRoute(Routes.COURSE_DETAILS_PAGE, typeof(CourseDetailsPage));
            Routing.RegisterRoute(Routes.LESSONPAGE, typeof(LessonPage));
            Routing.RegisterRoute(Routes.EDITLESSONPAGE, typeof(EditLessonPage));
            // The factory runs each time the popup is requested, so the idiom is checked per
            // request. The cast gives both branches of the conditional the same type.
            RegisterPopup<LessonWidgetsPopupViewModel, BasePopupPage<LessonWidgetsPopupViewModel>>(page => page.ViewModel, () => DeviceInfo.Idiom == DeviceIdiom.Tablet ? new LessonWidgetsIpadViewPopup() : (BasePopupPage<LessonWidgetsPopupViewModel>)new LessonWidgetsPopup());
            RegisterPopup<ImageZoomPopupViewModel, ImageZoomPopup>(page => page.ViewModel);
            Routing.RegisterRoute(Routes.DIALOGS_PAGE, typeof(ListOfDialogsPage));
            Routing.RegisterRoute(Routes.MESSAGES_PAGE, typeof(ListOfMessagesPage));
            Routing.RegisterRoute(Routes.EDITCOURSE_PAGE, typeof(EditCoursePage));
            RegisterPopup<CourseStructurePopupViewModel, CourseStructurePopup>(page => page.ViewModel);

            Routing.RegisterRoute(Routes.PROFILE_DESIGN_PAGE, typeof(ProfileDesignPage));
            Routing.RegisterRoute(Routes.PROFILE_CUSTOM_DESIGN_PAGE, typeof(ProfileCustomDesignPage));
            RegisterPopup<EntryPopupViewModel, EntryPopup>(page => page.ViewModel);
            RegisterPopup<SetColorPageViewModel, SetColorPage>(page => page.ViewModel);

            Routing.RegisterRoute(Routes.MAILING_PAGE, typeof(MailingPage));
            Routing.RegisterRoute(Routes.SETTING_MAILING_PAGE, typeof(MailingSettingsPage));
            RegisterPopup<MailingPopupViewModel, MailingPopup>(page => page.ViewModel);

            Routing.RegisterRoute(Routes.FINANCIAL_INFO_PAGE_PHONE, typeof(FinancialInfoPageForPhone));
            Routing.RegisterRoute(Routes.FINANCIAL_INFO_PAGE_TABLET, typeof(FinancialInfoPageForTablet));
            Routing.RegisterRoute(Routes.WEBPAYMENT, typeof(WebViewForPayment));
            Routing.RegisterRoute(PaymentNavigation.COURSE_PAYMENT_PAGE, typeof(CoursePaymentPage));
            RegisterPopup<CoursePaymentPopupViewModel, CoursePaymentPopup>(page => page.ViewModel);

            Routing.RegisterRoute(Routes.CREATECOURSE_PAGE, typeof(CreateCoursePage));
            Routing.RegisterRoute(Routes.PHOTOEDITOR_PAGE_RECT, typeof(PhotoEditorCoursesPage));
            Routing.RegisterRoute(Routes.COURSE_WECLOME_PASS_PAGE, typeof(CourseWelcomePassPage));
            Routing.RegisterRoute(Routes.TEACHER_COURSES_PAGE, typeof(TeacherCoursesPage));
            Routing.RegisterRoute(Routes.COURSES_PAGE, typeof(CoursesPage));
            // Subscriptions are keyed by this shell as subscriber; each handler checks
            // Container.AppShell itself.
            MessagingCenter.Subscribe<CourseWelcomePassPageViewModel>(this, Strings.ToMyCourseEvent, sender => OpenWelcomeCourse(sender.CurrentCourseId));
            // The course id sent with the event is not used; the whole start page reloads.
            MessagingCenter.Subscribe<CourseWelcomePassPageViewModel, string>(this, Strings.CourseCompleteEvent, (sender, courseId) => ReloadStartPage());
            MessagingCenter.Subscribe<CourseWelcomePassPageViewModel>(this, Strings.EnableSideMenu, sender => ShowTabBar());
            // Only deeplinks that carry a course id are handled, and they are moved to the main
            // thread because JoinCourse navigates and may show alerts.
            Locator.Current.GetService<UserManager>().DeeplinkDataObservable
                .Where(link => !string.IsNullOrEmpty(link.CourseId))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(JoinCourse)
                .DisposeWith(handlers);

            // The shared alert, action and error handlers are added to the same handlers
            // collection.
            AlertHandler.RegisterAlertHandler(this, handlers);
            ActionHandler.RegisterActionHandler(this, handlers);
            ErrorHandler.RegisterErrorHandler(this, handlers);

            // The output is the new current page's view model when that page implements IViewFor
            // and its view model is a BaseViewModel, and otherwise null.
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
                // The task waiting for the close is created before the push, so a close that
                // happens while or right after the popup is shown is not missed; Take(1) ends it
                // at the first value.
                var closed = popup.ViewModel.CloseCommand.Take(1).ToTask();
                await PopupNavigation.Instance.PushAsync(popup);
                // Only a close value that is the bool true gives true; false or any other value
                // gives false.
                interaction.SetOutput(await closed is bool ok && ok);
            }).DisposeWith(handlers);

            Interactions.Messages.RegisterHandler(interaction =>
            {
                // The toast is only started, not awaited, so the output is set at once.
                UserDialogs.Instance.Toast(interaction.Input);
                interaction.SetOutput(Unit.Default);
            }).DisposeWith(handlers);

            Interactions.DatePicker.RegisterHandler(async interaction =>
            {
                // The prompt's result is passed back as it is, whether it was confirmed or
                // cancelled.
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
        /// An invitation link while signed in: the request to join goes to the server, then the
        /// course's welcome page opens; a refusal shows the server's text.
        /// </summary>
        private async void JoinCourse(DeeplinkData link)
        {
            try
            {
                // A link without a password sends an empty string instead.
                var response = await Locator.Current.GetService<IApiService>().RequestAsync<Course>(() => Locator.Current.GetService<ICoursesApi>().SendRequest(link.CourseId, link.Password ?? string.Empty));
                if (response.IsSuccess)
                {
                    // The course id travels to the welcome page as the course_id query parameter.
                    await GoToAsync($"{Routes.COURSE_WECLOME_PASS_PAGE}?course_id={link.CourseId}");
                }
                else
                {
                    await Interactions.Alerts.Handle(new AlertArgs("Common_Error".TryTranslate(), response.Error));
                }
            }
            catch (Exception ex)
            {
                // Because this method is async void, an exception escaping it could not be
                // observed by any caller, so every failure ends here as an alert with the
                // exception's message.
                await Interactions.Alerts.Handle(new AlertArgs("Common_Error".TryTranslate(), ex.Message));
            }
        }

        /// <summary>
        /// The welcome page's card leads to the course's contents, in the welcome page's place.
        /// </summary>
        private async void OpenWelcomeCourse(string courseId)
        {
            // Messages meant for a replaced shell are dropped.
            if (Container.AppShell != this)
            {
                return;
            }
            // The path starts with Routes.BACK and then names the course details page, with the id
            // in the query.
            await GoToAsync($"{Routes.BACK}/{Routes.COURSE_DETAILS_PAGE}?course_id={courseId}");
        }

        /// <summary>
        /// A course joined: the start page shows it among the user's courses.
        /// </summary>
        private void ReloadStartPage()
        {
            if (Container.AppShell != this)
            {
                return;
            }
            // Searches every tab's sections for the one routed as COURSESTART_PAGE; if any step
            // yields null, nothing is reloaded.
            var startSection = Items.SelectMany(item => item.Items).FirstOrDefault(section => section.Route == Routes.COURSESTART_PAGE);
            // The page comes from the section's current content. ReloadContentCommand is executed
            // with false, and the result is subscribed to, because a ReactiveUI command's Execute
            // observable does nothing until it is subscribed.
            var startPage = (startSection?.CurrentItem as IShellContentController)?.Page as IViewFor;
            (startPage?.ViewModel as CoursesStartPageViewModel)?.ReloadContentCommand.Execute(false).Subscribe();
        }

        /// <summary>
        /// The welcome page hides the tab bar until its animation is over.
        /// </summary>
        private void ShowTabBar()
        {
            // CurrentPage can be null, for example before any page has been shown, and then the
            // tab bar is left as it is.
            if (Container.AppShell == this && CurrentPage != null)
            {
                SetTabBarIsVisible(CurrentPage, true);
            }
        }

        /// <summary>
        /// Opens the popup page of a view model type for Interactions.Popup: the caller configures
        /// the new view model before the popup is shown.
        /// </summary>
        private void RegisterPopup<TViewModel, TPage>(Func<TPage, TViewModel> viewModelOf, Func<TPage> create = null) where TPage : Rg.Plugins.Popup.Pages.PopupPage, new()
        {
            // There is one handler per view model type. Input is an optional action that
            // configures the new view model before the push.
            Interactions.Popup<TViewModel>.Interaction.RegisterHandler(async interaction =>
            {
                // A factory, when one is given, picks the page, for example by device idiom;
                // otherwise a parameterless TPage is created.
                var page = create != null ? create() : new TPage();
                interaction.Input?.Invoke(viewModelOf(page));
                await PopupNavigation.Instance.PushAsync(page);
                // The output is set once the popup has been pushed, not when it closes.
                interaction.SetOutput(Unit.Default);
            }).DisposeWith(handlers);
        }
    }
}
