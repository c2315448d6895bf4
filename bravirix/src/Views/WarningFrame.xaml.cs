/*
 * A reusable warning panel that shows bindable text and hides itself when its grid handler runs.
 */
using System;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningFrame : ContentView
    {
        public WarningFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Until a binding or setter supplies a value, LabelText reads "Ok".
        /// </summary>
        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create("LabelText", typeof(string), typeof(WarningFrame), "Ok", BindingMode.OneWay);
        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        private void Grid_Tapped(object sender, EventArgs e)
        {
            // Hides the entire view; nothing here shows it again, so the host must reset
            // IsVisible.
            IsVisible = false;
        }
    }
}
