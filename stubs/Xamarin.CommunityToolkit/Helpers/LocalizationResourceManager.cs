// Stand-in for the Xamarin.CommunityToolkit package: only the members this app calls.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// Hands out the strings of one ResourceManager in CurrentCulture. A culture change raises
    /// PropertyChanged with a null name, so every binding to the indexer reads its string again.
    /// The thread's cultures are left alone.
    /// </summary>
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        private ResourceManager resourceManager;
        private CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        private LocalizationResourceManager()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        public CultureInfo CurrentCulture
        {
            get { return currentCulture; }
            set
            {
                currentCulture = value ?? throw new ArgumentNullException(nameof(value));
                Invalidate();
            }
        }

        /// <summary>
        /// The string for a key in CurrentCulture, or null when the resources have no such key.
        /// </summary>
        public string this[string text]
        {
            get { return GetValue(text); }
        }

        public void Init(ResourceManager resource)
        {
            resourceManager = resource ?? throw new ArgumentNullException(nameof(resource));
            Invalidate();
        }

        public string GetValue(string text)
        {
            if (resourceManager == null)
            {
                throw new InvalidOperationException("LocalizationResourceManager.Current.Init(ResourceManager) has not been called.");
            }

            return resourceManager.GetString(text, currentCulture);
        }

        private void Invalidate()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
