/*
 * Builds the custom-design screen in code: a header with a back command, a bindable list of colour
 * rows, reset and save buttons, and an error frame over everything. Page-level bindings resolve
 * against the page view model, and the list reads ColorCodeList. Each row's binding context is its
 * list item, so a row's tap reaches the page's SetColorCommand through a relative binding. Colour
 * codes are shown as text and turned into a sample colour by the nested converter. Titles and
 * button labels are translation bindings made by Translate.
 */
using System;
using System.Globalization;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views.Cells;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// The eight colours of the custom design: tapping one opens the colour popup; reset brings
    /// back the default colours, save hands them to the design page.
    /// </summary>
    public class ProfileCustomDesignPage : BaseContentPage<ProfileCustomDesignPageViewModel>
    {
        public ProfileCustomDesignPage()
        {
            SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            // The shell's bar is hidden, and the header's own back button, made visible two lines
            // below, takes its place on the page.
            Shell.SetNavBarIsVisible(this, false);

            var header = new ProfileHeaderItemCell { Margin = new Thickness(20, 46, 20, 10) };
            header.SetBinding(ProfileHeaderItemCell.BackCommandProperty, "BackCommand");
            header.SetValue(ProfileHeaderItemCell.IsBackCommandVisibleProperty, true);

            // Application resources must hold a Style under "Header"; a missing key makes the
            // dictionary indexer throw KeyNotFoundException, and a non-Style value fails the cast.
            var title = new Label { Style = (Style)Application.Current.Resources["Header"] };
            title.SetBinding(Label.TextProperty, Translate("ProfileDesign_Custom"));

            var colors = new StackLayout { Spacing = 10 };
            // BindableLayout adds one row per item of ColorCodeList and calls CreateColorRow for
            // each. A null or empty list shows no rows.
            BindableLayout.SetItemTemplate(colors, new DataTemplate(CreateColorRow));
            colors.SetBinding(BindableLayout.ItemsSourceProperty, "ColorCodeList");

            var reset = new Button
            {
                AutomationId = "resetcolors",
                Style = (Style)Application.Current.Resources["AltButton"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            reset.SetBinding(Button.TextProperty, Translate("ProfileDesign_Reset"));
            reset.SetBinding(Button.CommandProperty, "ResetSettingsCommand");

            // Save sets no Style, so it takes the default or implicit button style, while reset
            // uses AltButton.
            var save = new Button
            {
                AutomationId = "savecolors",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            save.SetBinding(Button.TextProperty, Translate("Common_Save"));
            save.SetBinding(Button.CommandProperty, "SaveCommand");

            var errorsFrame = new ErrorsFrame();
            errorsFrame.SetBinding(ErrorsFrame.ErrorsCollectionProperty, "Errors");

            // The Grid has a single cell that both children share. errorsFrame is added last, so
            // it is drawn on top of the scrolling content.
            Content = new Grid
            {
                Children =
                {
                    new StackLayout
                    {
                        Children =
                        {
                            header,
                            new ScrollView
                            {
                                Padding = new Thickness(20, 0, 20, 30),
                                Content = new StackLayout
                                {
                                    Spacing = 20,
                                    Children =
                                    {
                                        title,
                                        colors,
                                        new StackLayout
                                        {
                                            Orientation = StackOrientation.Horizontal,
                                            Spacing = 10,
                                            Children = { reset, save }
                                        }
                                    }
                                }
                            }
                        }
                    },
                    errorsFrame
                }
            };
        }

        /// <summary>
        /// One colour: its sample and "#RRGGBB"; a tap runs the page's SetColorCommand with it.
        /// </summary>
        private static object CreateColorRow()
        {
            var sample = new BoxView
            {
                WidthRequest = 40,
                HeightRequest = 40,
                CornerRadius = 7
            };
            // ColorCode is text such as "#336699", and the converter turns it into the sample's
            // colour.
            sample.SetBinding(BoxView.ColorProperty, "ColorCode", converter: new HexToColorConverter());

            var code = new Label { VerticalTextAlignment = TextAlignment.Center };
            code.SetBinding(Label.TextProperty, "ColorCode");

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 15,
                Children = { sample, code }
            };
            var tap = new TapGestureRecognizer();
            // Each row's binding context is its list item, so the command is taken from the
            // ViewModel of the nearest ContentPage ancestor, the page hosting the list.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SetColorCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            // The whole item, not only its code text, is passed to SetColorCommand.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            row.GestureRecognizers.Add(tap);
            return row;
        }

        /// <summary>
        /// A string goes to Color.FromHex, so "#336699" gives red 0x33, green 0x66 and blue 0x99.
        /// Any non-string value, null included, gives Color.Default.
        /// </summary>
        private sealed class HexToColorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is string hex ? Color.FromHex(hex) : Color.Default;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// ProvideValue gets no service provider, because outside XAML there is none to give. The
        /// returned binding is then set like any other binding.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
