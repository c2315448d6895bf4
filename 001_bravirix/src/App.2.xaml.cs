using Acr.UserDialogs;
using bravirix.Base;
using bravirix.Services.Interfaces.Authorization;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views;
using bravirix.Views.Pages.Account.DataPersonalPages;
using bravirix.Views.Pages.Account.DataPersonalPages.DataPages;
using bravirix.Views.Pages.Account.DataPersonalPages.SocialNetworksPages;
using bravirix.Views.Pages.AppStartPages;
using bravirix.Views.Pages.Calendar;
using bravirix.Views.Pages.Courses;
using bravirix.Views.Pages.Messenger;
using bravirix.Views.Pages.Payment;
using bravirix.Views.Pages.Search;
using Rg.Plugins.Popup.Services;
using System;
using Ascetic.UI.Popups;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix
{
    public partial class App : Application
    {
        public static HubConnectionViewModel HubConnection { get; private set; }

        public static bool ErrorMessageWasShow { get; set; }

        public static Learner CurrentLearner { get; set; }
        public static Teacher CurrentTeacher { get; set; }
        public static School CurrentSchool { get; set; }

        public static bool IsStudent { get; set; }

        public App()
        {
            InitializeComponent();
            RoutesRegistration();
            MainPage = new Views.Pages.AppStartPages.RootPage();
        }

        protected override void OnStart()
        {
            AppCenterInitialize();
            StartErrorsManager();
            HubConnection = new HubConnectionViewModel();
        }

        void RoutesRegistration()
        {
            Xamarin.Forms.Routing.RegisterRoute("OnBoardingPage", typeof(OnBoardingPage));
            Xamarin.Forms.Routing.RegisterRoute("LocationPage", typeof(LocationPage));
            Xamarin.Forms.Routing.RegisterRoute("LocationPage/ChangeCityPage", typeof(ChangeCityPage));
            Xamarin.Forms.Routing.RegisterRoute("MapPage", typeof(MapPage));
            Xamarin.Forms.Routing.RegisterRoute("LoginPage", typeof(LoginPage));
            Xamarin.Forms.Routing.RegisterRoute("LoginPage/RegisterPage", typeof(RegisterPage));
            Xamarin.Forms.Routing.RegisterRoute("LoginPage/RegisterPage/PhoneUsedPage", typeof(PhoneUsedPage));
            Xamarin.Forms.Routing.RegisterRoute("LoginPage/ConfirmCodePage", typeof(ConfirmCodePage));
            Xamarin.Forms.Routing.RegisterRoute("LoginPage/ConfirmCodePage/RegisterPage", typeof(RegisterPage));
            Xamarin.Forms.Routing.RegisterRoute("LoginPage/ResetPasswordPage", typeof(ResetPasswordPage));
            Xamarin.Forms.Routing.RegisterRoute("LoginPage/ResetPasswordPage/ConfirmCodePage/CreateNewPasswordPage", typeof(CreateNewPasswordPage));
            Xamarin.Forms.Routing.RegisterRoute("TeacherSchool", typeof(TeacherSchool));


            Xamarin.Forms.Routing.RegisterRoute("SelectCoursesForOnboardPage", typeof(SelectCoursesForOnboardPage));
            Xamarin.Forms.Routing.RegisterRoute("SelectSchoolPage", typeof(SelectSchoolPage));
            Xamarin.Forms.Routing.RegisterRoute("SelectTeacherPage", typeof(SelectTeacherPage));
            Xamarin.Forms.Routing.RegisterRoute("SelectedSuccessfullyPage", typeof(SelectedSuccessfullyPage));
            Xamarin.Forms.Routing.RegisterRoute("SearchPage", typeof(SearchPage));
            Xamarin.Forms.Routing.RegisterRoute("CoursePage", typeof(CoursePage));
            Xamarin.Forms.Routing.RegisterRoute("ProPopupDetailsPage", typeof(ProPopupDetailsPage));
            Xamarin.Forms.Routing.RegisterRoute("ProVersionPage", typeof(ProVersionPage));
            Xamarin.Forms.Routing.RegisterRoute("PointsPage", typeof(PointsPage));
            Xamarin.Forms.Routing.RegisterRoute("PointsExchangePage", typeof(PointsExchangePage));
            Xamarin.Forms.Routing.RegisterRoute("RankPage", typeof(RankPage));
            Xamarin.Forms.Routing.RegisterRoute("CertificatesPage", typeof(CertificatesPage));
            Xamarin.Forms.Routing.RegisterRoute("CertificatePage", typeof(CertificatePage));
            Xamarin.Forms.Routing.RegisterRoute("PaymentHistoryPage", typeof(PaymentHistoryPage));
            Xamarin.Forms.Routing.RegisterRoute("PaymentHistoryDetailsPage", typeof(PaymentHistoryDetailsPage));
            Xamarin.Forms.Routing.RegisterRoute("PlusesAndMinusesPage", typeof(PlusesAndMinusesPage));
            Xamarin.Forms.Routing.RegisterRoute("FullPointsHistoryPage", typeof(FullPointsHistoryPage));

            Routing.RegisterRoute("ConstructorSelect", typeof(TeacherSchool));
            Routing.RegisterRoute("ConstructorPage", typeof(ConstructorPage));

            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage", typeof(TestingCenterSettingsPage));
            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage/TestingSubjectsPage", typeof(TestingSubjectsPage));
            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage/ChangeCityPage", typeof(ChangeCityPage));
            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage/ChangeCityPage/TestingCenterMapPage", typeof(TestingCenterMapPage));
            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage/ChangeCityPage/TestingCenterMapPage/TestingCenterProfilePage", typeof(TestingCenterProfilePage));
            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage/TestingSubjectsPage/CreateTestingSubjectsPage", typeof(CreateTestingSubjectsPage));
            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage/TestingSubjectsPage/TestingCenterProgramsPage", typeof(TestingCenterProgramsPage));
            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage/TestingCenterAvailabilityPage", typeof(TestingCenterAvailabilityPage));
            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage/TestingCenterAvailabilityPage/TestingCenterProgramsPage/PreviewSubjectPage", typeof(PreviewSubjectPage));
            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage/TestingCenterAvailabilityPage/TestingCenterProgramsPage/TestingPage", typeof(TestingPage));
            Routing.RegisterRoute("TestingCenterPage/TestingCenterSettingsPage/TestingCenterAvailabilityPage/TestingCenterProgramsPage/TestingPage/IntermediateResultsPage", typeof(IntermediateResultsPage));
            Routing.RegisterRoute("BasketPage/SearchPage/RatingPage", typeof(RatingPage));
            
            #region SettingsPage

            Routing.RegisterRoute("CitySchoolGroupsPage", typeof(CitySchoolGroupsPage));
            Routing.RegisterRoute("GroupInfoPage", typeof(GroupInfoPage));
            Routing.RegisterRoute("CreateGroupPage", typeof(CreateGroupPage));
            Routing.RegisterRoute("CreateGroupPage/ShowCoursesPage", typeof(ShowCoursesPage));
            Routing.RegisterRoute("EditGroupPage", typeof(EditGroupPage));
            Routing.RegisterRoute("AddGroupStudentsPage", typeof(AddGroupStudentsPage));
            Routing.RegisterRoute("GroupInfoPage/StanPage", typeof(StanPage));
            Routing.RegisterRoute("GroupInfoPage/StanPage/WaterfallPage", typeof(WaterfallPage));
            Routing.RegisterRoute("GroupInfoPage/StanPage/FlystingPage", typeof(FlystingPage));
            Routing.RegisterRoute("GroupInfoPage/StanPage/TestsPage", typeof(TestsPage));
            Routing.RegisterRoute("GroupInfoPage/StanPage/DictationPage", typeof(DictationPage));
            Routing.RegisterRoute("GroupInfoPage/StanPage/DiscountsPage", typeof(DiscountsPage));

            Routing.RegisterRoute("ListOfGroupsPage", typeof(ListOfGroupsPage));
            Routing.RegisterRoute("MyGroupInfoPage", typeof(MyGroupInfoPage));
            Routing.RegisterRoute("ListOfMessagesPage", typeof(ListOfMessagesPage));
            Routing.RegisterRoute("AllGroupsPage", typeof(AllGroupsPage));
            Routing.RegisterRoute("ListOfMessagesPage/MessengerPage", typeof(MessengerPage));
            Routing.RegisterRoute("ListOfMessagesPage/MessengerPage/MessengerScheduleLessonsPage", typeof(MessengerScheduleLessonsPage));
            Routing.RegisterRoute("ListOfMessagesPage/MessengerPage/MessengerLessonsPage", typeof(MessengerLessonsPage));
            Routing.RegisterRoute("ListOfMessagesPage/MessengerPage/MessengerStudentPage", typeof(MessengerStudentPage));
            Routing.RegisterRoute("ListOfMessagesPage/MessengerPage/MessengerMainPointsPage", typeof(MessengerMainPointsPage));
            Routing.RegisterRoute("ListOfMessagesPage/MessengerPage/MessengerChosenPointsPage", typeof(MessengerChosenPointsPage));

            Routing.RegisterRoute("StudentResultsPage", typeof(StudentResultsPage));
            Routing.RegisterRoute("StudentResultsPage/ConstructorResultsPage", typeof(Ascetic.UI.ConstructorResultsPage));
            Routing.RegisterRoute("StudentResultsPage/ConstructorResultsPage/ConstructorAnswersPage", typeof(Ascetic.UI.ConstructorAnswersPage));

            Routing.RegisterRoute("SecureSettingsPage", typeof(SecureSettingsPage));
            Routing.RegisterRoute("SecureSettingsPage/NotificationPage", typeof(NotificationPage));
            Routing.RegisterRoute("SecureSettingsPage/NotificationPage/NotificationSettingPage", typeof(NotificationSettingPage));
            Routing.RegisterRoute("SecureSettingsPage/LanguagesPage", typeof(LanguagesPage));
            Routing.RegisterRoute("SecureSettingsPage/ClearDataPopupPage", typeof(ClearDataPopupPage));
            Routing.RegisterRoute("SecureSettingsPage/InformationPage", typeof(InformationPage));
            Routing.RegisterRoute("SecureSettingsPage/SupportPage", typeof(SupportPage));
            #endregion

            #region IqK
            Routing.RegisterRoute("IqkPage/SearchPage/RatingPage", typeof(RatingPage));
            Routing.RegisterRoute("IqkPage/IqkLocationPage", typeof(IqkLocationPage));
            Routing.RegisterRoute("IqkPage/ListOfGroupsPage", typeof(ListOfGroupsPage));
            Routing.RegisterRoute("IqkPage/IqkLocationPage/MapPage", typeof(MapPage));
            Routing.RegisterRoute("IqkPage/IqkLocationPage/SubjectPage", typeof(SubjectPage));
            Routing.RegisterRoute("IqkPage/IqkLocationPage/SubjectPage/ProgramPage", typeof(ProgramPage));
            Routing.RegisterRoute("IqkPage/IqkLocationPage/SubjectPage/ProgramPage/IqkPage", typeof(IqkPage));
            Routing.RegisterRoute("IqkPage/IqkLocationPage/SubjectPage/ProgramPage/IqkPage/IntermediateResultsPage", typeof(IntermediateResultsPage));
            #endregion

            #region AccountPage
            Routing.RegisterRoute("AccountPage/DataPersonalPage", typeof(DataPersonalPage));
            Routing.RegisterRoute("AccountPage/DataPersonalPage/SocialNetworksPage", typeof(SocialNetworksPage));
            Routing.RegisterRoute("AccountPage/DataPersonalPage/AboutMePage", typeof(AboutMePage));
            Routing.RegisterRoute("AccountPage/DataPersonalPage/CompanyPage", typeof(CompanyPage));
            Routing.RegisterRoute("AccountPage/DataPersonalPage/CityPage", typeof(CityPage));
            Routing.RegisterRoute("AccountPage/EditOrderPage", typeof(EditOrderPage));
            #endregion

            #region BasketPage
            Routing.RegisterRoute("BasketPage/SearchPage", typeof(SearchPage));
            Routing.RegisterRoute("BasketPage/TeacherSchool", typeof(TeacherSchool));
            Routing.RegisterRoute("BasketPage/CoursePage", typeof(CoursePage));
            Routing.RegisterRoute("BasketPage/PaymentPage", typeof(PaymentPage));
            Routing.RegisterRoute("BasketPage/ProPopupDetailsPage", typeof(ProPopupDetailsPage));
            Routing.RegisterRoute("BasketPage/ProVersionPage", typeof(ProVersionPage));
            #endregion

            #region CalendarPage
            Routing.RegisterRoute("CalendarPage/LessonPage/LessonPage/GroupInfoPage", typeof(GroupInfoPage));
            Routing.RegisterRoute("CalendarPage/LessonPage/LessonPage", typeof(LessonPage));

            Routing.RegisterRoute("CalendarPage/TeacherCalendarTimeSelectPage", typeof(TeacherCalendarTimeSelectPage));
            Routing.RegisterRoute("CalendarPage/TeacherCalendarTimeSelectPage/LessonPage", typeof(LessonPage));
            Routing.RegisterRoute("CalendarPage/TeacherCalendarTimeSelectPage/LessonPage/GroupInfoPage", typeof(GroupInfoPage));
            Routing.RegisterRoute("CalendarPage/TeacherCalendarTimeSelectPage/LessonPage/GroupInfoPage/StanPage", typeof(StanPage));
            Routing.RegisterRoute("CalendarPage/TeacherCalendarTimeSelectPage/LessonPage/GroupInfoPage/StanPage/DictationPage", typeof(DictationPage));
            Routing.RegisterRoute("CalendarPage/TeacherCalendarTimeSelectPage/LessonPage/GroupInfoPage/StanPage/WaterfallPage", typeof(WaterfallPage));
            Routing.RegisterRoute("CalendarPage/TeacherCalendarTimeSelectPage/LessonPage/GroupInfoPage/StanPage/FlystingPage", typeof(FlystingPage));
            Routing.RegisterRoute("CalendarPage/TeacherCalendarTimeSelectPage/LessonPage/GroupInfoPage/StanPage/TestsPage", typeof(TestsPage));
            Routing.RegisterRoute("CalendarPage/TeacherCalendarTimeSelectPage/LessonPage/GroupInfoPage/StanPage/DiscountsPage", typeof(DiscountsPage));
            #endregion
        }

        void StartErrorsManager()
        {
            string languageBase = LanguageService.LocalizationResourceManager.CurrentCulture.TwoLetterISOLanguageName;

            ErrorsManagerService errorsManagerService = new ErrorsManagerService(languageBase,
                                                        s =>
                                                        {
                                                            ErrorMessageWasShow = true;

                                                            UserDialogs.Instance.Toast(s);
                                                        },
                                                        s =>
                                                        {
                                                            MainThread.BeginInvokeOnMainThread(async () =>
                                                            {
                                                                if (PopupNavigation.Instance.PopupStack.Count == 0)
                                                                {
                                                                    ErrorMessageWasShow = true;

                                                                    AddSponsorPopupPage popup = new AddSponsorPopupPage(languageBase, "Сервіси", s);

                                                                    await popup.ShowPopupAsync(BraviRixApi.Instance.EventManger);
                                                                }
                                                            });
                                                        },
                                                        s =>
                                                        {
                                                            ErrorMessageWasShow = true;

                                                            Current.MainPage.DisplayAlert("ErrorTitle".Localized(), s, "Ok");
                                                        },
                                                        s =>
                                                        {
                                                            ErrorMessageWasShow = true;

                                                            MainThread.BeginInvokeOnMainThread(async () =>
                                                            {
                                                                if (PopupNavigation.Instance.PopupStack.Count == 0)
                                                                {
                                                                    ErrorMessageWasShow = true;

                                                                    SupportPopupPage popup = new SupportPopupPage(languageBase, "Сервіси", s);

                                                                    await popup.ShowPopupAsync(BraviRixApi.Instance.EventManger);
                                                                }
                                                            });
                                                        });
        }

        #region AppCenter

        void AppCenterInitialize()
        {
#if DEBUG
            SecureStorage.RemoveAll();
#endif
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        #endregion
    }
}
