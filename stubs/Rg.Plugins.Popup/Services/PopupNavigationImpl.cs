// Stand-in for the Rg.Plugins.Popup package: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// A real popup stack. Pushing parents the popup to the application's main page (so
    /// StaticResource/DynamicResource lookups reach the app resources) and sends it Appearing;
    /// removing sends Disappearing and undoes that parenting. The pages under a popup get no
    /// appearing calls: a popup covers them without replacing them. Call it on the main thread.
    /// </summary>
    public class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> stack = new List<PopupPage>();
        private readonly HashSet<PopupPage> parentedHere = new HashSet<PopupPage>();

        public PopupNavigationImpl()
        {
            PopupStack = new ReadOnlyCollection<PopupPage>(stack);
        }

        public event EventHandler<PopupNavigationEventArgs> Pushing;

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public event EventHandler<PopupNavigationEventArgs> Popping;

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack { get; }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            if (stack.Contains(page))
            {
                throw new InvalidOperationException("This popup is already in the PopupStack.");
            }

            var args = new PopupNavigationEventArgs(page, animate);
            Pushing?.Invoke(this, args);

            if (page.Parent == null)
            {
                Element parent = (Element)Application.Current?.MainPage ?? Application.Current;
                if (parent != null)
                {
                    page.Parent = parent;
                    parentedHere.Add(page);
                }
            }

            stack.Add(page);
            page.SendAppearing();
            Pushed?.Invoke(this, args);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
            {
                throw new InvalidOperationException("The PopupStack is empty.");
            }

            return RemovePageAsync(stack[stack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0)
            {
                await RemovePageAsync(stack[stack.Count - 1], animate);
            }
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            if (!stack.Contains(page))
            {
                throw new InvalidOperationException("This popup is not in the PopupStack.");
            }

            var args = new PopupNavigationEventArgs(page, animate);
            Popping?.Invoke(this, args);
            page.SendDisappearing();
            stack.Remove(page);

            if (parentedHere.Remove(page))
            {
                page.Parent = null;
            }

            Popped?.Invoke(this, args);
            return Task.CompletedTask;
        }
    }
}
