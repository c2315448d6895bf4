/*
 * Carries a title, the initially shown date and the two button labels for the DatePicker
 * interaction; the labels default to Ok and Cancel.
 */
using System;

namespace bravirix.Common.Helpers
{
    public class DatePickerArgs
    {
        public DatePickerArgs(string title, DateTime date, string okText = "Ok", string cancelText = "Cancel")
        {
            Title = title;
            Date = date;
            Ok = okText;
            Cancel = cancelText;
        }

        public string Title { get; set; }
        public DateTime Date { get; set; }
        public string Ok { get; set; }
        public string Cancel { get; set; }
    }
}
