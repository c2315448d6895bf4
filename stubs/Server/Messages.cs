// Stand-in for the app's REST server: every human-readable error text it sends, in one place.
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
    }
}
