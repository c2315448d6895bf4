/*
 * Code-behind for a header view with two language labels, RU and EN, and a back control, whose
 * commands, language code and colors are bindable properties. Setting CurrentLanguage recolors
 * both labels so the active one gets SelectedLanguageColor and the other gets
 * UnSelectedLanguageColor. Changing either color repaints only the label that matches the current
 * language. Tapping the inactive label or the back control runs the bound command through
 * ExecuteCommand. ENLabel and RULabel come from the XAML markup loaded in the constructor.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace bravirix.Views.Cells
{
    public partial class ProfileHeaderItemCell : ContentView
    {
        /// <summary>
        /// The cell executes this command with a null parameter, so the command itself must decide
        /// which language to switch to.
        /// </summary>
        public static readonly BindableProperty SelectLanguageCommandProperty = BindableProperty.Create(nameof(SelectLanguageCommand), typeof(ICommand), typeof(ProfileHeaderItemCell), defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
        public static readonly BindableProperty NavigateToCommandProperty = BindableProperty.Create(nameof(NavigateToCommand), typeof(ICommand), typeof(ProfileHeaderItemCell), defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
        public static readonly BindableProperty BackCommandProperty = BindableProperty.Create(nameof(BackCommand), typeof(ICommand), typeof(ProfileHeaderItemCell), defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
        public static BindableProperty CurrentLanguageProperty = BindableProperty.Create(nameof(CurrentLanguage), typeof(string), typeof(ProfileHeaderItemCell), defaultBindingMode: BindingMode.TwoWay, propertyChanged: CurrentLanguagePropertyChanged);
        /// <summary>
        /// The default is read from the application resources when this static field initializes,
        /// so the "PrimaryTextColor" key must already be present by then.
        /// </summary>
        public static BindableProperty SelectedLanguageColorProperty = BindableProperty.Create(nameof(SelectedLanguageColor), typeof(Color), typeof(ProfileHeaderItemCell), Application.Current.Resources["PrimaryTextColor"], BindingMode.TwoWay, propertyChanged: SelectedLanguageColorChanged);
        public static BindableProperty UnSelectedLanguageColorProperty = BindableProperty.Create(nameof(UnSelectedLanguageColor), typeof(Color), typeof(ProfileHeaderItemCell), Application.Current.Resources["SecondaryTextColor"], BindingMode.TwoWay, propertyChanged: UnSelectedLanguageColorChanged);
        public static BindableProperty IsBackCommandVisibleProperty = BindableProperty.Create(nameof(IsBackCommandVisible), typeof(bool), typeof(ProfileHeaderItemCell), false, BindingMode.TwoWay);

        public ICommand SelectLanguageCommand
        {
            get => (ICommand)GetValue(SelectLanguageCommandProperty);
            set => SetValue(SelectLanguageCommandProperty, value);
        }

        public ICommand NavigateToCommand
        {
            get => (ICommand)GetValue(NavigateToCommandProperty);
            set => SetValue(NavigateToCommandProperty, value);
        }

        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        public string CurrentLanguage
        {
            get => (string)GetValue(CurrentLanguageProperty);
            set => SetValue(CurrentLanguageProperty, value);
        }

        public Color SelectedLanguageColor
        {
            get => (Color)GetValue(SelectedLanguageColorProperty);
            set => SetValue(SelectedLanguageColorProperty, value);
        }

        public Color UnSelectedLanguageColor
        {
            get => (Color)GetValue(UnSelectedLanguageColorProperty);
            set => SetValue(UnSelectedLanguageColorProperty, value);
        }

        public bool IsBackCommandVisible
        {
            get => (bool)GetValue(IsBackCommandVisibleProperty);
            set => SetValue(IsBackCommandVisibleProperty, value);
        }

        /// <summary>
        /// InitializeComponent creates ENLabel and RULabel, which the static change callbacks below
        /// write to.
        /// </summary>
        public ProfileHeaderItemCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only "en" highlights EN. Any other value, including "ru", null or an unknown code such
        /// as "de", gives RU the selected color and EN the unselected one.
        /// </summary>
        private static void CurrentLanguagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var headerCell = bindable as ProfileHeaderItemCell;

            if (headerCell != null)
            {
                if ((string)newValue == "en")
                {
                    headerCell.ENLabel.TextColor = headerCell.SelectedLanguageColor;
                    headerCell.RULabel.TextColor = headerCell.UnSelectedLanguageColor;
                }
                else
                {
                    headerCell.RULabel.TextColor = headerCell.SelectedLanguageColor;
                    headerCell.ENLabel.TextColor = headerCell.UnSelectedLanguageColor;
                }
            }
        }

        /// <summary>
        /// Repaints only the active label. If CurrentLanguage is neither "ru" nor "en", for example
        /// null, nothing is repainted, even though CurrentLanguagePropertyChanged would have
        /// highlighted RU.
        /// </summary>
        private static void SelectedLanguageColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var headerCell = bindable as ProfileHeaderItemCell;

            if (headerCell != null)
            {
                var color = (Color)newValue;

                if (headerCell.CurrentLanguage == "ru")
                {
                    headerCell.RULabel.TextColor = color;
                }
                else if (headerCell.CurrentLanguage == "en")
                {
                    headerCell.ENLabel.TextColor = color;
                }
            }
        }

        /// <summary>
        /// This mirrors SelectedLanguageColorChanged. The new color goes to the label that does not
        /// match the current language, so with "ru" it is applied to EN.
        /// </summary>
        private static void UnSelectedLanguageColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var headerCell = bindable as ProfileHeaderItemCell;

            if (headerCell != null)
            {
                var color = (Color)newValue;

                if (headerCell.CurrentLanguage == "ru")
                {
                    headerCell.ENLabel.TextColor = color;
                }
                else if (headerCell.CurrentLanguage == "en")
                {
                    headerCell.RULabel.TextColor = color;
                }
            }
        }

        /// <summary>
        /// Tapping the label that is already active does nothing. When CurrentLanguage is "en" or
        /// null, tapping RU fires SelectLanguageCommand.
        /// </summary>
        void RULabel_Tapped(object sender, EventArgs e)
        {
            if (CurrentLanguage != "ru")
            {
                ExecuteCommand(SelectLanguageCommand);
            }
        }

        /// <summary>
        /// Tapping EN fires the command for any current value other than "en", including null.
        /// </summary>
        void ENLabel_Tapped(object sender, EventArgs e)
        {
            if (CurrentLanguage != "en")
            {
                ExecuteCommand(SelectLanguageCommand);
            }
        }

        /// <summary>
        /// Runs BackCommand whether or not IsBackCommandVisible is set. This handler does not check
        /// visibility.
        /// </summary>
        void BackButton_Tapped(object sender, EventArgs e)
        {
            ExecuteCommand(BackCommand);
        }

        /// <summary>
        /// Public and static, so it can run any command. A null command is ignored. CanExecute is
        /// asked with the same null parameter that Execute then receives, so a command that refuses
        /// null is skipped silently.
        /// </summary>
        static public void ExecuteCommand(ICommand command)
        {
            if (command == null)
            {
                return;
            }

            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
