// Stand-in for the view side of Xamarin.Forms' Android renderers: the live visual tree of what is
// on screen, with the item views of items controls created from their templates as a renderer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Platform.Android
{
    internal enum NodeKind
    {
        Element,
        Tab,
        Toolbar,
        SwipeItem,
        Native
    }

    /// <summary>
    /// What a realized item view stands for: its items control, the item and its position.
    /// </summary>
    internal sealed class ItemInfo
    {
        public Element Owner;
        public object Item;
        public int Index;
        public int Group = -1;
        public int IndexInGroup = -1;
        public Cell Cell;
        public bool IsSupplement;
    }

    internal sealed class Node
    {
        public Element Element;
        public NodeKind Kind;
        public Node Parent;
        public readonly List<Node> Children = new List<Node>();
        public int Depth;
        public int Order;
        public ItemInfo Item;
        public SwipeView SwipeOwner;
        public global::Android.Views.View Native;

        public IEnumerable<Node> Ancestors()
        {
            for (var n = Parent; n != null; n = n.Parent)
            {
                yield return n;
            }
        }

        public IEnumerable<Node> SelfAndAncestors()
        {
            for (var n = this; n != null; n = n.Parent)
            {
                yield return n;
            }
        }

        public IEnumerable<Node> Descendants()
        {
            foreach (var child in Children)
            {
                yield return child;
                foreach (var below in child.Descendants())
                {
                    yield return below;
                }
            }
        }

        public bool IsItemRoot
        {
            get { return Item != null && !Item.IsSupplement; }
        }
    }

    /// <summary>
    /// One look at the screen: the top popup or current page as a tree of visible elements, in
    /// document order. Item views stay the same objects from one look to the next while their
    /// items stay in the items source.
    /// </summary>
    internal sealed class ScreenTree
    {
        private static ConditionalWeakTable<Element, ItemsCache> caches = new ConditionalWeakTable<Element, ItemsCache>();
        private static ConditionalWeakTable<Element, ItemInfo> infos = new ConditionalWeakTable<Element, ItemInfo>();
        private static ConditionalWeakTable<SwipeView, SwipeItems> revealed = new ConditionalWeakTable<SwipeView, SwipeItems>();

        private ScreenTree()
        {
        }

        public Page Page { get; private set; }

        public bool IsPopup { get; private set; }

        public Node Root { get; private set; }

        public List<Node> All { get; } = new List<Node>();

        public static void Reset()
        {
            caches = new ConditionalWeakTable<Element, ItemsCache>();
            infos = new ConditionalWeakTable<Element, ItemInfo>();
            revealed = new ConditionalWeakTable<SwipeView, SwipeItems>();
        }

        public static SwipeItems Revealed(SwipeView view)
        {
            return revealed.TryGetValue(view, out var items) ? items : null;
        }

        public static void Reveal(SwipeView view, SwipeItems items)
        {
            revealed.Remove(view);
            if (items != null)
            {
                revealed.Add(view, items);
            }
        }

        public static ScreenTree Build()
        {
            var tree = new ScreenTree();
            var popup = Host.TopPopup;
            var page = (Page)popup ?? Host.CurrentPage;
            tree.Page = page;
            tree.IsPopup = popup != null;
            if (page == null)
            {
                return tree;
            }

            tree.Root = tree.Add(null, page, NodeKind.Element, null);
            if (!tree.IsPopup)
            {
                tree.AddShellChrome(page);
            }

            foreach (var item in page.ToolbarItems)
            {
                tree.Add(tree.Root, item, NodeKind.Toolbar, null);
            }

            tree.AddChildren(tree.Root);
            return tree;
        }

        /// <summary>
        /// One look at a part of the app, on screen or not: the element and what it shows.
        /// </summary>
        public static ScreenTree BuildFor(Element element)
        {
            var tree = new ScreenTree();
            tree.Root = tree.Add(null, element, NodeKind.Element, null);
            tree.AddChildren(tree.Root);
            return tree;
        }

        private void AddShellChrome(Page page)
        {
            if (!(Application.Current?.MainPage is Shell shell) || shell.CurrentItem == null)
            {
                return;
            }

            var sections = ((IShellItemController)shell.CurrentItem).GetItems();
            if (sections.Count > 1 && Shell.GetTabBarIsVisible(page))
            {
                foreach (var section in sections)
                {
                    Add(Root, section, NodeKind.Tab, null);
                }
            }
        }

        private Node Add(Node parent, Element element, NodeKind kind, ItemInfo item)
        {
            var node = new Node
            {
                Element = element,
                Kind = kind,
                Parent = parent,
                Depth = parent == null ? 0 : parent.Depth + 1,
                Order = All.Count,
                Item = item
            };
            if (item == null && infos.TryGetValue(element, out var known))
            {
                node.Item = known;
            }

            parent?.Children.Add(node);
            All.Add(node);
            return node;
        }

        private void AddChildren(Node node)
        {
            if (node.Depth > 200)
            {
                return;
            }

            if (node.Kind == NodeKind.Element && node.Element is Cell cell && NativeCells.RowOf(cell, node.Item?.Owner) is global::Android.Views.View row)
            {
                // A cell with a renderer shows the native row the renderer made.
                AddNative(node, row);
                return;
            }

            foreach (var (child, kind) in ChildrenOf(node.Element))
            {
                if (child is VisualElement visual && !visual.IsVisible)
                {
                    continue;
                }

                var added = Add(node, child, kind, null);
                if (kind == NodeKind.SwipeItem)
                {
                    added.SwipeOwner = (SwipeView)node.Element;
                }

                AddChildren(added);
            }
        }

        private void AddNative(Node parent, global::Android.Views.View view)
        {
            if (view.Visibility != global::Android.Views.ViewStates.Visible)
            {
                return;
            }

            var node = Add(parent, parent.Element, NodeKind.Native, null);
            node.Item = null;
            node.Native = view;
            if (view is global::Android.Views.ViewGroup group)
            {
                for (var i = NativeViews.FirstShownChild(group); i < group.ChildCount; i++)
                {
                    AddNative(node, group.GetChildAt(i));
                }
            }
        }

        private static IEnumerable<(Element, NodeKind)> ChildrenOf(Element element)
        {
            switch (element)
            {
                case ListView list:
                    return Rows(list).Select(e => (e, NodeKind.Element));
                case ItemsView items:
                    return Items(items).Select(e => (e, NodeKind.Element));
                case ViewCell cell:
                    return cell.View != null ? new[] { ((Element)cell.View, NodeKind.Element) } : Array.Empty<(Element, NodeKind)>();
                case Cell _:
                    return Array.Empty<(Element, NodeKind)>();
                case SwipeView swipe:
                    return SwipeChildren(swipe);
                case Label _:
                case Button _:
                case ImageButton _:
                case InputView _:
                case Image _:
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                case Slider _:
                case Stepper _:
                case Switch _:
                case CheckBox _:
                case RadioButton _:
                case ActivityIndicator _:
                case ProgressBar _:
                case BoxView _:
                case IndicatorView _:
                case WebView _:
                    return Array.Empty<(Element, NodeKind)>();
                default:
                    return ((IElementController)element).LogicalChildren
                        .Where(c => c is VisualElement)
                        .Select(c => (c, NodeKind.Element))
                        .ToList();
            }
        }

        private static IEnumerable<(Element, NodeKind)> SwipeChildren(SwipeView swipe)
        {
            var list = new List<(Element, NodeKind)>();
            var open = Revealed(swipe);
            if (open != null)
            {
                foreach (var item in open)
                {
                    if (item is Element element && (!(item is VisualElement visual) || visual.IsVisible) && (!(item is SwipeItem menu) || menu.IsVisible))
                    {
                        list.Add((element, NodeKind.SwipeItem));
                    }
                }
            }

            if (swipe.Content != null)
            {
                list.Add((swipe.Content, NodeKind.Element));
            }

            return list;
        }

        /// <summary>
        /// Every row of the list is realized here, whatever part of the list is scrolled into view.
        /// On Android, Xamarin.Forms' ListView renderer creates only the cells near the viewport
        /// and reuses their views as the list scrolls.
        /// </summary>
        private static IEnumerable<Element> Rows(ListView list)
        {
            var result = new List<Element>();
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null)
            {
                result.Add(controller.HeaderElement);
            }

            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    var header = group.HeaderContent;
                    if (header != null)
                    {
                        Remember(header, new ItemInfo { Owner = list, Item = group.BindingContext, Group = g, IsSupplement = true, Cell = header });
                        result.Add(header);
                    }

                    for (var i = 0; i < group.Count; i++)
                    {
                        var cell = group[i];
                        Remember(cell, new ItemInfo { Owner = list, Item = cell.BindingContext, Index = i, Group = g, IndexInGroup = i, Cell = cell });
                        result.Add(cell);
                    }
                }
            }
            else
            {
                for (var i = 0; i < templated.Count; i++)
                {
                    var cell = templated[i];
                    Remember(cell, new ItemInfo { Owner = list, Item = cell.BindingContext, Index = i, Cell = cell });
                    result.Add(cell);
                }
            }

            if (controller.FooterElement != null)
            {
                result.Add(controller.FooterElement);
            }

            return result;
        }

        private static void Remember(Element element, ItemInfo info)
        {
            infos.Remove(element);
            infos.Add(element, info);
        }

        /// <summary>
        /// The views a CollectionView or CarouselView shows: header, the items (or the empty view),
        /// footer; grouped lists with their group headers and footers.
        /// </summary>
        private static IEnumerable<Element> Items(ItemsView view)
        {
            // Every item gets a view here, whatever the scroll position. An item keeps its view
            // only while a new slot has the same kind and template and the same item, matched by
            // reference or by value. On Android, Xamarin.Forms' CollectionView renderer uses a
            // RecyclerView instead: it makes views only for items near the viewport and rebinds
            // the same views to other items as they scroll.
            var cache = caches.GetOrCreateValue(view);
            var wanted = new List<Slot>();
            var structured = view as StructuredItemsView;
            if (structured != null)
            {
                wanted.Add(new Slot("header", structured.Header, structured.HeaderTemplate, true));
            }

            var items = (view.ItemsSource ?? Array.Empty<object>()).Cast<object>().ToList();
            if (items.Count == 0)
            {
                wanted.Add(new Slot("empty", view.EmptyView, view.EmptyViewTemplate, true));
            }
            else if (view is GroupableItemsView groupable && groupable.IsGrouped)
            {
                var index = 0;
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items[g];
                    wanted.Add(new Slot("group header", group, groupable.GroupHeaderTemplate, false) { Group = g, Optional = true });
                    if (group is IEnumerable members && !(group is string))
                    {
                        var i = 0;
                        foreach (var member in members)
                        {
                            wanted.Add(new Slot("item", member, view.ItemTemplate, false) { Index = index++, Group = g, IndexInGroup = i++ });
                        }
                    }

                    wanted.Add(new Slot("group footer", group, groupable.GroupFooterTemplate, false) { Group = g, Optional = true });
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++)
                {
                    wanted.Add(new Slot("item", items[i], view.ItemTemplate, false) { Index = i });
                }
            }

            if (structured != null)
            {
                wanted.Add(new Slot("footer", structured.Footer, structured.FooterTemplate, true));
            }

            var old = cache.Entries;
            var used = new bool[old.Count];
            var next = new List<CacheEntry>();
            var result = new List<Element>();
            foreach (var slot in wanted)
            {
                if (slot.Content == null || (slot.Optional && slot.Template == null))
                {
                    continue;
                }

                if (slot.Content is View given && slot.IsSupplement)
                {
                    if (given.Parent == null)
                    {
                        view.AddLogicalChild(given);
                    }

                    result.Add(given);
                    continue;
                }

                var template = slot.Template is DataTemplateSelector selector ? selector.SelectTemplate(slot.Content, view) : slot.Template;
                CacheEntry entry = null;
                for (var i = 0; i < old.Count; i++)
                {
                    if (!used[i] && old[i].Kind == slot.Kind && old[i].Template == template && SameItem(old[i].Content, slot.Content))
                    {
                        used[i] = true;
                        entry = old[i];
                        break;
                    }
                }

                if (entry == null)
                {
                    var created = Create(template, slot.Content);
                    if (created == null)
                    {
                        continue;
                    }

                    entry = new CacheEntry { Kind = slot.Kind, Template = template, Content = slot.Content, View = created };
                    created.BindingContext = slot.Content;
                    view.AddLogicalChild(created);
                }
                else if (entry.View.BindingContext != slot.Content)
                {
                    entry.View.BindingContext = slot.Content;
                }

                Remember(entry.View, new ItemInfo
                {
                    Owner = view,
                    Item = slot.Content,
                    Index = slot.Index,
                    Group = slot.Group,
                    IndexInGroup = slot.IndexInGroup,
                    IsSupplement = slot.Kind != "item"
                });
                next.Add(entry);
                result.Add(entry.View);
            }

            for (var i = 0; i < old.Count; i++)
            {
                if (!used[i])
                {
                    view.RemoveLogicalChild(old[i].View);
                    infos.Remove(old[i].View);
                }
            }

            cache.Entries = next;
            UpdateSelectionStates(view, result);
            return result;
        }

        private static bool SameItem(object a, object b)
        {
            return ReferenceEquals(a, b) || (a != null && a.GetType().IsValueType && a.Equals(b)) || (a is string text && text.Equals(b));
        }

        private static View Create(DataTemplate template, object content)
        {
            if (template == null)
            {
                // Without a template a renderer shows the item's text.
                return new Label { Text = content?.ToString() };
            }

            var made = template.CreateContent();
            return made as View ?? (made as ViewCell)?.View;
        }

        private static void UpdateSelectionStates(ItemsView view, List<Element> shown)
        {
            if (!(view is SelectableItemsView selectable) || selectable.SelectionMode == SelectionMode.None)
            {
                return;
            }

            foreach (var element in shown.OfType<VisualElement>())
            {
                if (!infos.TryGetValue(element, out var info) || info.IsSupplement)
                {
                    continue;
                }

                var selected = selectable.SelectionMode == SelectionMode.Single
                    ? Equals(selectable.SelectedItem, info.Item)
                    : selectable.SelectedItems?.Contains(info.Item) == true;
                VisualStateManager.GoToState(element, selected ? VisualStateManager.CommonStates.Selected : VisualStateManager.CommonStates.Normal);
            }
        }

        private sealed class Slot
        {
            public Slot(string kind, object content, DataTemplate template, bool isSupplement)
            {
                Kind = kind;
                Content = content;
                Template = template;
                IsSupplement = isSupplement;
            }

            public string Kind;
            public object Content;
            public DataTemplate Template;
            public bool IsSupplement;
            public bool Optional;
            public int Index = -1;
            public int Group = -1;
            public int IndexInGroup = -1;
        }

        private sealed class CacheEntry
        {
            public string Kind;
            public DataTemplate Template;
            public object Content;
            public View View;
        }

        private sealed class ItemsCache
        {
            public List<CacheEntry> Entries = new List<CacheEntry>();
        }
    }
}
