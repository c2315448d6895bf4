/*
 * Holds the bindable state shared by single-line entry controls whose XAML subclass supplies the
 * real input view through Inputtable. The keyboard type comes from EntryFeatures through
 * ApplyKeyboard, which runs both from the Inputtable setter and from the EntryFeatures change
 * callback, so the two can be assigned in either order. The text-handling commands are
 * BasePlainEditor's static commands passed through, and the subclass's text-changed handler drops
 * an invalid mark as the user types.
 */
namespace bravirix.Views
{
    using System.Reactive;
    using System.Windows.Input;

    using Ascetic.Validations;
    using Ascetic.UI;

    using Xamarin.Forms;

    using ReactiveUI;

    /// <summary>
    /// The single-line counterpart of BasePlainEditor: a validated text source, a floating
    /// placeholder and the input features (keyboard, password, capitalisation, phone pattern).
    /// </summary>
    public class BasePlainEntry : Grid
    {
        /// <summary>
        /// Backing field that ApplyKeyboard reads directly; it stays null until the subclass
        /// assigns Inputtable.
        /// </summary>
        private InputView inputtable;

        /// <summary>
        /// The input that the subclass's XAML holds; the keyboard follows EntryFeatures.
        /// </summary>
        public InputView Inputtable
        {
            get => inputtable;
            set
            {
                // The field must be stored before ApplyKeyboard runs, because ApplyKeyboard reads
                // entry.inputtable; calling it first would set up the old control, or return early
                // on null.
                inputtable = value;
                ApplyKeyboard(this, EntryFeatures);
            }
        }

        /// <summary>
        /// Bound one way with a null default; Entry_TextChanged checks for null before touching it.
        /// </summary>
        public ValidatableObject<string> TextSource
        {
            get => (ValidatableObject<string>)GetValue(TextSourceProperty);
            set => SetValue(TextSourceProperty, value);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        public EntryDataFeatures EntryFeatures
        {
            get => (EntryDataFeatures)GetValue(EntryFeaturesProperty);
            set => SetValue(EntryFeaturesProperty, value);
        }

        /// <summary>
        /// Unlike the other properties here, this one binds two-way by default.
        /// </summary>
        public ICommand ReturnCommand
        {
            get => (ICommand)GetValue(ReturnCommandProperty);
            set => SetValue(ReturnCommandProperty, value);
        }

        public bool IsFastValidationEnabled
        {
            get => (bool)GetValue(IsFastValidationEnabledProperty);
            set => SetValue(IsFastValidationEnabledProperty, value);
        }

        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(
            propertyName: "PlaceholderText",
            returnType: typeof(string),
            declaringType: typeof(BasePlainEntry),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TextSourceProperty = BindableProperty.Create(
            propertyName: "TextSource",
            returnType: typeof(ValidatableObject<string>),
            declaringType: typeof(BasePlainEntry),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The change callback fires only when the value actually changes, so leaving the default
        /// None never calls ApplyKeyboard.
        /// </summary>
        public static readonly BindableProperty EntryFeaturesProperty = BindableProperty.Create(
            propertyName: "EntryFeatures",
            returnType: typeof(EntryDataFeatures),
            declaringType: typeof(BasePlainEntry),
            defaultValue: EntryDataFeatures.None,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) => ApplyKeyboard((BasePlainEntry)bindable, (EntryDataFeatures)newValue));

        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(
            propertyName: "ReturnCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(BasePlainEntry),
            defaultValue: default(ICommand),
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty IsFastValidationEnabledProperty = BindableProperty.Create(
            propertyName: "IsFastValidationEnabled",
            returnType: typeof(bool),
            declaringType: typeof(BasePlainEntry),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Example: XAML sets EntryFeatures to Phone before Inputtable is assigned, so the callback
        /// returns early here; once the subclass assigns Inputtable, its setter calls this again
        /// with Phone and the control gets the telephone keyboard.
        /// </summary>
        private static void ApplyKeyboard(BasePlainEntry entry, EntryDataFeatures features)
        {
            var control = entry.inputtable;
            if (control == null)
            {
                return;
            }

            // Only Email, Phone and Number are mapped; any other value, None included, leaves the
            // control's current keyboard as it is.
            switch (features)
            {
                case EntryDataFeatures.Email:
                    control.Keyboard = Keyboard.Email;
                    break;

                case EntryDataFeatures.Phone:
                    control.Keyboard = Keyboard.Telephone;
                    break;

                case EntryDataFeatures.Number:
                    control.Keyboard = Keyboard.Numeric;
                    break;
            }
        }

        // The input commands are BasePlainEditor's: both controls treat text the same way.
        public static ReactiveCommand<ValidatableObject<string>, Unit> CapitalizeCommand => BasePlainEditor.CapitalizeCommand;

        /// <summary>
        /// Each of these properties returns BasePlainEditor's own static command object, so one
        /// instance serves both control types.
        /// </summary>
        public static ReactiveCommand<ValidatableObject<string>, Unit> ValidateCommand => BasePlainEditor.ValidateCommand;

        public static ReactiveCommand<ValidatableObject<string>, Unit> ResetValidationCommand => BasePlainEditor.ResetValidationCommand;

        public static ReactiveCommand<ValidatableObject<string>, Unit> PatternizePhoneCommand => BasePlainEditor.PatternizePhoneCommand;

        /// <summary>
        /// Typing into a value marked invalid clears the mark until the next validation.
        /// </summary>
        protected void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The reset runs only when a source is bound and it is currently marked invalid;
            // typing into a value that is valid leaves its state alone.
            if (TextSource != null && TextSource.IsValid == false)
            {
                TextSource.Reset();
            }
        }
    }
}
