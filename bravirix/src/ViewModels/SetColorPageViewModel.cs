using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace bravirix.ViewModels
{
    /// <summary>
    /// The colour popup: the colour and its "#RRGGBB" text. A valid hex typed in changes the
    /// colour; CloseCommand carries the Color on save and null on cancel.
    /// </summary>
    public class SetColorPageViewModel : BasePopupViewModel
    {
        private static readonly Regex HexColor = new Regex("^#?[0-9A-Fa-f]{6}$");

        [Reactive] public Color Color { get; set; }

        [Reactive] public string ColorHex { get; set; }

        public SetColorPageViewModel()
        {
            this.WhenAnyValue(vm => vm.ColorHex)
                .Where(hex => hex != null && HexColor.IsMatch(hex.Trim()))
                .Subscribe(hex => Color = Color.FromHex(hex.Trim()))
                .DisposeWith(SubscriptionDisposables);
        }
    }
}
