// Stand-in for the ContextMenu package: only the members this app calls.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ContextMenu
{
    /// <summary>
    /// Holds a main View and, while open, a context view built from ContextTemplate (the actions
    /// a swipe reveals). Swiping left opens it and swiping right closes it (SwipeGestureRecognizers
    /// on this view); ForceOpen and ForceClose do the same from code. With IsAutoCloseEnabled,
    /// opening one menu closes every other open auto-closing menu, and a new BindingContext (a
    /// reused row) closes it.
    /// </summary>
    public abstract class BaseContextMenuView : ContentView
    {
        public static readonly BindableProperty ViewProperty =
            BindableProperty.Create(nameof(View), typeof(View), typeof(BaseContextMenuView), null,
                propertyChanged: (b, o, n) => ((BaseContextMenuView)b).Compose());

        public static readonly BindableProperty ContextTemplateProperty =
            BindableProperty.Create(nameof(ContextTemplate), typeof(DataTemplate), typeof(BaseContextMenuView), null,
                propertyChanged: (b, o, n) => ((BaseContextMenuView)b).OnContextTemplateChanged());

        public static readonly BindableProperty IsAutoCloseEnabledProperty =
            BindableProperty.Create(nameof(IsAutoCloseEnabled), typeof(bool), typeof(BaseContextMenuView), false);

        private static readonly BindablePropertyKey IsOpenPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsOpen), typeof(bool), typeof(BaseContextMenuView), false);

        public static readonly BindableProperty IsOpenProperty = IsOpenPropertyKey.BindableProperty;

        private static readonly List<WeakReference<BaseContextMenuView>> openMenus = new List<WeakReference<BaseContextMenuView>>();

        protected BaseContextMenuView()
        {
            var swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            swipeLeft.Swiped += (s, e) => ForceOpen();
            var swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            swipeRight.Swiped += (s, e) => ForceClose();
            GestureRecognizers.Add(swipeLeft);
            GestureRecognizers.Add(swipeRight);
        }

        public View View
        {
            get { return (View)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        public DataTemplate ContextTemplate
        {
            get { return (DataTemplate)GetValue(ContextTemplateProperty); }
            set { SetValue(ContextTemplateProperty, value); }
        }

        public bool IsAutoCloseEnabled
        {
            get { return (bool)GetValue(IsAutoCloseEnabledProperty); }
            set { SetValue(IsAutoCloseEnabledProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
        }

        /// <summary>
        /// The view built from ContextTemplate while the menu is open; null while closed.
        /// </summary>
        public View ContextView { get; private set; }

        public void ForceOpen()
        {
            if (IsOpen || ContextTemplate == null)
            {
                return;
            }

            if (IsAutoCloseEnabled)
            {
                foreach (var other in TakeOpenMenus())
                {
                    other.ForceClose();
                }
            }

            ContextView = CreateContextView();
            SetValue(IsOpenPropertyKey, true);
            if (IsAutoCloseEnabled)
            {
                lock (openMenus)
                {
                    openMenus.Add(new WeakReference<BaseContextMenuView>(this));
                }
            }

            Compose();
        }

        public void ForceClose()
        {
            if (!IsOpen)
            {
                return;
            }

            ContextView = null;
            SetValue(IsOpenPropertyKey, false);
            Compose();
        }

        /// <summary>
        /// Shows the main view and, when open, the context view.
        /// </summary>
        protected abstract void Arrange(View view, View contextView);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (IsAutoCloseEnabled)
            {
                ForceClose();
            }
        }

        private View CreateContextView()
        {
            var template = ContextTemplate;
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(BindingContext, this);
            }

            return template?.CreateContent() as View;
        }

        private void OnContextTemplateChanged()
        {
            if (IsOpen)
            {
                ContextView = CreateContextView();
                Compose();
            }
        }

        private void Compose()
        {
            Arrange(View, ContextView);
        }

        private static List<BaseContextMenuView> TakeOpenMenus()
        {
            var menus = new List<BaseContextMenuView>();
            lock (openMenus)
            {
                foreach (var reference in openMenus)
                {
                    if (reference.TryGetTarget(out var menu) && menu.IsOpen)
                    {
                        menus.Add(menu);
                    }
                }

                openMenus.Clear();
            }

            return menus;
        }
    }
}
