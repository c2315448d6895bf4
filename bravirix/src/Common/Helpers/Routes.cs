/*
 * Names the Shell routes the app navigates to and builds route strings with query parameters. BACK
 * is the Shell relative route that goes up one level. GetAbsoluteRoute prefixes "//" so Shell
 * treats the route as absolute; for example, GetAbsoluteRoute(LOGIN_PAGE) gives "//LoginPage".
 * Each value must match the name its page's route is registered under, or navigation to it fails.
 */
namespace bravirix.Common.Helpers
{
    public static class Routes
    {
        public const string BACK = "..";
        public const string LOGIN_PAGE = "LoginPage";
        public const string COURSES_PAGE = "CoursesPage";
        public const string MESSENGER_PAGE = "MessengerPage";
        public const string NOTIFICATIONS_PAGE = "NotificationsPage";
        public const string PROFILE_PAGE = "ProfilePage";
        //Сообщения
        public const string DIALOGS_PAGE = "ListOfDialogsPage";
        public const string MESSAGES_PAGE = "ListOfMessagesPage";
        public const string PHOTOEDITOR_PAGE = "PhotoEditorPage";
        public const string PHOTOEDITOR_PAGE_RECT = "PhotoEditorCoursesPage";
        public const string COURSE_DETAILS_PAGE = "CourseDetailsPage";
        public const string CREATECOURSE_PAGE = "CreateCoursePage";
        public const string COURSESTART_PAGE = "CoursesStartPage";
        public const string EDITCOURSE_PAGE = "EditCoursePage";
        public const string DESIGH_SETTINGS_PAGE = "DesignSettingsPage";
        public const string COURSE_WECLOME_PASS_PAGE = "CourseWelcomePassPage";
        public const string TEACHER_COURSES_PAGE = "TeacherCoursesPage";
        public const string FINANCIAL_INFO_PAGE_PHONE = "FinancialInfoPageForPhone";
        public const string FINANCIAL_INFO_PAGE_TABLET = "FinancialInfoPageForTablet";
        public const string EDITLESSONPAGE = "EditLessonPage";
        public const string LESSONPAGE = "LessonPage";
        //оплата
        public const string WEBPAYMENT = "WebViewForPayment";
        public const string COURSE_CERTIFICATE_PAGE = "CourseCertificatePage";
        public const string MAILING_PAGE = "MailingPage";
        public const string SETTING_MAILING_PAGE = "MailingSettingsPage";
        public const string PROFILE_DESIGN_PAGE = "ProfileDesignPage";
        public const string PROFILE_CUSTOM_DESIGN_PAGE = "ProfileCustomDesignPage";
        public static string GetAbsoluteRoute(string route) => $"//{route}";

        /// <summary>
        /// Builds the query from the four arguments in a fixed order. For example, path "a.jpg"
        /// with ratios 16 and 9 gives
        /// "PhotoEditorPage?path=a.jpg&amp;ratiox=16&amp;ratioy=9&amp;target=", followed by target
        /// formatted through its ToString.
        /// </summary>
        public static string GetPhotoeditorRoute(string path, double ratiox, double ratioy,object target) => $"{PHOTOEDITOR_PAGE}?path={path}&ratiox={ratiox}&ratioy={ratioy}&target={target}";
        /// <summary>
        /// Uses the same query layout but targets the PhotoEditorCoursesPage route.
        /// </summary>
        public static string GetPhotoeditorRouteRect(string path, double ratiox, double ratioy,object target) => $"{PHOTOEDITOR_PAGE_RECT}?path={path}&ratiox={ratiox}&ratioy={ratioy}&target={target}";
    }
}
