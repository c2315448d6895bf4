/*
 * Builds the notifications list's row template in code rather than XAML. Each row is a grid whose
 * badges, labels and delete icon bind to properties of the notification item, while its gesture
 * recognizers send the item itself to commands on the hosting page's ViewModel. A left swipe goes
 * to ShowDeleterCommand, a right swipe to HideDeleterCommand, a tap on the row to
 * NavigateFromNotificationCommand, and a tap on the delete icon to DeleteNotificationCommand. The
 * icon appears only while the item's HasDeleter is true. No state lives in the template; the item
 * and the page's ViewModel hold all of it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    using bravirix.ViewModels.PagesViewModels;
    using ReactiveUI.XamForms;

    public partial class NotificationsPage : BaseContentPage<NotificationsPageViewModel>
    {
        /// <summary>
        /// The factory lambda runs each time the list creates a row view, so every row gets its own
        /// element tree and its own gesture recognizers. Rows share only the resource lookups.
        /// </summary>
        private DataTemplate CreateSwipeNotificationItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Rows are title (Auto), body (Auto), date/delete (fixed 17) and separator (fixed
                // 5). Columns are badge (44), text (Star) and delete (25). The fixed 17 and 25
                // match the 17x25 delete container below, so changing one means changing the
                // other.
                var grid = new Grid
                {
                    Margin = new Thickness(1, 0),
                    BackgroundColor = Color.Transparent,
                    ColumnSpacing = 10,
                    RowSpacing = 10,
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        },
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        },
                        new RowDefinition
                        {
                            Height = new GridLength(17)
                        },
                        new RowDefinition
                        {
                            Height = new GridLength(5)
                        },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width = new GridLength(44)
                        },
                        new ColumnDefinition
                        {
                            Width = GridLength.Star
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(25)
                        }
                    },
                };

                // The row's BindingContext is the notification item, not the page. The command is
                // therefore found by walking up to the enclosing ContentPage and reading its
                // ViewModel property.
                var rowTapGestureRecognizer = new TapGestureRecognizer();
                rowTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding
                {
                    Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage)),
                    Path = "ViewModel.NavigateFromNotificationCommand"
                });
                // Path "." binds to the BindingContext itself, so the command receives the whole
                // notification item as its parameter.
                rowTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding
                {
                    Path = "."
                });
                // The tap is attached to the whole grid, so a tap anywhere on the row, badge and
                // labels included, raises the navigate command.
                grid.GestureRecognizers.Add(rowTapGestureRecognizer);

                // A left swipe sends the item to ShowDeleterCommand. It uses the same ancestor
                // lookup and "." parameter as the row tap.
                var rowLeftSwipeGestureRecognizer = new SwipeGestureRecognizer
                {
                    Direction = SwipeDirection.Left
                };
                rowLeftSwipeGestureRecognizer.SetBinding(SwipeGestureRecognizer.CommandProperty, new Binding
                {
                    Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage)),
                    Path = "ViewModel.ShowDeleterCommand"
                });
                rowLeftSwipeGestureRecognizer.SetBinding(SwipeGestureRecognizer.CommandParameterProperty, new Binding
                {
                    Path = "."
                });
                // Threshold is the minimum swipe distance in device-independent units. With 2,
                // even a very short horizontal drag counts as a swipe rather than being ignored.
                rowLeftSwipeGestureRecognizer.Threshold = 2;
                grid.GestureRecognizers.Add(rowLeftSwipeGestureRecognizer);

                // A right swipe sends the item to HideDeleterCommand, with the same short
                // threshold as the left swipe.
                var rowRightSwipeGestureRecognizer = new SwipeGestureRecognizer
                {
                    Direction = SwipeDirection.Right
                };
                rowRightSwipeGestureRecognizer.SetBinding(SwipeGestureRecognizer.CommandProperty, new Binding
                {
                    Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage)),
                    Path = "ViewModel.HideDeleterCommand"
                });
                rowRightSwipeGestureRecognizer.SetBinding(SwipeGestureRecognizer.CommandParameterProperty, new Binding
                {
                    Path = "."
                });
                rowRightSwipeGestureRecognizer.Threshold = 2;
                grid.GestureRecognizers.Add(rowRightSwipeGestureRecognizer);

                // The badge is a 44x44 container in column 0, the default column. It exactly fills
                // the 44-wide badge column, and Start keeps it top-aligned with the title.
                var buyCourseBadge = new Grid
                {
                    HeightRequest = 44,
                    WidthRequest = 44,
                    VerticalOptions = LayoutOptions.Start
                };
                // Spanning all four rows keeps the badge from being confined to the title row's
                // Auto height.
                Grid.SetRowSpan(buyCourseBadge, 4);
                // All four badge containers sit in the same cell, and each shows only while its
                // item flag is true. If several flags are true they draw on top of each other. If
                // none is, the 44 column stays empty but keeps its width.
                buyCourseBadge.SetBinding(Grid.IsVisibleProperty, new Binding
                {
                    Path = "IsBuyCourse"
                });

                // CornerRadius 22 is half of 44, which turns the frame into a circle. Opacity 0.2
                // makes it a faint tinted disk. The icon is a sibling rather than a child, so it
                // is not faded with the disk.
                var buyCourseCircle = new Frame
                {
                    HeightRequest = 44,
                    WidthRequest = 44,
                    MinimumHeightRequest = 44,
                    MinimumWidthRequest = 44,
                    CornerRadius = 22,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Opacity = 0.2,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                // A dynamic resource re-reads "EighthColor" whenever the application resources
                // change, so the disk follows theme switches without the row being rebuilt.
                buyCourseCircle.SetDynamicResource(VisualElement.BackgroundColorProperty, "EighthColor");

                buyCourseBadge.Children.Add(buyCourseCircle);

                var buyCourseIcon = new Image
                {
                    Source = "dollar_large_icon.png",
                    HeightRequest = 22,
                    WidthRequest = 22,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                // IconTintColorEffect recolors the image. It uses the same resource key as the
                // disk, so the icon and its background share one hue at different opacities.
                buyCourseIcon.SetDynamicResource(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, "EighthColor");

                // Children added later draw on top, so the icon must be added after the circle or
                // it would sit beneath the disk.
                buyCourseBadge.Children.Add(buyCourseIcon);

                grid.Children.Add(buyCourseBadge);

                // This badge repeats the same structure for IsNewStudent, using the users icon and
                // "ThirdColor".
                var newStudentBadge = new Grid
                {
                    HeightRequest = 44,
                    WidthRequest = 44,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRowSpan(newStudentBadge, 4);
                newStudentBadge.SetBinding(Grid.IsVisibleProperty, new Binding
                {
                    Path = "IsNewStudent"
                });

                var newStudentCircle = new Frame
                {
                    HeightRequest = 44,
                    WidthRequest = 44,
                    MinimumHeightRequest = 44,
                    MinimumWidthRequest = 44,
                    CornerRadius = 22,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Opacity = 0.2,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                newStudentCircle.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThirdColor");

                newStudentBadge.Children.Add(newStudentCircle);

                var newStudentIcon = new Image
                {
                    Source = "users_icon.png",
                    HeightRequest = 22,
                    WidthRequest = 22,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                newStudentIcon.SetDynamicResource(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, "ThirdColor");

                newStudentBadge.Children.Add(newStudentIcon);

                grid.Children.Add(newStudentBadge);

                // The IsBuyLesson badge reuses the dollar icon of the IsBuyCourse badge. The two
                // differ only by "SeventhColor" versus "EighthColor".
                var buyLessonBadge = new Grid
                {
                    HeightRequest = 44,
                    WidthRequest = 44,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRowSpan(buyLessonBadge, 4);
                buyLessonBadge.SetBinding(Grid.IsVisibleProperty, new Binding
                {
                    Path = "IsBuyLesson"
                });

                var buyLessonCircle = new Frame
                {
                    HeightRequest = 44,
                    WidthRequest = 44,
                    MinimumHeightRequest = 44,
                    MinimumWidthRequest = 44,
                    CornerRadius = 22,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Opacity = 0.2,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                buyLessonCircle.SetDynamicResource(VisualElement.BackgroundColorProperty, "SeventhColor");

                buyLessonBadge.Children.Add(buyLessonCircle);

                var buyLessonIcon = new Image
                {
                    Source = "dollar_large_icon.png",
                    HeightRequest = 22,
                    WidthRequest = 22,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                buyLessonIcon.SetDynamicResource(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, "SeventhColor");

                buyLessonBadge.Children.Add(buyLessonIcon);

                grid.Children.Add(buyLessonBadge);

                // The IsMailing badge follows the same pattern, using the messenger icon and
                // "SixthColor".
                var mailingBadge = new Grid
                {
                    HeightRequest = 44,
                    WidthRequest = 44,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRowSpan(mailingBadge, 4);
                mailingBadge.SetBinding(Grid.IsVisibleProperty, new Binding
                {
                    Path = "IsMailing"
                });

                var mailingCircle = new Frame
                {
                    HeightRequest = 44,
                    WidthRequest = 44,
                    MinimumHeightRequest = 44,
                    MinimumWidthRequest = 44,
                    CornerRadius = 22,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Opacity = 0.2,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                mailingCircle.SetDynamicResource(VisualElement.BackgroundColorProperty, "SixthColor");

                mailingBadge.Children.Add(mailingCircle);

                var mailingIcon = new Image
                {
                    Source = "messenger_icon.png",
                    HeightRequest = 22,
                    WidthRequest = 22,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                mailingIcon.SetDynamicResource(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, "SixthColor");

                mailingBadge.Children.Add(mailingIcon);

                grid.Children.Add(mailingBadge);

                // The title sits in row 0 and spans the text and delete columns, because the
                // delete control occupies only row 2.
                var labelTitle = new Label
                {
                    FontSize = 17,
                    VerticalOptions = LayoutOptions.Start
                };
                labelTitle.SetBinding(Label.TextProperty, "TitleNotification");
                Grid.SetColumn(labelTitle, 1);
                Grid.SetColumnSpan(labelTitle, 2);
                
                grid.Children.Add(labelTitle);

                // The body sits in row 1, also spanning columns 1 and 2. Its text color comes from
                // "FifthColor" so it follows theme changes.
                var labelBody = new Label
                {
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Start
                };
                labelBody.SetBinding(Label.TextProperty, "TextNotification");
                Grid.SetColumn(labelBody, 1);
                Grid.SetRow(labelBody, 1);
                Grid.SetColumnSpan(labelBody, 2);
                labelBody.SetDynamicResource(Label.TextColorProperty, "FifthColor");
                
                grid.Children.Add(labelBody);

                // The date occupies only column 1 of row 2, leaving column 2 of that row for the
                // delete control.
                var labelDate = new Label
                {
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Start
                };
                labelDate.SetBinding(Label.TextProperty, "DateNotification");
                Grid.SetColumn(labelDate, 1);
                Grid.SetRow(labelDate, 2);
                labelDate.SetDynamicResource(Label.TextColorProperty, "FifthColor");
                // Unlike the dynamic resources, this is a one-time lookup when the row is created.
                // The ResourceDictionary indexer throws if "Regular" is missing, and `as string`
                // yields null for a non-string value, which leaves the default font.
                labelDate.FontFamily = Application.Current.Resources["Regular"] as string;
                grid.Children.Add(labelDate);

                // This 17x25 container fills the fixed date-row height and delete-column width
                // exactly.
                var deleterContainer = new Grid
                {
                    HeightRequest = 17,
                    WidthRequest = 25
                };
                Grid.SetColumn(deleterContainer, 2);
                Grid.SetRow(deleterContainer, 2);
                // Visibility follows the item's HasDeleter, which is the flag the swipe commands
                // are expected to drive through the item.
                deleterContainer.SetBinding(VisualElement.IsVisibleProperty, "HasDeleter");

                // The container has its own tap recognizer bound to DeleteNotificationCommand,
                // again passing the item via ".".
                var deleterTapGestureRecognizer = new TapGestureRecognizer();
                deleterTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding
                {
                    Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage)),
                    Path = "ViewModel.DeleteNotificationCommand"
                });
                deleterTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding
                {
                    Path = "."
                });
                deleterContainer.GestureRecognizers.Add(deleterTapGestureRecognizer);

                // The 15x15 icon is aligned to the end with a 2-unit right margin, so it sits near
                // the row's right edge inside the 25-wide column.
                var deleteIcon = new Image
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 15,
                    HeightRequest = 15,
                    Margin = new Thickness(0, 0, 2, 0),
                    Source = "close_large_icon.png",
                };
                deleteIcon.SetDynamicResource(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, "SecondColor");

                deleterContainer.Children.Add(deleteIcon);

                grid.Children.Add(deleterContainer);

                // The separator is 1 unit tall and pinned to the bottom of the fixed 5-unit row 3.
                // It spans all three columns, so it runs under the badge as well.
                var separator = new BoxView
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(0),
                };
                Grid.SetRow(separator, 3);
                Grid.SetColumnSpan(separator, 3);
                separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");

                grid.Children.Add(separator);

                // The same grid serves as the row view, its layout root and the owner of all three
                // row-level gesture recognizers.
                return grid;
            });
        }
    }
}
