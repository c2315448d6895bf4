/*
 * Builds in code the view for one message attachment as a one-cell grid holding an image preview
 * frame and a file-download row frame on top of each other. Triggers hide the preview when the
 * "IsImage" converter turns the item's Name into False and hide the file row when it turns it into
 * True. Both parts bind to the attachment item's Name and Link, and their taps go to the page view
 * model's OpenFileCommand with the item as the parameter. Resources must already hold "IsImage"
 * when this runs, because the cast reads that entry directly.
 */
using bravirix.ViewModels.PagesViewModels;
using Plugin.Badge;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [QueryProperty("CourseId", "course_id")]
    [QueryProperty("UserId", "user_id")]
    [QueryProperty("IsStudent", "isstudent")]
    [QueryProperty("Design", "design")]
    [QueryProperty("Name", "name")]
    [QueryProperty("IsStudentsPage", "isstudentspage")]
    public partial class ListOfMessagesPage : BaseContentPage<ListOfMessagesPageViewModel>
    {
        /// <summary>
        /// One attachment row; reads the "IsImage" converter from the page Resources made by the
        /// XAML.
        /// </summary>
        private object LoadAttachmentTemplate()
        {
            {
                // Preview box with a fixed size of 143 by 95 that sits at the bottom end of its
                // cell. Clipping keeps the AspectFill image inside the rounded corners of radius
                // 20.
                Frame imageFrame = new Frame
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 95,
                    WidthRequest = 143,
                    CornerRadius = 20,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    IsClippedToBounds = true,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Margin = new Thickness(0)
                };

                // The binding has no Source, so it reads Name from the row's BindingContext, which
                // is the attachment item. The converter's result is then compared with the
                // trigger's Value.
                imageFrame.Triggers.Add(new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding() { Converter = (IValueConverter)Resources["IsImage"], Path = "Name" }, 
                    Value = "False",
                    Setters = {
                            new Setter{ Property = Frame.IsVisibleProperty, Value = false }
                    }
                });

                // AspectFill crops the picture to cover the whole frame instead of leaving bars.
                Image image = new Image
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFill
                };

                // The item's Link supplies the picture shown in the preview.
                image.SetBinding(Image.SourceProperty, new Binding("Link"));

                TapGestureRecognizer imageTap = new TapGestureRecognizer();
               
                // The template's BindingContext is the item, so the command is found on the
                // BindingContext of the nearest ListOfMessagesPage ancestor, which is the page
                // view model.
                imageTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenFileCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListOfMessagesPage))));
                // Path "." passes the whole attachment item as the command parameter, not just one
                // of its properties.
                imageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding() { Path = "."  });
                image.GestureRecognizers.Add(imageTap);

                imageFrame.Content = image;


                // No HeightRequest is set, so the file row's height follows its icon and label.
                Frame fileFrame = new Frame
                {
                    WidthRequest = 143,
                    CornerRadius = 10,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End,
                    IsClippedToBounds = true,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Margin = new Thickness(0),
                    BackgroundColor = Color.Transparent
                };

                // This trigger mirrors the preview frame's trigger with Value "True", so each
                // frame is shown for the opposite result of the converter.
                fileFrame.Triggers.Add(new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding() { Converter = (IValueConverter)Resources["IsImage"], Path = "Name" },
                    Value = "True",
                    Setters = {
                            new Setter{ Property = Frame.IsVisibleProperty, Value = false }
                    }
                });


                // This recognizer is added to the grid inside the frame, so a tap anywhere on the
                // icon or the label opens the file.
                TapGestureRecognizer fileFrameTap = new TapGestureRecognizer();
                

                fileFrameTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenFileCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListOfMessagesPage))));
                fileFrameTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding() { Path = "." });


                // The row puts a round download icon beside the file name, with 10 units of
                // spacing between them.
                StackLayout fileRow = new StackLayout
                {
                    Margin = new Thickness(0),
                    Spacing = 10,
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                        new Frame
                        {
                            // A 40 by 40 frame with a corner radius of 20 draws a circle.
                            HasShadow = false,
                            MinimumHeightRequest = 40,
                            MinimumWidthRequest = 40,
                            CornerRadius = 20,
                            Padding = new Thickness(0),
                            Margin = new Thickness(0),
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 40,
                            WidthRequest = 40,
                            Content = new Image()
                            {
                                Source = "arrow_download",
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center
                            }
                        },
                        new Label()
                        {
                            FontSize = 17,
                            LineBreakMode = LineBreakMode.MiddleTruncation,
                            MaxLines = 2,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                            Margin = new Thickness(0),
                        }
                    }


                };

                // First() and Last() rely on the order of the children: the icon frame first and
                // the label last. Reordering them breaks the Frame cast on the next line. Dynamic
                // resources make the colours follow changes to the resources.
                fileRow.Children.First().SetDynamicResource(VisualElement.BackgroundColorProperty, "ThirdColor");
                ((Frame)fileRow.Children.First()).Content.SetDynamicResource(IconTintColorEffect.TintColorProperty, "FourthColor");
                // The label shows Name; MiddleTruncation keeps the start and end of long file
                // names visible.
                fileRow.Children.Last().SetBinding(Label.TextProperty, new Binding("Name"));

                Grid fileGrid = new Grid
                {
                    Children = { fileRow },
                };

                // The tap goes on the grid, not the frame, so it covers the whole row content.
                fileGrid.GestureRecognizers.Add(fileFrameTap);

                fileFrame.Content = fileGrid;


                // Both frames share the single cell of this grid, and the triggers decide which of
                // them is visible.
                return new Grid
                {
                    Children = { imageFrame, fileFrame },
                };
            }
        }
    }
}
