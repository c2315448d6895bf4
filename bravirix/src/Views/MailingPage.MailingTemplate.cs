/*
 * Builds, in code, the view for one mailing item: a faded rounded background behind a card grid
 * holding an icon, a status caption and value, a three-dot menu, a title with an underline, and
 * sent and read counters. Texts bind to the item's context (State, Title, Send, Read, IconColor),
 * while colours come from dynamic resources, so they follow resource changes at runtime. The menu
 * tap takes its command from the enclosing ContentPage's ViewModel and passes the item as the
 * parameter. Static helpers build the repeated dots and counter labels, and Translate turns a
 * TranslateExtension into a binding.
 */
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace bravirix.Views
{
    public partial class MailingPage : BaseContentPage<MailingViewModel>
    {
        private sealed partial class MailingTemplate
        {
            /// <summary>
            /// Each call builds a fresh tree of controls, so no two items share control instances.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The root grid has no row or column definitions, so the background and the card
                // share one cell; the background is added first and is drawn behind the card.
                var root = new LightGrid();

                // The height is fixed at 246 and does not follow the card, so changing card rows
                // or margins will not resize this background.
                var background = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 246,
                    VerticalOptions = LayoutOptions.Start,
                    CornerRadius = 10,
                    Opacity = 0.3
                };
                background.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
                root.Children.Add(background);

                // The columns are 50 for the icon, the rest for the status and 43 for the menu;
                // the rows are 50 header, 94 title and 66 counters. The right margin is 0, so the
                // separator and the dots keep their own right margin of 20.
                var card = new LightGrid
                {
                    Margin = new Thickness(18, 20, 0, 20),
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 50 },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = 43 }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 50 },
                        new RowDefinition { Height = 94 },
                        new RowDefinition { Height = 66 }
                    }
                };

                // A CornerRadius of half the 50 size makes a circle; with no Grid settings it sits
                // in row 0, column 0.
                var iconCircle = new BoxView
                {
                    HeightRequest = 50,
                    WidthRequest = 50,
                    CornerRadius = 25
                };
                iconCircle.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondColor");
                card.Children.Add(iconCircle);

                // Shares the circle's cell and is centred over it; the translations shift it one
                // unit left and one unit down.
                var sendIcon = new Image
                {
                    HeightRequest = 22,
                    WidthRequest = 22,
                    Source = "send_icon.png",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TranslationX = -1,
                    TranslationY = 1
                };
                // Binds the attached tint property to the item's IconColor, so each item can
                // colour its icon.
                sendIcon.SetBinding(ImageTintEffectParameters.TintColorProperty, new Binding("IconColor"));
                card.Children.Add(sendIcon);

                var statusStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0,
                    Margin = new Thickness(14, 0),
                    Orientation = StackOrientation.Vertical
                };
                // Column 1 of the header row; the row is left at its default of 0.
                Grid.SetColumn(statusStack, 1);

                var statusCaption = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 11,
                    CharacterSpacing = 0.5
                };
                // The "{0}:" format adds a colon after the translated text.
                statusCaption.SetBinding(Label.TextProperty, Translate("Mailing_Status", "{0}:"));
                statusCaption.SetDynamicResource(Label.TextColorProperty, "FifthColor");
                statusStack.Children.Add(statusCaption);

                var statusValue = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 11,
                    CharacterSpacing = 0.5
                };
                statusValue.SetBinding(Label.TextProperty, new Binding("State"));
                statusValue.SetDynamicResource(Label.TextColorProperty, "SecondColor");
                statusStack.Children.Add(statusValue);

                card.Children.Add(statusStack);

                // The 43 by 50 size matches the menu column and the header row, so the whole
                // corner cell is the tap area.
                var menu = new LightGrid
                {
                    AutomationId = "mailingMenu",
                    WidthRequest = 43,
                    HeightRequest = 50
                };
                Grid.SetColumn(menu, 2);

                var menuTap = new TapGestureRecognizer();
                // The item is the binding context here, so the command is found by walking up to
                // the ContentPage and reading its ViewModel.ContextMenuCommand.
                menuTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("ViewModel.ContextMenuCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                // "." passes the bound item itself to the command.
                menuTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                menu.GestureRecognizers.Add(menuTap);

                // Three dots at the top (17 down), middle and bottom (18 up), all 20 in from the
                // right, form a vertical ellipsis.
                menu.Children.Add(CreateMenuDot(LayoutOptions.Start, new Thickness(0, 17, 20, 0)));
                menu.Children.Add(CreateMenuDot(LayoutOptions.Center, new Thickness(0, 0, 20, 0)));
                menu.Children.Add(CreateMenuDot(LayoutOptions.End, new Thickness(0, 0, 20, 18)));

                card.Children.Add(menu);

                var title = new Label
                {
                    FontSize = 20,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Spans all three columns of the 94-high middle row.
                Grid.SetColumnSpan(title, 3);
                Grid.SetRow(title, 1);
                title.SetBinding(Label.TextProperty, new Binding("Title"));
                card.Children.Add(title);

                // Placed in the title's row and aligned to End, so it draws as a 1-high line under
                // the title.
                var separator = new BoxView
                {
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 20, 0)
                };
                Grid.SetColumnSpan(separator, 3);
                Grid.SetRow(separator, 1);
                separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
                card.Children.Add(separator);

                // Two equal columns, one for sent and one for read; the 23 caption row and 43
                // value row add up to the card's 66 counter row.
                var counters = new LightGrid
                {
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 23 },
                        new RowDefinition { Height = 43 }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                Grid.SetColumnSpan(counters, 3);
                Grid.SetRow(counters, 2);

                var sendCaption = CreateCounterCaption("Mailing_Send");
                counters.Children.Add(sendCaption);

                var sendValue = CreateCounterValue("Send");
                Grid.SetRow(sendValue, 1);
                counters.Children.Add(sendValue);

                var readCaption = CreateCounterCaption("Mailing_Read");
                readCaption.Margin = new Thickness(0);
                Grid.SetColumn(readCaption, 1);
                counters.Children.Add(readCaption);

                var readValue = CreateCounterValue("Read");
                readValue.Margin = new Thickness(0);
                Grid.SetColumn(readValue, 1);
                Grid.SetRow(readValue, 1);
                counters.Children.Add(readValue);

                card.Children.Add(counters);

                root.Children.Add(card);

                return root;
            }

            /// <summary>
            /// A 3 by 3 box with CornerRadius 1.5 is drawn as a round dot. InputTransparent lets
            /// taps on a dot reach the menu grid's recognizer.
            /// </summary>
            private static BoxView CreateMenuDot(LayoutOptions verticalOptions, Thickness margin)
            {
                var dot = new BoxView
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = verticalOptions,
                    CornerRadius = 1.5,
                    WidthRequest = 3,
                    HeightRequest = 3,
                    Margin = margin,
                    InputTransparent = true
                };
                dot.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondColor");
                return dot;
            }

            /// <summary>
            /// Passes no format, so the caption shows only the translated text.
            /// </summary>
            private static Label CreateCounterCaption(string textKey)
            {
                var caption = new Label
                {
                    FontSize = 11,
                    CharacterSpacing = 0.5,
                    VerticalOptions = LayoutOptions.End
                };
                caption.SetBinding(Label.TextProperty, Translate(textKey, null));
                caption.SetDynamicResource(Label.TextColorProperty, "FifthColor");
                return caption;
            }

            private static Label CreateCounterValue(string path)
            {
                var value = new Label
                {
                    FontSize = 27,
                    VerticalOptions = LayoutOptions.End
                };
                // FallbackValue "0" is shown when the path cannot be resolved on the context, for
                // example when the property is missing.
                value.SetBinding(Label.TextProperty, new Binding(path) { FallbackValue = "0" });
                value.SetDynamicResource(Label.TextColorProperty, "SecondColor");
                return value;
            }

            private static BindingBase Translate(string text, string stringFormat)
            {
                var extension = new TranslateExtension
                {
                    Text = text,
                    StringFormat = stringFormat
                };
                // No XAML parse context exists here, so the extension gets a null service
                // provider; its result becomes the label's text binding.
                return extension.ProvideValue(null);
            }
        }
    }
}
