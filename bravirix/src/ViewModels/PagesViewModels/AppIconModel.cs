/*
 * Bindable app icon entry with a name, resource and selection flag that notify views on change.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace bravirix.ViewModels.PagesViewModels
{
    public class AppIconModel : ReactiveObject
    {
        /// <summary>
        /// Fody weaves each auto-property setter to raise PropertyChanged.
        /// </summary>
        [Reactive]
        public string Name { get; set; }
        [Reactive]
        public string Resource { get; set; }
        [Reactive]
        public bool IsSelected { get; set; }
    }
}
