using System.Collections.Generic;
using bravirix.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;


namespace bravirix.Views.Cells {
    
    
    public partial class CourseStructureItemCell : ContentView {
        
        private void InitializeComponent() {
            var resources = new ResourceDictionary();
            resources.Add("HalfDoubleValue", new HalfDoubleValueConverter());
            Resources = resources;

            var rootLayout = new LightGrid();
            var sectionContentLayout = new StackLayout();
            var sectionHeaderLayout = new LightGrid();
            var sectionTitleLayout = new LightGrid();
            var sectionControlLayout = new StackLayout();
            var lessonsCollectionLayout = new StackLayout();

            var nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            RegisterElementName(nameScope, "this", this);
            RegisterElementName(nameScope, "SectionTitleLayout", sectionTitleLayout);
            RegisterElementName(nameScope, "SectionControlLayout", sectionControlLayout);
            RegisterElementName(nameScope, "LessonsCollectionLayout", lessonsCollectionLayout);
            this.@this = this;
            SectionTitleLayout = sectionTitleLayout;
            SectionControlLayout = sectionControlLayout;
            LessonsCollectionLayout = lessonsCollectionLayout;

            rootLayout.RowDefinitions = new RowDefinitionCollection {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            };
            rootLayout.RowSpacing = 0;
            rootLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var sectionDropRecognizer = new DropGestureRecognizer { AllowDrop = true };
            sectionDropRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandProperty, PageBinding("ViewModel.SectionDragOverCommand"));
            sectionDropRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding("."));
            sectionDropRecognizer.SetBinding(DropGestureRecognizer.DropCommandProperty, PageBinding("ViewModel.SectionDropCommand"));
            sectionDropRecognizer.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding("."));
            sectionDropRecognizer.SetBinding(DropGestureRecognizer.DragLeaveCommandProperty, PageBinding("ViewModel.SectionDragLeaveCommand"));
            sectionDropRecognizer.SetBinding(DropGestureRecognizer.DragLeaveCommandParameterProperty, new Binding("."));
            rootLayout.GestureRecognizers.Add(sectionDropRecognizer);

            var sectionDragRecognizer = new DragGestureRecognizer();
            sectionDragRecognizer.SetBinding(DragGestureRecognizer.CanDragProperty, new Binding("IsVisible", source: sectionControlLayout));
            sectionDragRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, PageBinding("ViewModel.SectionDragStartingCommand"));
            sectionDragRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding("."));
            rootLayout.GestureRecognizers.Add(sectionDragRecognizer);

            var dividerLine = new Line();
            Grid.SetRow(dividerLine, 0);
            dividerLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFirstSection", converter: (IValueConverter)GetStaticResource("IsNot")));
            dividerLine.X1 = 28;
            dividerLine.Y1 = 0;
            dividerLine.X2 = 28;
            dividerLine.Y2 = 10;
            dividerLine.StrokeThickness = 2;
            dividerLine.SetDynamicResource(Shape.StrokeProperty, "SecondColorBrush");
            dividerLine.HorizontalOptions = LayoutOptions.Start;
            dividerLine.VerticalOptions = LayoutOptions.Fill;
            rootLayout.Children.Add(dividerLine);

            Grid.SetRow(sectionContentLayout, 1);
            sectionContentLayout.Spacing = 0;
            sectionContentLayout.Margin = new Thickness(0);
            sectionContentLayout.SetDynamicResource(BorderEffect.BackgroundContentColorProperty, "FourthColor");
            sectionContentLayout.SetValue(BorderEffect.RadiusProperty, new CornerRadius(10));

            var draggedOverTrigger = new DataTrigger(typeof(StackLayout)) { Binding = new Binding("IsBeingDraggedOver"), Value = "True" };
            draggedOverTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 60, 0, 0) });
            sectionContentLayout.Triggers.Add(draggedOverTrigger);

            var draggedDownTrigger = new DataTrigger(typeof(StackLayout)) { Binding = new Binding("IsBeingDraggedDown"), Value = "True" };
            draggedDownTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, 60) });
            sectionContentLayout.Triggers.Add(draggedDownTrigger);

            sectionHeaderLayout.ColumnDefinitions = new ColumnDefinitionCollection {
                new ColumnDefinition { Width = new GridLength(56) },
                new ColumnDefinition { Width = GridLength.Star }
            };
            sectionHeaderLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SectionId", converter: (IValueConverter)GetStaticResource("IsNotZero")));
            sectionHeaderLayout.InputTransparent = true;
            sectionHeaderLayout.CascadeInputTransparent = false;
            sectionHeaderLayout.ColumnSpacing = 0;
            sectionHeaderLayout.Margin = new Thickness(0);

            var sectionTouchLayout = new LightGrid();
            Grid.SetColumn(sectionTouchLayout, 0);
            Grid.SetColumnSpan(sectionTouchLayout, 2);
            sectionTouchLayout.InputTransparent = false;
            sectionTouchLayout.HorizontalOptions = LayoutOptions.Fill;
            sectionTouchLayout.VerticalOptions = LayoutOptions.Fill;
            sectionTouchLayout.Margin = new Thickness(0);

            var controlVisibleTrigger = new DataTrigger(typeof(LightGrid)) { Binding = new Binding("ControlIsVisible"), Value = "True" };
            controlVisibleTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 44, 0) });
            sectionTouchLayout.Triggers.Add(controlVisibleTrigger);

            var sectionTapRecognizer = new TapGestureRecognizer();
            sectionTapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding("ViewModel.SectionControlShowCommand"));
            sectionTapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            sectionTouchLayout.GestureRecognizers.Add(sectionTapRecognizer);

            var swipeLeftRecognizer = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            swipeLeftRecognizer.SetBinding(SwipeGestureRecognizer.CommandProperty, PageBinding("ViewModel.SectionControlShowCommand"));
            swipeLeftRecognizer.SetBinding(SwipeGestureRecognizer.CommandParameterProperty, new Binding("."));
            swipeLeftRecognizer.Threshold = 2;
            sectionTouchLayout.GestureRecognizers.Add(swipeLeftRecognizer);

            var swipeRightRecognizer = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            swipeRightRecognizer.SetBinding(SwipeGestureRecognizer.CommandProperty, PageBinding("ViewModel.SectionControlHideCommand"));
            swipeRightRecognizer.SetBinding(SwipeGestureRecognizer.CommandParameterProperty, new Binding("."));
            swipeRightRecognizer.Threshold = 2;
            sectionTouchLayout.GestureRecognizers.Add(swipeRightRecognizer);
            sectionHeaderLayout.Children.Add(sectionTouchLayout);

            var sectionMarkerLayout = new LightGrid();
            Grid.SetColumn(sectionMarkerLayout, 0);
            sectionMarkerLayout.RowDefinitions = new RowDefinitionCollection {
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Star }
            };
            sectionMarkerLayout.RowSpacing = 0;
            sectionMarkerLayout.InputTransparent = true;
            sectionMarkerLayout.CascadeInputTransparent = true;

            var sectionLineBoxView = new BoxView();
            Grid.SetRow(sectionLineBoxView, 1);
            sectionLineBoxView.WidthRequest = 2;
            sectionLineBoxView.SetBinding(VisualElement.IsVisibleProperty, new Binding("LessonCollection.Count", converter: (IValueConverter)GetStaticResource("IsNotZero")));
            sectionLineBoxView.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height", converter: (IValueConverter)GetStaticResource("HalfDoubleValue"), source: sectionTitleLayout));
            sectionLineBoxView.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondColor");
            sectionLineBoxView.HorizontalOptions = LayoutOptions.Center;
            sectionLineBoxView.VerticalOptions = LayoutOptions.End;
            sectionMarkerLayout.Children.Add(sectionLineBoxView);

            var circleView = new Ascetic.UI.CustomControl();
            Grid.SetRow(circleView, 0);
            Grid.SetRowSpan(circleView, 2);
            circleView.SetValue(Ascetic.UI.CustomControl.BorderWidthProperty, 4d);
            circleView.WidthRequest = 18;
            circleView.HeightRequest = 18;
            circleView.SetDynamicResource(Ascetic.UI.CustomControl.BackgroundColorProperty, "FourthColor");
            circleView.SetDynamicResource(Ascetic.UI.CustomControl.BorderColorProperty, "SecondColor");
            circleView.HorizontalOptions = LayoutOptions.Center;
            circleView.VerticalOptions = LayoutOptions.Center;
            circleView.SetValue(Ascetic.UI.CustomControl.CustomPainterProperty, new Ascetic.UI.CirclePainter());
            sectionMarkerLayout.Children.Add(circleView);
            sectionHeaderLayout.Children.Add(sectionMarkerLayout);

            Grid.SetColumn(sectionTitleLayout, 1);
            sectionTitleLayout.RowSpacing = 0;
            sectionTitleLayout.InputTransparent = true;
            sectionTitleLayout.CascadeInputTransparent = true;

            var sectionTitleLabel = new Label();
            sectionTitleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            sectionTitleLabel.FontSize = 11;
            sectionTitleLabel.FontFamily = (string)GetStaticResource("Medium");
            sectionTitleLabel.TextTransform = TextTransform.Uppercase;
            sectionTitleLabel.LineBreakMode = LineBreakMode.WordWrap;
            sectionTitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            sectionTitleLabel.VerticalTextAlignment = TextAlignment.Center;
            sectionTitleLabel.Margin = new Thickness(0, 22, 20, 22);
            sectionTitleLayout.Children.Add(sectionTitleLabel);
            sectionHeaderLayout.Children.Add(sectionTitleLayout);

            Grid.SetColumn(sectionControlLayout, 0);
            Grid.SetColumnSpan(sectionControlLayout, 2);
            sectionControlLayout.Orientation = StackOrientation.Horizontal;
            sectionControlLayout.Spacing = 10;
            sectionControlLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ControlIsVisible"));
            sectionControlLayout.BackgroundColor = Color.Transparent;
            sectionControlLayout.InputTransparent = true;
            sectionControlLayout.CascadeInputTransparent = false;
            sectionControlLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            sectionControlLayout.VerticalOptions = LayoutOptions.Fill;
            sectionControlLayout.Margin = new Thickness(0, 0, 20, 0);

            var transparentBoxView = new BoxView {
                InputTransparent = true,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            sectionControlLayout.Children.Add(transparentBoxView);

            var sectionButtonsLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                InputTransparent = true,
                CascadeInputTransparent = false
            };
            sectionButtonsLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
            sectionButtonsLayout.HorizontalOptions = LayoutOptions.End;
            sectionButtonsLayout.VerticalOptions = LayoutOptions.Fill;
            sectionButtonsLayout.Spacing = 20;

            var editSectionButton = new ImageButton {
                Source = ImageSource.FromFile("edit_icon.png"),
                Aspect = Aspect.AspectFit,
                WidthRequest = 22,
                HeightRequest = 22,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent
            };
            editSectionButton.SetBinding(ImageButton.CommandProperty, PageBinding("ViewModel.OpenPopupManagementSectionCommand"));
            editSectionButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            editSectionButton.SetDynamicResource(ImageButtonTintEffectParameters.TintColorProperty, "SecondColor");
            editSectionButton.HorizontalOptions = LayoutOptions.End;
            editSectionButton.VerticalOptions = LayoutOptions.Center;
            editSectionButton.Margin = new Thickness(5, 0, 0, 0);
            editSectionButton.Effects.Add(new ImageButtonTintEffect());
            sectionButtonsLayout.Children.Add(editSectionButton);

            var addLessonButton = new ImageButton {
                Source = ImageSource.FromFile("add_large_icon.png"),
                Aspect = Aspect.AspectFit,
                WidthRequest = 19,
                HeightRequest = 20,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent
            };
            addLessonButton.SetBinding(ImageButton.CommandProperty, PageBinding("ViewModel.OpenPopupAddLessonToSectionCommand"));
            addLessonButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            addLessonButton.SetDynamicResource(ImageButtonTintEffectParameters.TintColorProperty, "SecondColor");
            addLessonButton.HorizontalOptions = LayoutOptions.End;
            addLessonButton.VerticalOptions = LayoutOptions.Center;
            addLessonButton.Effects.Add(new ImageButtonTintEffect());
            sectionButtonsLayout.Children.Add(addLessonButton);

            var deleteSectionButton = new ImageButton {
                Source = ImageSource.FromFile("trash_icon.png"),
                Aspect = Aspect.AspectFit,
                WidthRequest = 22,
                HeightRequest = 24,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent
            };
            deleteSectionButton.SetBinding(ImageButton.CommandProperty, PageBinding("ViewModel.DeleteSectionCommand"));
            deleteSectionButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            deleteSectionButton.SetDynamicResource(ImageButtonTintEffectParameters.TintColorProperty, "SecondColor");
            deleteSectionButton.HorizontalOptions = LayoutOptions.End;
            deleteSectionButton.VerticalOptions = LayoutOptions.Center;
            deleteSectionButton.Effects.Add(new ImageButtonTintEffect());
            sectionButtonsLayout.Children.Add(deleteSectionButton);

            var moveDragArea = new ImageButton {
                Source = ImageSource.FromFile("move_icon.png"),
                Aspect = Aspect.AspectFit,
                InputTransparent = true,
                WidthRequest = 24,
                HeightRequest = 24,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent
            };
            moveDragArea.SetDynamicResource(ImageButtonTintEffectParameters.TintColorProperty, "SecondColor");
            moveDragArea.HorizontalOptions = LayoutOptions.End;
            moveDragArea.VerticalOptions = LayoutOptions.Center;
            moveDragArea.Effects.Add(new ImageButtonTintEffect());
            sectionButtonsLayout.Children.Add(moveDragArea);

            sectionControlLayout.Children.Add(sectionButtonsLayout);
            sectionHeaderLayout.Children.Add(sectionControlLayout);
            sectionContentLayout.Children.Add(sectionHeaderLayout);

            var sectionEndLayout = new LightGrid {
                HeightRequest = 3,
                BackgroundColor = Color.Transparent
            };
            sectionEndLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SectionId", converter: (IValueConverter)GetStaticResource("IsZero")));
            sectionContentLayout.Children.Add(sectionEndLayout);

            var lessonDropPlaceholder = new LightGrid();
            lessonDropPlaceholder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLessonBeingDraggedDown"));
            lessonDropPlaceholder.HeightRequest = 60;
            lessonDropPlaceholder.BackgroundColor = Color.Transparent;
            sectionContentLayout.Children.Add(lessonDropPlaceholder);

            lessonsCollectionLayout.Orientation = StackOrientation.Vertical;
            lessonsCollectionLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("LessonCollection.Count", converter: (IValueConverter)GetStaticResource("IsNotZero")));
            lessonsCollectionLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("LessonCollection"));
            lessonsCollectionLayout.HorizontalOptions = LayoutOptions.Fill;
            lessonsCollectionLayout.VerticalOptions = LayoutOptions.Fill;
            lessonsCollectionLayout.Spacing = 0;

            var lessonTemplate = new DataTemplate();
            var lessonTemplateLoader = new LessonItemTemplate();
            lessonTemplateLoader.parentValues = new object[] {
                lessonTemplate,
                lessonsCollectionLayout,
                sectionContentLayout,
                rootLayout,
                this
            };
            lessonTemplateLoader.root = this;
            ((global::Xamarin.Forms.Internals.IDataTemplate)lessonTemplate).LoadTemplate = lessonTemplateLoader.LoadDataTemplate;
            BindableLayout.SetItemTemplate(lessonsCollectionLayout, lessonTemplate);
            sectionContentLayout.Children.Add(lessonsCollectionLayout);

            rootLayout.Children.Add(sectionContentLayout);
            Content = rootLayout;
        }

        private static void RegisterElementName(global::Xamarin.Forms.Internals.INameScope nameScope, string name, Element element) {
            nameScope.RegisterName(name, element);
            // A StyleId that was already set is kept. Only an unset one takes the registered name.
            if (element.StyleId == null) {
                element.StyleId = name;
            }
        }

        private static Binding PageBinding(string path) {
            return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage)));
        }

        private object GetStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            // Unlike the lesson template's lookup, a missing key throws here, so the cell fails
            // while it is being built.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
