/*
 * Handles the chat input bar's send button, image button and text-input focus events, reaching the
 * page view model through the BindingContext two parents up. On iOS, State and the view model's
 * FocusState track whether the input should keep focus. The send and image buttons set State,
 * which stops the delayed Completed handler from clearing FocusState, and that handler then resets
 * State. On other platforms, the send button only runs the send command.
 */
using bravirix.ViewModels.PagesViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.Messenger
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatInputBarView : ContentView
    {
        /// <summary>
        /// Set by the send and image buttons on iOS and cleared by chatTextInput_Completed after
        /// its delay.
        /// </summary>
        public bool State { get; set; }

        public ChatInputBarView()
        {
            InitializeComponent();
        }
        private void Clicked(object sender, EventArgs e)
        {
            // Not awaited, so the send runs at once; the icon is a view, so it changes on the main
            // thread. Ten steps of 0.03 shrink the icon by 0.3 (1.0 to 0.7), then ten steps
            // restore it.
            _= Device.InvokeOnMainThreadAsync(async () =>
           {
               for (int i = 0; i < 10; i++)
               {
                   Send.Scale -= 0.03;
                   await Task.Delay(10);
               }
               for (int i = 0; i < 10; i++)
               {
                   Send.Scale += 0.03;
                   await Task.Delay(10);
               }
           });

            if (Device.RuntimePlatform == Device.iOS)
            {
                State = true;
                // If Parent.Parent does not carry this view model, the iOS path sends nothing.
                if (this.Parent.Parent.BindingContext is ListOfMessagesPageViewModel viewModel)
                {
                    // Focus is put back on the input only when it had focus and sending is
                    // enabled; otherwise FocusState is cleared.
                    if (viewModel.FocusState && viewModel.ActivateSendButton)
                        chatTextInput.Focus();
                    else
                        viewModel.FocusState = false;
                    // Execute returns an observable that runs the command when subscribed, so
                    // Subscribe starts the send.
                    viewModel.SendMessageCommand.Execute().Subscribe();
                }
            }
            else
            {
                (this.Parent.Parent.BindingContext as ListOfMessagesPageViewModel).SendMessageCommand.Execute().Subscribe();
            }
        }


        private void chatTextInput_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (this.Parent.Parent.BindingContext is ListOfMessagesPageViewModel viewModel)
                    viewModel.FocusState = true;

            }
        }
        private async void chatTextInput_Completed(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // The 120 ms wait lets a button tap that arrives after Completed set State first,
                // so the tap does not clear FocusState.
                await Task.Delay(120);
                if (!State)
                {
                    if (this.Parent.Parent.BindingContext is ListOfMessagesPageViewModel viewModel)
                        viewModel.FocusState = false;
                }
                // Reset so the next Completed without a button tap clears FocusState.
                State = false;
            }
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                State = true;
                if (this.Parent.Parent.BindingContext is ListOfMessagesPageViewModel viewModel)
                {                   
                     viewModel.FocusState = false;                  
                }
            }
        }
    }
}
