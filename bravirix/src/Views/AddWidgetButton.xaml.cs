/*
 * Gives the add button a brief press effect when tapped: AddButton shrinks to 80% scale, then
 * returns to full size 80 milliseconds later.
 */
using bravirix.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddWidgetButton : ContentView
    {
        public AddWidgetButton()
        {
            InitializeComponent();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            AddButton.Scale = 0.8;
            // The await returns control to the UI loop, so the shrunken scale is drawn before
            // being reset.
            await Task.Delay(80);
            AddButton.Scale = 1;
        }
    }
}
