/*
 * Xamarin.Forms view whose tap handler briefly shrinks AddButton to give visual press feedback.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace bravirix.Views.Cells.LessonWidget
{
    public partial class HeaderAdmin : ContentView
    {
        public HeaderAdmin()
        {
            InitializeComponent();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            AddButton.Scale = 0.8;
            // Awaiting keeps the UI thread free while the 0.8 scale shows for about 80 ms.
            await Task.Delay(80);
            AddButton.Scale = 1;
        }
    }
}
