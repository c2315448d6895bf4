// Stand-in for the app's REST server: every human-readable error and notification text it sends,
// in one place.
namespace Server
{
    public static class Messages
    {
        public const string WrongLogin = "Неверный логин или пароль";
        public const string Unauthorized = "Требуется авторизация";
        public const string UnknownMethod = "Неизвестный метод";
        public const string InternalError = "Внутренняя ошибка сервера";
        public const string EmptyName = "Имя не может быть пустым";
        public const string BadBirthDate = "Неверная дата рождения";
        public const string BadSex = "Неверное значение пола";
        public const string BadLanguage = "Неподдерживаемый язык";
        public const string BadDesign = "Неверный формат оформления";
        public const string ShortPassword = "Пароль должен быть не короче 6 символов";
        public const string EmptyPushToken = "Пустой токен уведомлений";
        public const string BadLogin = "Введите телефон или e-mail";
        public const string LoginTaken = "Этот телефон или e-mail уже занят";
        public const string WrongCode = "Неверный код";
        public const string BadPhoto = "Файл фото не получен";
        public const string CourseNotFound = "Курс не найден";
        public const string BadTeacher = "Неверный автор курса";
        public const string NoCourseAccess = "Нет доступа к курсу";
        public const string NotCourseTeacher = "Изменять курс может только его преподаватель";
        public const string EmptyTitle = "Название не может быть пустым";
        public const string SectionNotFound = "Раздел не найден";
        public const string LessonNotFound = "Урок не найден";
        public const string BadPage = "Неверные параметры страницы";
        public const string NotificationNotFound = "Уведомление не найдено";
        public const string MailingNotFound = "Рассылка не найдена";
        public const string NoMailingAccess = "Рассылками курса управляет только его преподаватель";
        public const string BadMailingTrigger = "Неверный триггер рассылки";
        public const string BadMailingDelay = "Неверная задержка рассылки";
        public const string BadMailingStatus = "Неверный статус рассылки";
        public const string EmptyCourseTitle = "Название курса не может быть пустым";
        public const string WrongCoursePassword = "Неверный пароль курса";
        public const string NoRights = "Недостаточно прав в этом курсе";
        public const string UserNotInCourse = "Пользователь не состоит в курсе";
        public const string OwnerRoleStays = "Роль владельца курса изменить нельзя";
        public const string BadRole = "Неверная роль";
        public const string BadNumber = "Неверное значение {0}";
        public const string NewStudentTitle = "Новая заявка";
        /// <summary>{0} the user, {1} the course.</summary>
        public const string NewStudentText = "{0} просит записаться на курс «{1}»";
    }
}
