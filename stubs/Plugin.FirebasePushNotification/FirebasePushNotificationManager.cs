// Stand-in for the Plugin.FirebasePushNotification package: only the members this app calls.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    /// <summary>
    /// Push events of the app. The host plays Firebase and the OS: it calls the Raise methods, which
    /// raise the matching events on the calling thread.
    /// </summary>
    public class FirebasePushNotificationManager
    {
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;

        /// <summary>
        /// The last token given by RaiseTokenRefresh, or null.
        /// </summary>
        public string Token { get; private set; }

        public void RaiseTokenRefresh(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        public void RaiseNotificationReceived(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }

        public void RaiseNotificationOpened(IDictionary<string, object> data, string identifier = "")
        {
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data, identifier));
        }

        public void RaiseNotificationDeleted(IDictionary<string, object> data)
        {
            OnNotificationDeleted?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }

        public void RaiseNotificationAction(IDictionary<string, object> data, string identifier)
        {
            OnNotificationAction?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data, identifier));
        }
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data ?? new Dictionary<string, object>();
        }

        public IDictionary<string, object> Data { get; }
    }

    /// <summary>
    /// An opened notification or a tapped notification action (Identifier names the action).
    /// </summary>
    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "")
        {
            Data = data ?? new Dictionary<string, object>();
            Identifier = identifier ?? "";
        }

        public IDictionary<string, object> Data { get; }

        public string Identifier { get; }
    }
}
