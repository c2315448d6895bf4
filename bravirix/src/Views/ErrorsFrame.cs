/*
 * Shows a bound error collection as stacked labels. When the collection is replaced, Attach moves
 * the CollectionChanged subscription from the old collection to the new one and rebuilds at once.
 * OnErrorsChanged rebuilds every line from the whole collection on each change. The bound object
 * must also be IEnumerable to produce lines; otherwise the frame stays hidden.
 */
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// Shows the view model's errors, one line each; hidden while there are none.
    /// </summary>
    public class ErrorsFrame : ContentView
    {
        public static readonly BindableProperty ErrorsCollectionProperty = BindableProperty.Create(
            nameof(ErrorsCollection), typeof(INotifyCollectionChanged), typeof(ErrorsFrame), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ErrorsFrame)bindable).Attach((INotifyCollectionChanged)oldValue, (INotifyCollectionChanged)newValue));

        private readonly StackLayout lines = new StackLayout { Spacing = 4 };

        public ErrorsFrame()
        {
            // The frame starts hidden, and OnErrorsChanged is what sets its visibility.
            IsVisible = false;
            VerticalOptions = LayoutOptions.End;
            Margin = new Thickness(20);
            var frame = new Frame { CornerRadius = 7, HasShadow = false, Content = lines };
            frame.SetDynamicResource(BackgroundColorProperty, "SeventhColor");
            Content = frame;
        }

        public INotifyCollectionChanged ErrorsCollection
        {
            get => (INotifyCollectionChanged)GetValue(ErrorsCollectionProperty);
            set => SetValue(ErrorsCollectionProperty, value);
        }

        private void Attach(INotifyCollectionChanged oldValue, INotifyCollectionChanged newValue)
        {
            if (oldValue != null)
            {
                // Unsubscribing stops a collection that is no longer bound from rewriting these
                // lines.
                oldValue.CollectionChanged -= OnErrorsChanged;
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += OnErrorsChanged;
            }
            // The direct call uses the new collection as sender, so the lines match it at once; a
            // null collection clears them and hides the frame.
            OnErrorsChanged(newValue, null);
        }

        private void OnErrorsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change clears and rebuilds the lines, so the event arguments are never read,
            // which is why null can be passed.
            lines.Children.Clear();
            foreach (var error in (sender as System.Collections.IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                // A null error still adds an empty label, which counts toward keeping the frame
                // visible.
                var label = new Label { Text = error?.ToString() };
                label.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");
                lines.Children.Add(label);
            }
            IsVisible = lines.Children.Count > 0;
        }
    }
}
