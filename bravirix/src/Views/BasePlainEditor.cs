/*
 * Provides a Grid-based base control whose bindable properties (text source, colors, placeholder,
 * label, height, return command, input features) describe a plain text editor held in the
 * protected editor field. Changing EntryFeatures picks a keyboard for that editor, but only once
 * the field is non-null. Static reactive commands take a ValidatableObject<string> as their
 * parameter and either rewrite its Value (capitalizing, phone formatting) or run its Validate and
 * Reset methods. EntryIs lets callers test which feature flags are set.
 */
namespace bravirix.Views
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reactive;
    using System.Text.RegularExpressions;
    using System.Windows.Input;

    using Ascetic.Validations;
    using Ascetic.UI;

    using Xamarin.Forms;

    using ReactiveUI;

    public class BasePlainEditor : Grid
    {
        /// <summary>
        /// The EntryFeatures handler changes this editor's keyboard only when the field is
        /// non-null; a change made while it is null is not applied later by this class.
        /// </summary>
        protected Editor editor;

        /// <summary>
        /// Has no setter in C#, so its value arrives only through a binding or SetValue on
        /// TextSourceProperty; the other getter-only properties here follow the same pattern.
        /// </summary>
        public ValidatableObject<string> TextSource => (ValidatableObject<string>)GetValue(TextSourceProperty);

        public Color TextColor => (Color)GetValue(TextColorProperty);

        public string PlaceholderText => (string)GetValue(PlaceholderTextProperty);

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
        
        public EntryDataFeatures EntryFeatures => (EntryDataFeatures)GetValue(EntryFeaturesProperty);

        public string LabelText => (string)GetValue(LabelTextProperty);

        public double MinimumHeight => (double)GetValue(MinimumHeightProperty);

        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(
            propertyName: "PlaceholderText",
            returnType: typeof(string),
            declaringType: typeof(BasePlainEditor),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
            propertyName: "LabelText",
            returnType: typeof(string),
            declaringType: typeof(BasePlainEditor),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty EntryFeaturesProperty = BindableProperty.Create(
            propertyName: "EntryFeatures",
            returnType: typeof(EntryDataFeatures),
            declaringType: typeof(BasePlainEditor),
            defaultValue: EntryDataFeatures.None,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged:  (bindable, oldValue, newValue) =>
            {
                var control = ((BasePlainEditor)bindable).editor;
                // The handler can run before the editor exists, so it returns early instead of
                // throwing.
                if (control == null)
                {
                    return;
                }

                // Only these three exact values set a keyboard; None, a combined value, or any
                // other value matches no case and leaves the current keyboard in place.
                switch ((EntryDataFeatures)newValue)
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
            });

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            propertyName: "TextColor",
            returnType: typeof(Color),
            declaringType: typeof(BasePlainEditor),
            defaultValue: Application.Current.Resources["PrimaryTextColor"],
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: null);

        public static readonly BindableProperty TextSourceProperty = BindableProperty.Create(
            propertyName: "TextSource",
            returnType: typeof(ValidatableObject<string>),
            declaringType: typeof(BasePlainEditor),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty MinimumHeightProperty = BindableProperty.Create(
            propertyName: "MinimumHeight",
            returnType: typeof(double),
            declaringType: typeof(BasePlainEditor),
            defaultValue: 10.0);
        
        /// <summary>
        /// Unlike the other properties it binds TwoWay by default, so a command set on the control
        /// can flow back to its source.
        /// </summary>
        public static BindableProperty ReturnCommandProperty = BindableProperty.Create(
            propertyName: "ReturnCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(BasePlainEditor),
            defaultValue: default(ICommand),
            defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty IsFastValidationEnabledProperty = BindableProperty.Create(
            propertyName: "IsFastValidationEnabled",
            returnType: typeof(bool),
            declaringType: typeof(BasePlainEditor),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Static, so one command instance is shared by every editor and works on whichever
        /// ValidatableObject is passed as its parameter.
        /// </summary>
        public static ReactiveCommand<ValidatableObject<string>, Unit> CapitalizeCommand { get; } =
            ReactiveCommand.Create<ValidatableObject<string>>(Capitalize);

        private static void Capitalize(ValidatableObject<string> validatable)
        {
            // Null, empty and whitespace-only values are skipped, which also keeps Substring(0, 1)
            // from failing on an empty string. Example: "moscow" becomes "Moscow"; " moscow"
            // starts with a space, which ToUpper leaves unchanged.
            if(!string.IsNullOrWhiteSpace(validatable.Value))
            {
                validatable.Value = validatable.Value.Substring(0, 1).ToUpper() + validatable.Value.Substring(1);
            }
        }

        public static ReactiveCommand<ValidatableObject<string>, Unit> ValidateCommand { get; } =
            ReactiveCommand.Create<ValidatableObject<string>>((v) => v.Validate());

        public static ReactiveCommand<ValidatableObject<string>, Unit> ResetValidationCommand { get; } =
            ReactiveCommand.Create<ValidatableObject<string>>((v) => v.Reset());

        public static ReactiveCommand<ValidatableObject<string>, Unit> PatternizePhoneCommand { get; } =
            ReactiveCommand.Create<ValidatableObject<string>>(PatternizePhone);

        private static void PatternizePhone(ValidatableObject<string> validatable)
        {
            // IsValid is nullable, and null counts as false, so formatting runs only after
            // validation has passed and the value is not null.
            if( (validatable.IsValid ?? false) && validatable.Value != null)
            {
                // The pattern is anchored at both ends, so the whole value must match; otherwise
                // Regex.Replace returns it unchanged. When it matches, groups 2 to 11 are placed
                // into the template after a "+7(" prefix.
                validatable.Value = Regex.Replace(
                    validatable.Value, 
                    $"^{PhoneRuRule<string>.PhonePattern}$", @"+7($2$3$4)$5$6$7-$8$9-$10$11");
            }
        }

        public bool EntryIs( EntryDataFeatures prop)
        {
            // True when every bit in prop is also set in EntryFeatures, so a prop that combines
            // several flags needs all of them present.
            return (EntryFeatures & prop) == prop;
        }
    }
}
