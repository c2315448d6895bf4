/*
 * Implements a dropdown picker. Bindable properties push the title, the selected text, the list
 * color and the item source into named XAML elements through change callbacks. ShowPicker opens or
 * closes the list by animating PickerList's HeightRequest, and ShowPickerState decides which way
 * it goes. SelectedItem updates the label and SelectionOption, then calls ShowPicker again to
 * close the list. NumberOfOptions only sets how far the animation travels; it is not derived from
 * OptionsCollection.
 */
using Effects = bravirix.Views.Effects;

using Xamarin.CommunityToolkit.Effects;

using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Threading.Tasks;

using ReactiveUI;

using Xamarin.Forms;
using System.Collections.Generic;

namespace bravirix.Views.Controls
{
    public partial class CustomPicker : ContentView
    {
        public static readonly BindableProperty TitleTextProperty =
            BindableProperty.Create(nameof(TitleText), typeof(string), typeof(CustomPicker), string.Empty, BindingMode.TwoWay, null, TitleTextPropertyChanged);

        public static readonly BindableProperty SelectionOptionProperty =
            BindableProperty.Create(nameof(SelectionOption), typeof(Option), typeof(CustomPicker), new Option(), BindingMode.TwoWay);
                
        public static readonly BindableProperty SelectionOptionTextProperty =
            BindableProperty.Create(nameof(SelectionOptionText), typeof(string), typeof(CustomPicker), string.Empty, BindingMode.TwoWay, null, SelectionOptionTextChanged);

        public static readonly BindableProperty DropdownMenuColorProperty =
            BindableProperty.Create(nameof(DropdownMenuColor), typeof(Color), typeof(CustomPicker), Color.Transparent, BindingMode.TwoWay, null, DropdownMenuColorChanged);

        /// <summary>
        /// This is set separately from OptionsCollection. Each option adds about 40 units of list
        /// height during the animation.
        /// </summary>
        public static readonly BindableProperty NumberOfOptionsProperty =
            BindableProperty.Create(nameof(NumberOfOptions), typeof(int), typeof(CustomPicker), 0, BindingMode.TwoWay);

        public static readonly BindableProperty OptionsCollectionProperty =
            BindableProperty.Create(nameof(OptionsCollection), typeof(ObservableCollection<Option>), typeof(CustomPicker), new ObservableCollection<Option>(), BindingMode.TwoWay, null, OptionsCollectionChanged);

        /// <summary>
        /// This is set to true at the start of opening and cleared only after the closing animation
        /// ends, so the next ShowPicker call takes the opposite branch.
        /// </summary>
        public bool ShowPickerState { get; set; }
        public ReactiveCommand<Unit, Unit> ShowPickerCommand { get; }
        public ReactiveCommand<Option, Unit> SelectedItemCommand { get; }

        public CustomPicker()
        {
            ShowPickerCommand = ReactiveCommand.Create(ShowPicker);
            SelectedItemCommand = ReactiveCommand.Create<Option>(SelectedItem);

            InitializeComponent();
        }

        private void SelectedItem(Option option)
        {
            // Options are compared by name against the label text. Choosing the option already
            // shown only closes the list, and SelectionOption is not reassigned.
            if (option.OptionName != SelectionOptionLabel.Text)
            {
                SelectionOptionLabel.Text = option.OptionName;
                SelectionOption = option;

                // ShowPicker toggles the list, so calling it while the list is open closes it.
                ShowPicker();
            }
            else
            {
                ShowPicker();
            }
        }

        /// <summary>
        /// Each 12 ms await lets the UI redraw between height steps. For example, with
        /// NumberOfOptions = 3, opening starts at 10, runs 11 steps of +10 to reach 120, then adds
        /// 20 for 140. Closing reverses this: 140 - 20 = 120, then 11 steps of -10 bring it back to
        /// 10 before hiding the list.
        /// </summary>
        private async void ShowPicker()
        {
            if (!this.ShowPickerState)
            {
                this.ShowPickerState = true;

                PickerList.HeightRequest = 10;
                PickerList.IsVisible = true;

                // With NumberOfOptions at 0 or below, this loop does not run. The list then opens
                // at height 30 and closes back to 10.
                for (int i = 1; i < NumberOfOptions * 4; i++)
                {
                    PickerList.HeightRequest += 10;
                    await Task.Delay(12);
                }

                PickerList.HeightRequest += 20;
            }
            else
            {
                // The 20 units added after the opening loop are taken off first, so the closing
                // steps mirror the opening steps.
                PickerList.HeightRequest -= 20;

                for (int i = 1; i < NumberOfOptions * 4; i++)
                {
                    PickerList.HeightRequest -= 10;
                    await Task.Delay(12);
                }

                // The list is hidden only after the height has shrunk, so the collapse stays
                // visible to the user.
                PickerList.IsVisible = false;

                ShowPickerState = false;
            }
            
        }

        public string TitleText
        {
            get { return (this.GetValue(TitleTextProperty) as string); }
            set { this.SetValue(TitleTextProperty, value); }
        }

        public Option SelectionOption
        {
            get { return (this.GetValue(SelectionOptionProperty) as Option); }
            set { this.SetValue(SelectionOptionProperty, value); }
        }

        public string SelectionOptionText
        {
            get { return (this.GetValue(SelectionOptionTextProperty) as string); }
            set { this.SetValue(SelectionOptionTextProperty, value); }
        }

        public Color DropdownMenuColor
        {
            get { return (Color)(this.GetValue(DropdownMenuColorProperty)); }
            set { this.SetValue(DropdownMenuColorProperty, value); }
        }

        public int NumberOfOptions
        {
            get { return (int)(this.GetValue(NumberOfOptionsProperty)); }
            set { this.SetValue(NumberOfOptionsProperty, value); }
        }

        public ObservableCollection<Option> OptionsCollection
        {
            get { return (ObservableCollection<Option>)(this.GetValue(OptionsCollectionProperty)); }
            set { this.SetValue(OptionsCollectionProperty, value); }
        }

        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // This direct cast throws if the property is attached to anything other than a
            // CustomPicker. DropdownMenuColorChanged uses a checked cast instead.
            var picker = (CustomPicker)bindable;
            picker.Title.Text = (string)newValue;
        }

        private static void SelectionOptionTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (CustomPicker)bindable;
            picker.SelectionOptionLabel.Text = (string)newValue;
        }

        private static void DropdownMenuColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = bindable as CustomPicker;

            if (picker != null)
            {
                picker.PickerList.BackgroundColor = (Color)newValue;
            }
        }

        private static void OptionsCollectionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (CustomPicker)bindable;
            var collection = (ObservableCollection<Option>)newValue;
            // The layout rebuilds its children from this collection. The callback runs only when a
            // new collection is assigned, so the default empty collection is never attached to
            // List.
            BindableLayout.SetItemsSource(picker.List, collection);
        }
    }
}
