// Stand-in for the Acr.UserDialogs package: only the members this app calls.
using System;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        private static IUserDialogs instance = new HostUserDialogs();

        /// <summary>
        /// The dialogs of the app. By default a HostUserDialogs, whose events and handlers the host
        /// answers; a host may replace it.
        /// </summary>
        public static IUserDialogs Instance
        {
            get { return instance; }
            set { instance = value ?? throw new ArgumentNullException(nameof(value)); }
        }
    }
}
