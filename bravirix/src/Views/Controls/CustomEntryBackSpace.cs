using System;
using Xamarin.Forms;

namespace bravirix.Views.Controls
{
    /// <summary>
    /// An entry that tells when backspace is pressed in it while it is empty.
    /// </summary>
    public class CustomEntryBackSpace : Entry
    {
        public event EventHandler OnBackspace;

        /// <summary>
        /// Called by the platform when the backspace key is pressed.
        /// </summary>
        public void OnBackspacePressed()
        {
            OnBackspace?.Invoke(this, EventArgs.Empty);
        }
    }
}
