// Stand-in for the part of Xamarin.Forms' Android renderers that keeps the current page live: the
// Shell's current content page is created, and pages get Appearing/Disappearing as the user moves.
using System;
using System.ComponentModel;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Follows Application.MainPage and, for a Shell, its current item, section, content and
    /// navigation stack. Whenever the page on screen changes, the old page gets SendDisappearing
    /// and the new one SendAppearing (Page ignores a repeated call, so Xamarin.Forms' own calls and
    /// these never double up). Popups are not pages on screen here: a popup covers the current page
    /// without changing it.
    /// </summary>
    internal sealed class PageTracker
    {
        private readonly Application application;
        private Page root;
        private Shell shell;
        private bool shown;
        private bool updating;
        private bool dirty;
        private bool posted;
        private bool detached;

        public PageTracker(Application application)
        {
            this.application = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            AttachRoot();
        }

        public Application Application
        {
            get { return application; }
        }

        /// <summary>
        /// The page on screen as last updated.
        /// </summary>
        public Page Current { get; private set; }

        public void Detach()
        {
            detached = true;
            application.PropertyChanged -= OnApplicationPropertyChanged;
            AttachShell(null);
        }

        /// <summary>
        /// The app has started: its main page and current page appear.
        /// </summary>
        public void Show()
        {
            shown = true;
            root = null;
            AttachRoot();
            Update();
        }

        /// <summary>
        /// Works out the page on screen and sends the appearing calls if it changed.
        /// </summary>
        public void Update()
        {
            if (detached || !shown)
            {
                return;
            }

            if (updating)
            {
                dirty = true;
                return;
            }

            updating = true;
            try
            {
                var rounds = 0;
                do
                {
                    dirty = false;
                    AttachRoot();
                    Page page = null;
                    try
                    {
                        page = Leaf(application.MainPage);
                    }
                    catch (Exception e)
                    {
                        Host.Fail("creating the current page", e);
                    }

                    if (page != Current)
                    {
                        var old = Current;
                        Current = page;
                        Send(old, false);
                        if (page != null)
                        {
                            EnablePlatform(page);
                            Send(page, true);
                        }
                    }
                }
                while (dirty && ++rounds < 20);
            }
            finally
            {
                updating = false;
            }
        }

        /// <summary>
        /// The page a user sees inside a page: a Shell's current page (creating the current
        /// ShellContent's page from its template), the top of a navigation or modal stack, a
        /// tabbed page's current page, a flyout page's detail.
        /// </summary>
        internal static Page Leaf(Page page)
        {
            var guard = 0;
            while (page != null && guard++ < 32)
            {
                var modal = ModalTop(page);
                if (modal != null)
                {
                    page = modal;
                    continue;
                }

                switch (page)
                {
                    case Shell shell:
                        var content = shell.CurrentItem?.CurrentItem?.CurrentItem;
                        if (content == null)
                        {
                            return null;
                        }

                        var created = ((IShellContentController)content).GetOrCreateContent();
                        var current = shell.CurrentPage ?? created;
                        if (current == null || current == shell)
                        {
                            return null;
                        }

                        page = current;
                        continue;

                    case NavigationPage navigation:
                        if (navigation.CurrentPage == null || navigation.CurrentPage == navigation)
                        {
                            return navigation;
                        }

                        page = navigation.CurrentPage;
                        continue;

                    case FlyoutPage flyout:
                        if (flyout.Detail == null)
                        {
                            return flyout;
                        }

                        page = flyout.Detail;
                        continue;

                    case MultiPage<Page> multi:
                        if (multi.CurrentPage == null)
                        {
                            return multi;
                        }

                        page = multi.CurrentPage;
                        continue;

                    default:
                        return page;
                }
            }

            return page;
        }

        /// <summary>
        /// What a renderer marks on a page it shows: it is on a platform, so alerts and action
        /// sheets it raises go out at once instead of waiting.
        /// </summary>
        internal static void EnablePlatform(Page page)
        {
            if (page != null && !page.IsPlatformEnabled)
            {
                page.IsPlatformEnabled = true;
            }
        }

        private static Page ModalTop(Page page)
        {
            if (page is Shell)
            {
                // A Shell keeps its modal pages in its navigation stack handling.
                try
                {
                    var stack = page.Navigation?.ModalStack;
                    return stack != null && stack.Count > 0 ? stack[stack.Count - 1] : null;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            if (page.Parent is Application)
            {
                var stack = page.Navigation?.ModalStack;
                return stack != null && stack.Count > 0 && stack[stack.Count - 1] != page ? stack[stack.Count - 1] : null;
            }

            return null;
        }

        private static void Send(Page page, bool appearing)
        {
            if (page == null)
            {
                return;
            }

            try
            {
                if (appearing)
                {
                    page.SendAppearing();
                }
                else
                {
                    page.SendDisappearing();
                }
            }
            catch (Exception e)
            {
                Host.Fail(appearing ? $"{page.GetType().Name} appearing" : $"{page.GetType().Name} disappearing", e);
            }
        }

        private void AttachRoot()
        {
            var main = application.MainPage;
            if (main == root)
            {
                return;
            }

            var old = root;
            root = main;
            AttachShell(main as Shell);
            if (!shown)
            {
                return;
            }

            if (old != null)
            {
                Send(old, false);
            }

            if (main != null)
            {
                EnablePlatform(main);
                Send(main, true);
            }
        }

        private void AttachShell(Shell next)
        {
            if (shell == next)
            {
                return;
            }

            if (shell != null)
            {
                shell.Navigated -= OnNavigated;
                shell.PropertyChanged -= OnShellPropertyChanged;
                ((IShellController)shell).StructureChanged -= OnStructureChanged;
            }

            shell = next;
            if (shell != null)
            {
                shell.Navigated += OnNavigated;
                shell.PropertyChanged += OnShellPropertyChanged;
                ((IShellController)shell).StructureChanged += OnStructureChanged;
            }
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                Changed();
            }
        }

        private void OnShellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Shell.CurrentItem) || e.PropertyName == nameof(Shell.CurrentState))
            {
                Changed();
            }
        }

        private void OnStructureChanged(object sender, EventArgs e)
        {
            Changed();
        }

        private void OnNavigated(object sender, ShellNavigatedEventArgs e)
        {
            if (detached)
            {
                return;
            }

            Host.Write($"nav: {e.Current?.Location}");
            Changed();
        }

        /// <summary>
        /// Updates now, and once more after the work in hand is done, when a navigation that
        /// changes several levels of the Shell has settled.
        /// </summary>
        private void Changed()
        {
            Update();
            if (!posted && !detached)
            {
                posted = true;
                MainLooper.Post(() =>
                {
                    posted = false;
                    Update();
                });
            }
        }
    }
}
