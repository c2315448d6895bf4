// Stand-in for the Rg.Plugins.Popup package: only the members this app calls.
using System;
using Rg.Plugins.Popup.Contracts;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static IPopupNavigation instance = new PopupNavigationImpl();

        /// <summary>
        /// The popup stack of the app; a host may replace it.
        /// </summary>
        public static IPopupNavigation Instance
        {
            get { return instance; }
            set { instance = value ?? throw new ArgumentNullException(nameof(value)); }
        }
    }
}
