/*
 * Checks small building blocks on their own: the content-state flags, the shared editor commands
 * for validation and phone formatting, the icon label and the text check box. The content-state
 * test builds its object directly, while the other three tests start the app host first.
 */
using System;
using System.Reactive.Linq;
using Ascetic.UI;
using Ascetic.Validations;
using bravirix.Common.Helpers;
using bravirix.Views;
using Xunit;

namespace bravirix.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void ContentStateFlagsFollowState()
        {
            var state = new ContentState();
            Assert.True(state.IsDefault);

            // Setting IsBusy switches State to Busy and clears IsDefault; SetLoadedOrError then
            // gives Loaded for true and Error for false, and the assertions show the previous flag
            // cleared each time.
            state.IsBusy = true;
            Assert.Equal(ContentState.ContentStateEnum.Busy, state.State);
            Assert.False(state.IsDefault);

            state.SetLoadedOrError(true);
            Assert.True(state.IsLoaded);
            Assert.False(state.IsBusy);

            state.SetLoadedOrError(false);
            Assert.True(state.IsError);
            Assert.False(state.IsLoaded);
        }

        [Fact]
        public void EditorPatternsPhoneAndRefusesEmptyValue()
        {
            AppHost.Start();

            var phone = new ValidatableObject<string> { Value = "89161234567" };
            phone.Validations.Add(new PhoneRuRule<string>());
            // Validation runs before patterning, and the eleven-digit value starting with 8 comes
            // out as +7(916)123-45-67: the leading 8 gives way to +7 and the rest is grouped
            // 3-3-2-2.
            BasePlainEditor.ValidateCommand.Execute(phone).Subscribe();
            BasePlainEditor.PatternizePhoneCommand.Execute(phone).Subscribe();
            AppHost.Pump();
            Assert.Equal("+7(916)123-45-67", phone.Value);

            var name = new ValidatableObject<string> { Value = "" };
            // An empty value checked by the not-null-or-empty rule leaves IsValid false after the
            // validate command runs.
            name.Validations.Add(new IsNotNullOrEmptyRule<string>());
            BasePlainEditor.ValidateCommand.Execute(name).Subscribe();
            AppHost.Pump();
            Assert.False(name.IsValid);
        }

        [Fact]
        public void AwesomeIconLabelShowsGlyphOfIconName()
        {
            AppHost.Start();

            var label = new AwesomeIconLabel();
            label.SetValue(AwesomeIconLabel.IconCodeProperty, "fas-bell");

            // The label's text is the glyph stored under the icon name in the collection, and the
            // label also has a font family set.
            Assert.Equal(FontAwesomeCollection.Icons["fas-bell"], label.Text);
            Assert.False(string.IsNullOrEmpty(label.FontFamily));
        }

        [Fact]
        public void TextCheckBoxSwapsLabelStyleWhenChecked()
        {
            AppHost.Start();

            var box = new TextCheckBox { Text = "Remember me" };
            var label = (Xamarin.Forms.Label)box.Content;
            Assert.Same(box.UncheckedTextStyle, label.Style);

            // Each change of IsChecked swaps the inner label's style object, and unchecking
            // restores the very same unchecked style instance.
            box.IsChecked = true;
            Assert.Same(box.CheckedTextStyle, label.Style);

            box.IsChecked = false;
            Assert.Same(box.UncheckedTextStyle, label.Style);
        }
    }
}
