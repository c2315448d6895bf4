/*
 * Displays a card number as four groups of four digits, with an entry for each group while typing
 * and four labels once the number is complete. Each entry's text-change handler keeps only digits,
 * caps the group at four, and moves focus to the next group; the fourth joins all four into
 * CardNumber. The bindable CardNumber drives the display: setting it, from code or from a binding,
 * clears every field and shows either the 16-character number in labels or empty entries with
 * placeholders. Focus handlers send the caret back to the earliest incomplete group, and backspace
 * handlers step back to the previous group, counting digits per group on iOS. ChangeCardNumber
 * asks for confirmation, then clears the number to start over.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace bravirix.Views
{
    public partial class CardNumberEntry : ContentView
    {
        #region BindableProperty

        /// <summary>
        /// Defaults to an empty string and binds two-way, so values the control writes itself (the
        /// joined digits, or empty on change) reach the binding source; every change runs
        /// CardNumberPropertyChanged.
        /// </summary>
        public static readonly BindableProperty CardNumberProperty =
                BindableProperty.Create(nameof(CardNumber), typeof(string), typeof(CardNumberEntry), "", BindingMode.TwoWay, propertyChanged: CardNumberPropertyChanged);

        [Reactive] public string CardNumber
        {
            // Returns null only when the stored value is null, which ChangeCardNumber checks
            // before acting.
            get => GetValue(CardNumberProperty)?.ToString();
            set => SetValue(CardNumberProperty, value);
        }

        #endregion
        /// <summary>
        /// The focus handlers compare these lengths with 4 to find the earliest group that is not
        /// yet full; they start empty.
        /// </summary>
        public string FirstEntryString { get; set; } = string.Empty;
        public string SecondEntryString { get; set; } = string.Empty;
        public string ThirdEntryString { get; set; } = string.Empty;
        public string FourthEntryString { get; set; } = string.Empty;

        /// <summary>
        /// Digit counts per group, used only by the iOS backspace branches; they grow as text
        /// lengthens, jump to 4 when a group fills, and drop only on backspace.
        /// </summary>
        public int FirstCount { get; set; }

        public int SecondCount { get; set; }

        public int ThirdCount { get; set; }

        public int FourthCount { get; set; }

        private static void CardNumberPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CardNumberEntry)bindable;
            // Entries and labels are cleared first, so typed digits never remain once the number
            // is shown as labels or reset, and a new number never follows the old one's digits.
            view.FirstEntry.Text = string.Empty;
            view.SecondEntry.Text = string.Empty;
            view.ThirdEntry.Text = string.Empty;
            view.FourthEntry.Text = string.Empty;
            view.FirstLabel.Text = string.Empty;
            view.SecondLabel.Text = string.Empty;
            view.ThirdLabel.Text = string.Empty;
            view.FourthLabel.Text = string.Empty;
            // Exactly 16 characters shows the labels; any other length, including null, empty, 15
            // or 17, shows the entries again. Only the length is checked here.
            if (!string.IsNullOrEmpty(newValue?.ToString()) && newValue.ToString().Length == 16)
            {

                // Labels are appended to, not assigned, so they were emptied above. Characters
                // 0-3, 4-7, 8-11 and 12-15 fill the four labels, e.g. "1234567812345678" gives
                // "1234", "5678", "1234", "5678".
                for (int i = 0; i < 4; i++)
                {
                    view.FirstLabel.Text += newValue.ToString()[i];
                }

                for (int i = 4; i < 8; i++)
                {
                    view.SecondLabel.Text += newValue.ToString()[i];
                }

                for (int i = 8; i < 12; i++)
                {
                    view.ThirdLabel.Text += newValue.ToString()[i];
                }

                for (int i = 12; i < 16; i++)
                {
                    view.FourthLabel.Text += newValue.ToString()[i];
                }

                // Opacity is restored because ChangeCardNumber fades each label to 0, and a label
                // shown later would otherwise stay invisible.
                view.FirstLabel.Opacity = 1;
                view.FirstPlaceholder.IsVisible = false;
                view.FirstEntry.IsVisible = false;
                view.FirstLabel.IsVisible = true;

                view.SecondLabel.Opacity = 1;
                view.SecondPlaceholder.IsVisible = false;
                view.SecondEntry.IsVisible = false;
                view.SecondLabel.IsVisible = true;

                view.ThirdLabel.Opacity = 1;
                view.ThirdPlaceholder.IsVisible = false;
                view.ThirdEntry.IsVisible = false;
                view.ThirdLabel.IsVisible = true;

                view.FourthLabel.Opacity = 1;
                view.FourthPlaceholder.IsVisible = false;
                view.FourthEntry.IsVisible = false;
                view.FourthLabel.IsVisible = true;
            }
            else
            {
                // Each placeholder starts transparent and fades in over 100 ms; the fades are not
                // awaited, so all four run together while the entries appear at once.
                view.FirstPlaceholder.Opacity = 0;
                view.FirstPlaceholder.IsVisible = true;
                view.FirstPlaceholder.FadeTo(1, 100);
                view.FirstEntry.IsVisible = true;
                view.FirstLabel.IsVisible = false;

                view.SecondPlaceholder.Opacity = 0;
                view.SecondPlaceholder.IsVisible = true;
                view.SecondPlaceholder.FadeTo(1, 100);
                view.SecondEntry.IsVisible = true;
                view.SecondLabel.IsVisible = false;

                view.ThirdPlaceholder.Opacity = 0;
                view.ThirdPlaceholder.IsVisible = true;
                view.ThirdPlaceholder.FadeTo(1, 100);
                view.ThirdEntry.IsVisible = true;
                view.ThirdLabel.IsVisible = false;

                view.FourthPlaceholder.Opacity = 0;
                view.FourthPlaceholder.IsVisible = true;
                view.FourthPlaceholder.FadeTo(1, 100);
                view.FourthEntry.IsVisible = true;
                view.FourthLabel.IsVisible = false;

            }
        }

        public CardNumberEntry()
        {
            InitializeComponent();
        }

        private async void SecondEntry_Focused(object sender, FocusEventArgs e)
        {
            // On iOS the check waits 10 ms, so the redirect happens after this focus event has
            // returned.
            if (Device.RuntimePlatform == "iOS")
                await Task.Delay(10);

            // For example, with FirstEntryString "12", tapping the second group sends focus back
            // to the first.
            if (FirstEntryString.Length < 4)
            {
                FirstEntry.Focus();
            }
        }

        private async void ThirdEntry_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
                await Task.Delay(10);

            // Focus moves to the earliest group with fewer than four characters; if the first and
            // second are full, the third keeps it.
            if (SecondEntryString.Length < 4)
            {
                if (FirstEntryString.Length < 4)
                {
                    FirstEntry.Focus();
                }
                else
                {
                    SecondEntry.Focus();
                }
            }
        }

        private async void FourthEntry_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
                await Task.Delay(10);

            // Same rule across three earlier groups: the first short group among first, second and
            // third receives focus.
            if (ThirdEntryString.Length < 4)
            {
                if (SecondEntryString.Length < 4)
                {
                    if (FirstEntryString.Length < 4)
                    {
                        FirstEntry.Focus();
                    }
                    else
                    {
                        SecondEntry.Focus();
                    }
                }
                else
                {
                    ThirdEntry.Focus();
                }
            }
        }

        private void FirstEntry_OnBackspace(object sender, EventArgs e)
        {

            // On iOS the count drops with each backspace; going below zero means backspace was
            // pressed with the group already empty, which here only hides the keyboard and shows
            // the placeholder.
            if (Device.RuntimePlatform == "iOS")
            {
                FirstCount--;
                if (FirstCount < 0)
                {
                    FirstCount = 0;
                    FirstEntry.Unfocus();
                    FirstPlaceholder.IsVisible = true;
                    return;
                }
            }
            else
            {
                // Off iOS no count is kept, so every backspace event unfocuses at once.
                FirstEntry.Unfocus();
                FirstPlaceholder.IsVisible = true;
            }

        }

        private void SecondEntry_OnBackspace(object sender, EventArgs e)
        {

            if (Device.RuntimePlatform == "iOS")
            {
                // Example: SecondCount 2, two backspaces reach 0 and stay in this group, and a
                // third gives -1, which is reset to 0 while focus moves to the first group.
                SecondCount--;
                if (SecondCount < 0)
                {
                    FirstEntry.Focus();
                    SecondCount = 0;
                    SecondPlaceholder.IsVisible = true;
                    return;
                }
            }
            else
            {
                // Off iOS every backspace event moves focus back to the first group without
                // counting.
                FirstEntry.Focus();
                SecondPlaceholder.IsVisible = true;
            }
        }

        private void ThirdEntry_OnBackspace(object sender, EventArgs e)
        {

            if (Device.RuntimePlatform == "iOS")
            {
                // Same counting as the second group, stepping back to the second group once the
                // count goes below zero.
                ThirdCount--;
                if (ThirdCount < 0)
                {
                    SecondEntry.Focus();
                    ThirdCount = 0;
                    ThirdPlaceholder.IsVisible = true;
                    return;
                }
            }
            else
            {
                SecondEntry.Focus();
                ThirdPlaceholder.IsVisible = true;
            }
        }

        private void FourthEntry_OnBackspace(object sender, EventArgs e)
        {

            if (Device.RuntimePlatform == "iOS")
            {
                // Same counting, stepping back to the third group once the count goes below zero.
                FourthCount--;
                if (FourthCount < 0)
                {
                    ThirdEntry.Focus();
                    FourthCount = 0;
                    FourthPlaceholder.IsVisible = true;
                    return;
                }
            }
            else
            {
                ThirdEntry.Focus();
                FourthPlaceholder.IsVisible = true;
            }
        }

        private void FirstEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                FirstPlaceholder.IsVisible = false;
                // Writing the trimmed text raises this handler again, so bad input shrinks one
                // character per pass: "12a" becomes "12", "a12" becomes "a1", then "a", then
                // empty; "12345" becomes "1234" and then advances.
                if (!e.NewTextValue.ToCharArray().All(c => char.IsDigit(c)) || e.NewTextValue.Length > 4)
                {
                    FirstEntry.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                }
                else
                {
                    if (e.NewTextValue.Length >= 4)
                    {
                        // Set to 4 rather than incremented, so four digits arriving in one change
                        // still count as a full group.
                        FirstCount = 4;
                        SecondEntry.Focus();
                        return;
                    }
                    // Only growth counts; a shorter non-empty text leaves the count as it was,
                    // since counts fall only in the backspace handlers.
                    if (e.NewTextValue.Length > e.OldTextValue.Length)
                    {
                        FirstCount++;
                    }
                }
            }
            else if (FirstPlaceholder != null)
            {
                // Only the first group shows its placeholder again when emptied by typing; the
                // other groups rely on their backspace handlers. The first empty text arrives
                // while the XAML is still loading, before the placeholder field is set.
                FirstPlaceholder.IsVisible = true;
            }
        }

        private void SecondEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                // Same digit filter and four-character cap as the first group, moving on to the
                // third group when full.
                SecondPlaceholder.IsVisible = false;
                if (!e.NewTextValue.ToCharArray().All(c => char.IsDigit(c)) || e.NewTextValue.Length > 4)
                {
                    SecondEntry.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                }
                else
                {
                    if (e.NewTextValue.Length >= 4)
                    {
                        SecondCount = 4;
                        ThirdEntry.Focus();
                        return;
                    }
                    if (e.NewTextValue.Length > e.OldTextValue.Length)
                    {
                        SecondCount++;
                    }
                }
            }
        }

        private void ThirdEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                // Same filter and cap, moving on to the fourth group when full.
                ThirdPlaceholder.IsVisible = false;
                if (!e.NewTextValue.ToCharArray().All(c => char.IsDigit(c)) || e.NewTextValue.Length > 4)
                {
                    ThirdEntry.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                }
                else
                {
                    if (e.NewTextValue.Length >= 4)
                    {
                        ThirdCount = 4;
                        FourthEntry.Focus();
                        return;
                    }
                    if (e.NewTextValue.Length > e.OldTextValue.Length)
                    {
                        ThirdCount++;
                    }
                }
            }
        }

        private void FourthEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                // Same filter and cap; a full fourth group completes the number instead of moving
                // focus.
                FourthPlaceholder.IsVisible = false;
                if (!e.NewTextValue.ToCharArray().All(c => char.IsDigit(c)) || e.NewTextValue.Length > 4)
                {
                    FourthEntry.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                }
                else
                {
                    if (e.NewTextValue.Length >= 4)
                    {
                        // Setting CardNumber runs CardNumberPropertyChanged, which clears all four
                        // entries. With every group full the joined text has 16 characters and
                        // appears in labels; if an earlier group was short, the length is under 16
                        // and the entries reappear empty.
                        CardNumber = FirstEntry.Text + SecondEntry.Text + ThirdEntry.Text + FourthEntry.Text;
                        FourthCount = 4;
                        FourthEntry.Unfocus();
                        return;
                    }
                    if (e.NewTextValue.Length > e.OldTextValue.Length)
                    {
                        FourthCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while CardNumber is non-null; the confirm dialog's title, message and buttons
        /// come from translation keys, and nothing changes unless the answer is yes.
        /// </summary>
        async void ChangeCardNumber(object sender, EventArgs e)
        {
            if (CardNumber != null)
            {
                var response =
                    await Interactions.Confirms.Handle(new ConfirmArgs(Extensions.TryTranslate("CourseDetails_Attention"), Extensions.TryTranslate("Finance_ChangeNumberCard"), Extensions.TryTranslate("Profile_Yes"), Extensions.TryTranslate("Edits_No")));
                if (response)
                {
                    // The labels fade right to left, each awaited for 25 ms, so the whole fade
                    // takes about 100 ms before anything is cleared.
                    await this.FourthLabel.FadeTo(0, 25);
                    await this.ThirdLabel.FadeTo(0, 25);
                    await this.SecondLabel.FadeTo(0, 25);
                    await this.FirstLabel.FadeTo(0, 25);
                    // The labels are emptied here as well as by the property change handler, and
                    // the digit counts start again for the new number.
                    FirstLabel.Text = string.Empty;
                    SecondLabel.Text = string.Empty;
                    ThirdLabel.Text = string.Empty;
                    FourthLabel.Text = string.Empty;
                    // Counts go back to 0 so the iOS backspace handling starts fresh for the new
                    // number.
                    FirstCount = SecondCount = ThirdCount = FourthCount = 0;
                    // Changing a non-empty number to empty runs CardNumberPropertyChanged, which
                    // shows the entries and placeholders again; this comes before focusing, so the
                    // first entry is visible when it receives focus.
                    CardNumber = string.Empty;
                    FirstEntry.Focus();
                }
            }
        }
    }
}
