/*
 * Builds a phone layout for a financial page in code: a back link, title, balance, card number,
 * sum entry with payout and top-up buttons, an errors frame and a payment list. The Shell query
 * values "course_id" and "ispush" arrive through write-only properties that forward them to the
 * view model. Most controls bind by property name, but the commands and the payment collection are
 * read from ViewModel once, while the page is built. Each payment row comes from a template with a
 * name/price line, a type/date line and a separator.
 */
using System;
using bravirix.ViewModels.PagesViewModels;

using bravirix.Common.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty("CourseId", "course_id")]
    [QueryProperty("IsPush", "ispush")]
    public partial class FinancialInfoPageForPhone : BaseContentPage<FinancialInfoPageViewModel>
    {
        /// <summary>
        /// InitializeComponent reads ViewModel's commands and PaymentsCollection directly, so those
        /// objects must exist when the constructor body runs. Replacing them later is not picked up
        /// by the page.
        /// </summary>
        public FinancialInfoPageForPhone()
        {
            InitializeComponent();
        }

        public string CourseId
        {
            // The query value is URL-unescaped, so "a%20b" becomes "a b". A null value becomes an
            // empty string, so the view model never receives null.
            set => ViewModel.CourseId = Uri.UnescapeDataString(value ?? string.Empty);
        }

        public string IsPush
        {
            // Only the exact string "1" gives true. Values such as "true", "0" or null give false.
            set => ViewModel.IsPush = value == "1";
        }

        /// <summary>
        /// The page built in code: the balance, the payout card, the sum with payout and top-up,
        /// and the payment history.
        /// </summary>
        private void InitializeComponent()
        {
            var back = new Label { Text = "Common_BACK".TryTranslate(), AutomationId = "back" };
            back.GestureRecognizers.Add(new TapGestureRecognizer { Command = ViewModel.BackCommand });

            var title = new Label { Text = "Finance_Title".TryTranslate(), FontSize = 24, FontFamily = (string)GetResource("Bold") };

            var balance = new Label { AutomationId = "balance" };
            balance.SetBinding(Label.TextProperty, new Binding(nameof(FinancialInfoPageViewModel.Balance), stringFormat: "Finance_Balance".TryTranslate() + ": {0}"));

            var card = new CardNumberEntry();
            card.SetBinding(CardNumberEntry.CardNumberProperty, nameof(FinancialInfoPageViewModel.CardNumber));

            var sum = new Entry { Placeholder = "Finance_Sum".TryTranslate(), Keyboard = Keyboard.Numeric, AutomationId = "sum" };
            sum.SetBinding(Entry.TextProperty, nameof(FinancialInfoPageViewModel.Sum));

            var payout = new Button { Text = "Finance_Payout".TryTranslate(), AutomationId = "payout", Command = ViewModel.PayoutCommand };
            var topUp = new Button { Text = "Finance_TopUp".TryTranslate(), AutomationId = "topup", Command = ViewModel.TopUpCommand };

            var errors = new ErrorsFrame();
            errors.SetBinding(ErrorsFrame.ErrorsCollectionProperty, nameof(FinancialInfoPageViewModel.Errors));

            var payments = new CollectionView
            {
                ItemsSource = ViewModel.PaymentsCollection,
                ItemTemplate = CreateFinancialItemTemplate(),
                EmptyView = "Finance_Empty".TryTranslate()
            };

            Content = new StackLayout
            {
                Margin = new Thickness(20, 10),
                Spacing = 12,
                Children = { back, title, balance, card, sum, new StackLayout { Orientation = StackOrientation.Horizontal, Children = { payout, topUp } }, errors, payments }
            };
        }

        /// <summary>
        /// Looks up an application-level resource by key. Callers cast the font entries to string,
        /// so those resources must hold strings.
        /// </summary>
        private static object GetResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private static DataTemplate CreateFinancialItemTemplate()
        {
            // The factory runs for each row the list creates, so every row gets its own controls.
            // The bindings "Name", "Price", "Negative", "TypeName" and "Date" resolve against that
            // row's item.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontFamily = (string)GetResource("Bold"),
                    Margin = new Thickness(0, 0, 0, 3)
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var priceLabel = new Label
                {
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    FontFamily = (string)GetResource("Bold"),
                    Margin = new Thickness(0, 0, 0, 3)
                };
                // Column 1 is Auto width, so the price keeps its full width while the name in the
                // Star column is tail-truncated.
                Grid.SetColumn(priceLabel, 1);
                priceLabel.SetBinding(Label.TextProperty, "Price");
                // A dynamic resource keeps the colour in step if the resource dictionary entry
                // changes.
                priceLabel.SetDynamicResource(Label.TextColorProperty, "ThirdColor");
                // While the item's Negative value matches "True", the price turns from ThirdColor
                // to SecondColor. When it stops matching, the trigger restores ThirdColor.
                priceLabel.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Negative"),
                    Value = "True",
                    Setters =
                    {
                        new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("SecondColor") }
                    }
                });

                // The header sits in the fixed 35-unit first row. Its labels use End vertical
                // alignment, so they rest at the row's bottom.
                var headerGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    ColumnSpacing = 0,
                    Children = { nameLabel, priceLabel }
                };

                // The type text wraps to at most three lines. The right margin of 20 keeps it
                // clear of the date beside it.
                var typeLabel = new Label
                {
                    FontSize = 14,
                    FontFamily = (string)GetResource("Regular"),
                    MaxLines = 3,
                    LineBreakMode = LineBreakMode.WordWrap,
                    LineHeight = 0.9,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 3, 20, 0)
                };
                typeLabel.SetBinding(Label.TextProperty, "TypeName");
                typeLabel.SetDynamicResource(Label.TextColorProperty, "FifthColor");

                var dateLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = 14,
                    FontFamily = (string)GetResource("Regular"),
                    MaxLines = 1,
                    Margin = new Thickness(0, 3, 0, 0)
                };
                Grid.SetColumn(dateLabel, 1);
                dateLabel.SetBinding(Label.TextProperty, "Date");
                dateLabel.SetDynamicResource(Label.TextColorProperty, "FifthColor");

                var detailsGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    ColumnSpacing = 0,
                    Children = { typeLabel, dateLabel }
                };
                // The header grid stays in the default row 0. The details grid takes the
                // Auto-height row 1.
                Grid.SetRow(detailsGrid, 1);

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0)
                };
                // Row 2 is 20 high but the box is 1 high and aligned to Start. The line therefore
                // sits at the top of the row, with the rest left as spacing.
                Grid.SetRow(separator, 2);
                separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");

                // Rows are 35, Auto and 20 high, with no row spacing, so the gaps come only from
                // margins and the separator row.
                return new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 35 },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = 20 }
                    },
                    RowSpacing = 0,
                    Children = { headerGrid, detailsGrid, separator }
                };
            });
        }
    }
}
