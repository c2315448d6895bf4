// Stand-in for the ReactiveUI.XamForms package: only the members this app calls.
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using ReactiveUI;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    /// <summary>
    /// Tells ReactiveUI when a Xamarin.Forms view is active, so WhenActivated blocks run: a Page is
    /// active between its Appearing and Disappearing events; any other Element while it has a Parent.
    /// </summary>
    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        public int GetAffinityForView(Type view)
        {
            return typeof(Element).IsAssignableFrom(view) ? 10 : 0;
        }

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            if (view is Page page)
            {
                var appearing = Observable.FromEventPattern<EventHandler, EventArgs>(h => page.Appearing += h, h => page.Appearing -= h)
                    .Select(_ => true);
                var disappearing = Observable.FromEventPattern<EventHandler, EventArgs>(h => page.Disappearing += h, h => page.Disappearing -= h)
                    .Select(_ => false);
                return appearing.Merge(disappearing).DistinctUntilChanged();
            }

            if (view is Element element)
            {
                return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => element.PropertyChanged += h, h => element.PropertyChanged -= h)
                    .Where(e => e.EventArgs.PropertyName == nameof(Element.Parent))
                    .Select(_ => element.Parent != null)
                    .StartWith(element.Parent != null)
                    .DistinctUntilChanged();
            }

            return Observable.Empty<bool>();
        }
    }
}
