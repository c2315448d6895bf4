/*
 * Holds the title, body and both button labels for a confirmation prompt sent through the Confirms
 * interaction. The two button labels fall back to fixed Russian texts when omitted.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Xamarin.Forms;

namespace bravirix.Common.Helpers
{
    public class ConfirmArgs
    {
        public ConfirmArgs(string title, string body, string okText = "Да", string cancelText = "Отмена")
        {
            Title = title;
            Body = body;
            Ok = okText;
            Cancel = cancelText;
        }

        public string Title { get; set; }
        public string Body { get; set; }
        public string Ok { get; set; }
        public string Cancel { get; set; }
    }
}
