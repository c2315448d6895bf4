// Stand-in for the Plugin.FirebasePushNotification package: only the members this app calls.
namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; private set; } = new FirebasePushNotificationManager();

        /// <summary>
        /// Host hook: a newly started app process gets a plugin with no subscribers.
        /// </summary>
        public static void Reset()
        {
            Current = new FirebasePushNotificationManager();
        }
    }
}
