// Stand-in for the phone's screen: no renderer draws here, so this prints what is on screen as text
// and acts on it as a finger would (tap, type, swipe, drag, pull to refresh, scroll to the end, back).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Rg.Plugins.Popup.Services;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The screen of the stand-in device: the top popup, else the current page, as a live tree of
    /// its visible elements (item views of CollectionView, CarouselView and ListView made from their
    /// templates with the item as BindingContext). An open alert, action sheet, or date or time
    /// prompt lies on top of it. Targets are found by AutomationId ("#id") or by visible text
    /// (exact matches first, then text containing it; case is ignored); "TEXT@2" or "#id@2" names
    /// the second of several matches (counted from 1, in the order the first is chosen). A touch
    /// (tap, swipe, drag) on an input-transparent view reaches the view beneath it. Call every
    /// member on the main thread, then pump MainLooper (RunUntilIdle) so the work the action
    /// started runs.
    /// </summary>
    public static class Screen
    {
        private static InputView focused;

        /// <summary>
        /// What is on top: the top popup, else the current page.
        /// </summary>
        public static Page Page
        {
            get { return Host.TopPage; }
        }

        /// <summary>
        /// The open alert, action sheet, or date or time prompt on top of the screen, or null.
        /// </summary>
        public static HostDialog Dialog
        {
            get { return Host.Dialog; }
        }

        /// <summary>
        /// An indented outline of what is visible: the dialog on top (title, message, buttons),
        /// then the page ("== LoginPage ==") or popup ("== popup ConfirmPopup =="), its tabs and
        /// toolbar items, and its elements: "text" for labels, [entry #id placeholder="…" text="…"],
        /// [button #id "…"], [switch on], [checkbox checked], [busy], lists with "• " items, and a
        /// "(tap)" mark on what reacts to a tap.
        /// </summary>
        public static string Print()
        {
            Host.Update();
            return Print(ScreenTree.Build());
        }

        /// <summary>
        /// Whether something on screen (or on the open dialog) has this AutomationId ("#id") or
        /// text.
        /// </summary>
        public static bool Contains(string textOrId)
        {
            Host.Update();
            var wanted = Which(textOrId, out var nth);
            var dialog = Host.Dialog;
            if (dialog != null && nth == 1 && !IsId(wanted) && DialogButton(dialog, wanted) != null)
            {
                return true;
            }

            return Matches(ScreenTree.Build(), wanted).Count >= nth;
        }

        /// <summary>
        /// The element with this AutomationId ("#id") or visible text; a ScreenException (with the
        /// printed screen) when there is none.
        /// </summary>
        public static Element Find(string textOrId)
        {
            Host.Update();
            var tree = ScreenTree.Build();
            var wanted = Which(textOrId, out var nth);
            var matches = Matches(tree, wanted)
                .OrderBy(m => m.Tier)
                .ThenBy(m => m.Exact ? 0 : 1)
                .ThenBy(m => m.Node.Order)
                .ToList();
            var match = Nth(tree, matches, nth, textOrId);
            return (Element)match.Span ?? match.Node.Element;
        }

        /// <summary>
        /// Taps what has this AutomationId ("#id") or text (or, printed with neither, its type
        /// name, as "BoxView"). With a dialog open, taps its button.
        /// A Button or ImageButton is clicked; a label (or image, or container) fires its own
        /// TapGestureRecognizers or those of the nearest ancestor that has them; a span fires its
        /// own; a list item is selected (CollectionView) or tapped (ListView); a CheckBox, Switch
        /// or RadioButton changes; a toolbar item, tab or revealed swipe item is invoked. On an
        /// input-transparent view the tap goes to the view beneath it.
        /// </summary>
        public static void Tap(string textOrId)
        {
            Host.Update();
            var wanted = Which(textOrId, out var nth);
            var dialog = Host.Dialog;
            if (dialog != null)
            {
                var button = IsId(wanted) ? null : DialogButton(dialog, wanted);
                if (button == null)
                {
                    throw Fail(ScreenTree.Build(), $"The open {dialog.Kind} has no button \"{textOrId}\".");
                }

                dialog.Answer(button);
                return;
            }

            var tree = ScreenTree.Build();
            var candidates = Matches(tree, wanted)
                .Select(m => new { Match = m, Action = Resolve(m.Node, m.Span) })
                .OrderBy(c => c.Match.Tier)
                .ThenBy(c => c.Action != null ? 0 : 1)
                .ThenBy(c => c.Match.Exact ? 0 : 1)
                .ThenBy(c => c.Match.Node.Order)
                .ToList();
            var best = Nth(tree, candidates, nth, textOrId);
            if (best.Action == null)
            {
                throw Fail(tree, $"\"{textOrId}\" ({Describe(best.Match.Node)}) does not react to a tap.");
            }

            try
            {
                best.Action();
            }
            catch (DisabledException e)
            {
                throw Fail(tree, e.Message);
            }
        }

        /// <summary>
        /// Types a value into an Entry, Editor or SearchBar found by AutomationId (its own or that of
        /// the control around it), by placeholder, or by the text of a label inside the same
        /// control: it is focused, its text set, then unfocused (so focus behaviours run). A Picker
        /// takes the item with that text, a DatePicker a date, a TimePicker a time, a Slider or
        /// Stepper a number.
        /// </summary>
        public static void Type(string textOrId, string value)
        {
            Host.Update();
            var tree = ScreenTree.Build();
            if (Host.Dialog != null)
            {
                throw Fail(tree, $"{Opened(Host.Dialog)} is open; answer it first.");
            }

            var wanted = Which(textOrId, out var nth);
            var found = FindInputs(tree, wanted);
            if (found.Count == 0)
            {
                throw Fail(tree, $"No input on screen matches \"{textOrId}\".");
            }

            var node = Nth(tree, found, nth, textOrId);

            var element = (VisualElement)node.Element;
            if (!element.IsEnabled)
            {
                throw Fail(tree, $"The input \"{textOrId}\" is disabled.");
            }

            var controller = (IElementController)element;
            value = value ?? string.Empty;
            switch (element)
            {
                case InputView input:
                    if (input.IsReadOnly)
                    {
                        throw Fail(tree, $"The input \"{textOrId}\" is read-only.");
                    }

                    var maxLength = input.MaxLength;
                    if (maxLength >= 0 && value.Length > maxLength)
                    {
                        value = value.Substring(0, maxLength);
                    }

                    Focus(input);
                    // The whole value is set in one step, so TextChanged fires once with the full
                    // text. On Android the Entry renderer pushes each edit of the EditText, so
                    // typing raises it once per keystroke.
                    controller.SetValueFromRenderer(InputView.TextProperty, value);
                    Unfocus(input);
                    break;

                case Picker picker:
                    var items = picker.Items.ToList();
                    var index = items.FindIndex(i => Normalize(i) == Normalize(value));
                    if (index < 0)
                    {
                        index = items.FindIndex(i => Normalize(i).Equals(Normalize(value), StringComparison.OrdinalIgnoreCase));
                    }

                    if (index < 0)
                    {
                        index = items.FindIndex(i => Normalize(i).IndexOf(Normalize(value), StringComparison.OrdinalIgnoreCase) >= 0);
                    }

                    if (index < 0)
                    {
                        throw Fail(tree, $"The picker \"{textOrId}\" has no item \"{value}\" (items: {string.Join(", ", items)}).");
                    }

                    Focus(picker);
                    controller.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    Unfocus(picker);
                    break;

                case DatePicker date:
                    Focus(date);
                    controller.SetValueFromRenderer(DatePicker.DateProperty, DateTime.Parse(value, CultureInfo.InvariantCulture).Date);
                    Unfocus(date);
                    break;

                case TimePicker time:
                    Focus(time);
                    controller.SetValueFromRenderer(TimePicker.TimeProperty, TimeSpan.Parse(value, CultureInfo.InvariantCulture));
                    Unfocus(time);
                    break;

                case Slider slider:
                    controller.SetValueFromRenderer(Slider.ValueProperty, double.Parse(value, CultureInfo.InvariantCulture));
                    break;

                case Stepper stepper:
                    controller.SetValueFromRenderer(Stepper.ValueProperty, double.Parse(value, CultureInfo.InvariantCulture));
                    break;

                default:
                    throw Fail(tree, $"\"{textOrId}\" takes no typing.");
            }
        }

        /// <summary>
        /// Swipes across what has this AutomationId ("#id") or text (or, with none, the first thing
        /// that takes this swipe; "TEXT@2" the second match that takes it): the nearest
        /// SwipeGestureRecognizer for the direction fires (beneath an input-transparent view); a
        /// SwipeView opens the items on the side the swipe uncovers (Left uncovers RightItems) or,
        /// in Execute mode, invokes the first; a CarouselView moves to the next (Left) or previous
        /// (Right) item.
        /// </summary>
        public static void Swipe(SwipeDirection direction, string textOrId = null)
        {
            Host.Update();
            var tree = ScreenTree.Build();
            if (tree.Root == null)
            {
                throw Fail(tree, "There is no page on screen.");
            }

            if (Host.Dialog != null)
            {
                throw Fail(tree, $"{Opened(Host.Dialog)} is open; answer it first.");
            }

            var wanted = Which(textOrId, out var nth);
            IEnumerable<Node> starts;
            if (string.IsNullOrWhiteSpace(wanted))
            {
                starts = tree.All;
            }
            else
            {
                starts = Matches(tree, wanted)
                    .OrderBy(m => m.Tier)
                    .ThenBy(m => m.Exact ? 0 : 1)
                    .ThenBy(m => m.Node.Order)
                    .Select(m => m.Node)
                    .ToList();
                if (!starts.Any())
                {
                    throw Fail(tree, $"Nothing on screen matches \"{textOrId}\".");
                }
            }

            var takers = 0;
            foreach (var start in starts)
            {
                var path = string.IsNullOrWhiteSpace(wanted) ? new[] { start } : TouchPath(start).Select(t => t.Node);
                var action = path.Select(n => SwipeAction(n, direction)).FirstOrDefault(a => a != null);
                if (action != null && ++takers == nth)
                {
                    action();
                    return;
                }
            }

            var where = string.IsNullOrWhiteSpace(wanted) ? "on screen" : $"at \"{wanted}\"";
            if (takers > 0)
            {
                throw Fail(tree, $"Only {takers} {(takers == 1 ? "thing" : "things")} {where} {(takers == 1 ? "takes" : "take")} a swipe {direction.ToString().ToLowerInvariant()}, not {nth}.");
            }

            throw Fail(tree, $"Nothing {where} takes a swipe {direction.ToString().ToLowerInvariant()}.");
        }

        /// <summary>
        /// Swipe with the direction by name: left, right, up or down.
        /// </summary>
        public static void Swipe(string direction, string textOrId = null)
        {
            if (!Enum.TryParse<SwipeDirection>(direction, true, out var parsed))
            {
                throw new ArgumentException($"No swipe direction \"{direction}\" (left, right, up, down).");
            }

            Swipe(parsed, textOrId);
        }

        /// <summary>
        /// Drags what has this AutomationId ("#id") or text onto another, as a long press and a
        /// move do ("TEXT@2" for the second match): the nearest view at the start (beneath an
        /// input-transparent view) with a DragGestureRecognizer (CanDrag) gets
        /// DragStarting (command and event; a start every recognizer cancels ends the drag), the
        /// nearest view at the end with a DropGestureRecognizer (AllowDrop) gets DragOver and,
        /// unless AcceptedOperation was set to None, Drop; then the dragged view gets DropCompleted.
        /// Commands run as Xamarin.Forms runs them, without asking CanExecute.
        /// </summary>
        public static void Drag(string fromTextOrId, string toTextOrId)
        {
            Host.Update();
            var tree = ScreenTree.Build();
            if (Host.Dialog != null)
            {
                throw Fail(tree, $"{Opened(Host.Dialog)} is open; answer it first.");
            }

            var source = DragEnd(tree, fromTextOrId, v => v.GestureRecognizers.OfType<DragGestureRecognizer>().Any(r => r.CanDrag), "cannot be dragged");
            var target = DragEnd(tree, toTextOrId, v => v.GestureRecognizers.OfType<DropGestureRecognizer>().Any(r => r.AllowDrop), "takes no drop");
            if (!source.IsEnabled)
            {
                throw Fail(tree, $"\"{fromTextOrId}\" ({source.GetType().Name}{Id(source)}) is disabled.");
            }

            DataPackage package = null;
            foreach (var drag in source.GestureRecognizers.OfType<DragGestureRecognizer>().Where(r => r.CanDrag).ToList())
            {
                var starting = drag.SendDragStarting(source);
                package = starting.Cancel ? package : starting.Data;
            }

            if (package == null)
            {
                return;
            }

            var drops = target.GestureRecognizers.OfType<DropGestureRecognizer>().Where(r => r.AllowDrop).ToList();
            var over = new DragEventArgs(package);
            drops.ForEach(d => d.SendDragOver(over));
            if (over.AcceptedOperation != DataPackageOperation.None)
            {
                var dropped = new DropEventArgs(package.View);
                foreach (var drop in drops)
                {
                    var task = drop.SendDrop(dropped);
                    if (task.IsFaulted)
                    {
                        task.GetAwaiter().GetResult();
                    }
                }
            }

            source.GestureRecognizers.OfType<DragGestureRecognizer>().ToList().ForEach(r => r.SendDropCompleted(new DropCompletedEventArgs()));
        }

        /// <summary>
        /// Pulls to refresh: the first RefreshView on screen (not already refreshing) gets
        /// IsRefreshing = true, which runs its Command; a ListView with pull to refresh begins its
        /// refresh.
        /// </summary>
        public static void Refresh()
        {
            Host.Update();
            var tree = ScreenTree.Build();
            foreach (var node in tree.All)
            {
                if (node.Element is RefreshView refresh && refresh.IsEnabled && !refresh.IsRefreshing)
                {
                    ((IElementController)refresh).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
                    return;
                }

                if (node.Element is ListView list && list.IsPullToRefreshEnabled && list.IsEnabled && !list.IsRefreshing && ((IListViewController)list).RefreshAllowed)
                {
                    list.BeginRefresh();
                    return;
                }
            }

            throw Fail(tree, "Nothing on screen can be pulled to refresh.");
        }

        /// <summary>
        /// Scrolls the first list to its end: a CollectionView/CarouselView with
        /// RemainingItemsThreshold ≥ 0 gets Scrolled and RemainingItemsThresholdReached (its
        /// command and event); a ListView gets ItemAppearing for its last item.
        /// </summary>
        public static void ScrollToEnd()
        {
            Host.Update();
            var tree = ScreenTree.Build();
            foreach (var node in tree.All)
            {
                if (node.Element is ItemsView items && !(node.Element is ListView) && items.RemainingItemsThreshold >= 0)
                {
                    var count = node.Children.Count(c => c.IsItemRoot);
                    // Unlike the Android renderer, which reports measured offsets from the
                    // scrolling list, this stub reports fixed numbers. The offset is 1000 per item
                    // and the visible indexes are taken from the count of item roots. With 5 items
                    // that gives an offset of 5000, first 2, center 3 and last 4. With no items
                    // every index is 0 and the offset is 1000.
                    items.SendScrolled(new ItemsViewScrolledEventArgs
                    {
                        VerticalDelta = 1000,
                        VerticalOffset = 1000 * Math.Max(1, count),
                        FirstVisibleItemIndex = Math.Max(0, count - 3),
                        CenterItemIndex = Math.Max(0, count - 2),
                        LastVisibleItemIndex = Math.Max(0, count - 1)
                    });
                    // On Android the renderer raises this only once the last visible item is
                    // within RemainingItemsThreshold of the end. This stub raises it for any
                    // threshold of 0 or more, whatever the number of items.
                    items.SendRemainingItemsThresholdReached();
                    return;
                }

                if (node.Element is ListView list)
                {
                    var last = node.Children.LastOrDefault(c => c.IsItemRoot)?.Element as Cell;
                    if (last != null)
                    {
                        ((IListViewController)list).SendCellAppearing(last);
                        return;
                    }
                }
            }

            throw Fail(tree, "No list on screen loads more at its end.");
        }

        /// <summary>
        /// The back key: dismisses the open dialog; else the top popup gets SendBackButtonPressed
        /// and, unless it handles it, is popped; else the main page gets SendBackButtonPressed (a
        /// Shell asks its current page, then pops its stack), and if nothing handles it while the
        /// stack is deeper than one page, Shell.Current.GoToAsync(".."). With nothing to go back
        /// to, "back: leaves the app" is written.
        /// </summary>
        public static void Back()
        {
            Host.Update();
            var dialog = Host.Dialog;
            if (dialog != null)
            {
                dialog.Cancel();
                return;
            }

            var popup = Host.TopPopup;
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed() && PopupNavigation.Instance.PopupStack.Contains(popup))
                {
                    PopupNavigation.Instance.RemovePageAsync(popup);
                }

                return;
            }

            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return;
            }

            if (main.SendBackButtonPressed())
            {
                return;
            }

            if (main is Shell shell && shell.CurrentItem?.CurrentItem?.Stack.Count > 1)
            {
                shell.GoToAsync("..");
                return;
            }

            // On Android an unhandled back press goes on to the activity's own back handling,
            // which leaves the app. This stub only writes the line; the host keeps running and the
            // page stays as it was.
            Host.Write("back: leaves the app");
        }

        /// <summary>
        /// Picks this date in the open date prompt and confirms it (its Cancel button is tapped as
        /// any dialog button is).
        /// </summary>
        public static void PickDate(DateTime date)
        {
            Prompt("date").Pick(date);
        }

        /// <summary>
        /// Picks this time of day in the open time prompt and confirms it.
        /// </summary>
        public static void PickTime(TimeSpan time)
        {
            Prompt("time").Pick(time);
        }

        /// <summary>
        /// The item an app's ScrollTo brings into view (by item, or by index and group index), as
        /// the host's "scroll:" line names it: the list's #id if it has one, the item's place in
        /// the list (from 1) and first text, and where it comes to rest (start, center, end) unless
        /// it is only made visible.
        /// </summary>
        internal static string ScrollTarget(Element view, bool byItem, object item, int index, int groupIndex, ScrollToPosition position)
        {
            var tree = ScreenTree.BuildFor(view);
            var items = tree.Root.Children.Where(c => c.IsItemRoot).ToList();
            var target = byItem
                ? items.FirstOrDefault(n => Equals(n.Item.Item, item))
                : items.FirstOrDefault(n => n.Item.Group >= 0 ? n.Item.Group == groupIndex && n.Item.IndexInGroup == index : n.Item.Index == index);
            var list = string.IsNullOrEmpty(view.AutomationId) ? string.Empty : $"#{view.AutomationId} ";
            var where = position == ScrollToPosition.MakeVisible ? string.Empty : $" ({position.ToString().ToLowerInvariant()})";
            if (target == null)
            {
                return $"{list}an item that is not in the list{where}";
            }

            var text = new[] { target }.Concat(target.Descendants())
                .SelectMany(TextsOf)
                .Where(t => !t.Weak && Normalize(t.Text).Length > 0)
                .Select(t => Normalize(t.Text))
                .FirstOrDefault();
            return $"{list}item {target.Item.Index + 1}{(text == null ? string.Empty : " " + Quote(text))}{where}";
        }

        private static HostDialog Prompt(string kind)
        {
            Host.Update();
            var dialog = Host.Dialog;
            if (dialog == null || dialog.Kind != kind)
            {
                var open = dialog == null ? "nothing is open" : $"{Opened(dialog).ToLowerInvariant()} is open";
                throw Fail(ScreenTree.Build(), $"No {kind} prompt is open ({open}).");
            }

            return dialog;
        }

        /// <summary>
        /// "An alert", "A sheet", "A date prompt", "A time prompt".
        /// </summary>
        private static string Opened(HostDialog dialog)
        {
            switch (dialog.Kind)
            {
                case "alert":
                    return "An alert";
                case "date":
                case "time":
                    return $"A {dialog.Kind} prompt";
                default:
                    return $"A {dialog.Kind}";
            }
        }

        internal static void Reset()
        {
            focused = null;
            ScreenTree.Reset();
            NativeCells.Reset();
        }

        // ---- printing -------------------------------------------------------------------------

        private static string Print(ScreenTree tree)
        {
            var text = new StringBuilder();
            var dialog = Host.Dialog;
            if (dialog != null)
            {
                text.AppendLine(dialog.Print());
                text.AppendLine();
            }

            if (tree.Root == null)
            {
                text.AppendLine("(no page)");
                return text.ToString().TrimEnd();
            }

            var inputs = InputInfos(tree);
            var consumed = new HashSet<Node>(inputs.Values.Where(i => i.PlaceholderLabel != null).Select(i => i.PlaceholderLabel));
            PrintNode(tree, tree.Root, 0, text, inputs, consumed);
            return text.ToString().TrimEnd();
        }

        private static void PrintNode(ScreenTree tree, Node node, int indent, StringBuilder text, Dictionary<Node, InputInfo> inputs, HashSet<Node> consumed)
        {
            var line = node == tree.Root ? Header(tree) : Describe(node, inputs, consumed);
            var childIndent = indent;
            if (line != null)
            {
                text.Append(' ', indent * 2).AppendLine(line);
                childIndent = indent + 1;
            }

            foreach (var child in node.Children)
            {
                PrintNode(tree, child, childIndent, text, inputs, consumed);
            }
        }

        private static string Header(ScreenTree tree)
        {
            var page = tree.Page;
            var title = string.IsNullOrEmpty(page.Title) ? string.Empty : $" {Quote(page.Title)}";
            var id = string.IsNullOrEmpty(page.AutomationId) ? string.Empty : $" #{page.AutomationId}";
            if (tree.IsPopup)
            {
                var under = Host.CurrentPage;
                return $"== popup {page.GetType().Name}{id}{title}{(under != null ? $" (over {under.GetType().Name})" : string.Empty)} ==";
            }

            return $"== {page.GetType().Name}{id}{title} ==";
        }

        private static string Describe(Node node)
        {
            return Describe(node, new Dictionary<Node, InputInfo>(), new HashSet<Node>()) ?? node.Element.GetType().Name;
        }

        private static string Describe(Node node, Dictionary<Node, InputInfo> inputs, HashSet<Node> consumed)
        {
            var element = node.Element;
            var tap = !Transparent(node) && OwnAction(node, false) != null;
            switch (node.Kind)
            {
                case NodeKind.Tab:
                    var section = (ShellSection)element;
                    var current = (Application.Current?.MainPage as Shell)?.CurrentItem?.CurrentItem == section;
                    return $"[tab{Id(element)} {Quote(section.Title)}]{(current ? " (current)" : " (tap)")}";
                case NodeKind.Toolbar:
                    var toolbar = (ToolbarItem)element;
                    return $"[toolbar{Id(element)} {Quote(toolbar.Text ?? ImageName(toolbar.IconImageSource))}]{(toolbar.IsEnabled ? " (tap)" : " (disabled)")}";
                case NodeKind.SwipeItem:
                    return $"[swipe item{Id(element)}{(element is MenuItem menu ? " " + Quote(menu.Text) : string.Empty)}] (tap)";
                case NodeKind.Native:
                    return NativeViews.Describe(node.Native);
            }

            var line = DescribeElement(node, inputs, consumed, tap);
            if (node.Item != null && !node.Item.IsSupplement)
            {
                var marks = new StringBuilder();
                if (IsSelected(node.Item))
                {
                    marks.Append(" (selected)");
                }

                if (node.Item.Owner is CarouselView carousel && carousel.Position == node.Item.Index)
                {
                    marks.Append(" (current)");
                }

                if (line == null)
                {
                    return $"• item{Id(element)}{(tap ? " (tap)" : string.Empty)}{marks}";
                }

                return $"• {line}{marks}";
            }

            return line;
        }

        private static string DescribeElement(Node node, Dictionary<Node, InputInfo> inputs, HashSet<Node> consumed, bool tap)
        {
            var element = node.Element;
            var visual = element as VisualElement;
            var disabled = visual != null && !visual.IsEnabled;
            var tapMark = disabled && tap ? " (disabled)" : tap ? " (tap)" : string.Empty;
            switch (element)
            {
                case Label label:
                    if (consumed.Contains(node))
                    {
                        return null;
                    }

                    var text = LabelText(label);
                    var icon = IconName(label, text);
                    var spans = SpanTaps(label);
                    var spanMark = spans.Count > 0 ? $" (tap: {string.Join(", ", spans.Select(s => Quote(s.Text)))})" : string.Empty;
                    if (icon != null)
                    {
                        return $"[icon{Id(element)} {icon}]{tapMark}{spanMark}";
                    }

                    if (string.IsNullOrWhiteSpace(text))
                    {
                        return tap || !string.IsNullOrEmpty(element.AutomationId) ? $"[label{Id(element)}]{tapMark}" : null;
                    }

                    return $"{Quote(text)}{Id(element)}{tapMark}{spanMark}";

                case Button button:
                    return $"[button{Id(element)} {Quote(Transform(button.Text, button.TextTransform))}]{tapMark}";

                case ImageButton imageButton:
                    return $"[imagebutton{Id(element)} {ImageName(imageButton.Source)}]{tapMark}";

                case InputView input:
                    inputs.TryGetValue(node, out var info);
                    var kind = input is Editor ? "editor" : input is SearchBar ? "search" : "entry";
                    var value = input.Text ?? string.Empty;
                    if (input is Entry entry && entry.IsPassword)
                    {
                        value = new string('•', value.Length);
                    }

                    var flags = new StringBuilder();
                    if (input is Entry secret && secret.IsPassword)
                    {
                        flags.Append(" password");
                    }

                    if (input.IsReadOnly)
                    {
                        flags.Append(" readonly");
                    }

                    if (disabled)
                    {
                        flags.Append(" disabled");
                    }

                    if (input.IsFocused)
                    {
                        flags.Append(" focused");
                    }

                    var id = info?.Id ?? input.AutomationId;
                    return $"[{kind}{(string.IsNullOrEmpty(id) ? string.Empty : " #" + id)} placeholder={Quote(info?.Placeholder ?? input.Placeholder ?? string.Empty)} text={Quote(value)}{flags}]";

                case Picker picker:
                    return $"[picker{Id(element)} title={Quote(picker.Title ?? string.Empty)} selected={Quote(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : string.Empty)}{(disabled ? " disabled" : string.Empty)}]";

                case DatePicker date:
                    return $"[date{Id(element)} {date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}{(disabled ? " disabled" : string.Empty)}]";

                case TimePicker time:
                    return $"[time{Id(element)} {time.Time:hh\\:mm}{(disabled ? " disabled" : string.Empty)}]";

                case Slider slider:
                    return $"[slider{Id(element)} {slider.Value.ToString(CultureInfo.InvariantCulture)}]";

                case Stepper stepper:
                    return $"[stepper{Id(element)} {stepper.Value.ToString(CultureInfo.InvariantCulture)}]";

                case Switch toggle:
                    return $"[switch{Id(element)} {(toggle.IsToggled ? "on" : "off")}]{tapMark}";

                case CheckBox check:
                    return $"[checkbox{Id(element)} {(check.IsChecked ? "checked" : "unchecked")}]{tapMark}";

                case RadioButton radio:
                    return $"[radio{Id(element)} {Quote(RadioText(radio))} {(radio.IsChecked ? "checked" : "unchecked")}]{tapMark}";

                case ActivityIndicator busy:
                    return busy.IsRunning ? $"[busy{Id(element)}]" : null;

                case ProgressBar progress:
                    return $"[progress{Id(element)} {Math.Round(progress.Progress * 100)}%]";

                case WebView web:
                    return $"[web{Id(element)} {(web.Source as UrlWebViewSource)?.Url}]";

                case Image image:
                    return tap || !string.IsNullOrEmpty(element.AutomationId) ? $"[image{Id(element)} {ImageName(image.Source)}]{tapMark}" : null;

                case ListView list:
                    var rows = node.Children.Count(c => c.IsItemRoot);
                    return $"[list{Id(element)} {rows} row{(rows == 1 ? string.Empty : "s")}]{(list.IsRefreshing ? " (refreshing)" : string.Empty)}";

                case CarouselView carousel:
                    var slides = node.Children.Count(c => c.IsItemRoot);
                    return $"[carousel{Id(element)} {slides} item{(slides == 1 ? string.Empty : "s")}, position {carousel.Position}]";

                case ItemsView items:
                    var count = node.Children.Count(c => c.IsItemRoot);
                    return $"[list{Id(element)} {count} item{(count == 1 ? string.Empty : "s")}]";

                case TextCell cell:
                    return $"[cell{Id(element)} {Quote(cell.Text ?? string.Empty)}{(string.IsNullOrEmpty(cell.Detail) ? string.Empty : " " + Quote(cell.Detail))}]{CellMark(node)}";

                case SwitchCell switchCell:
                    return $"[cell{Id(element)} {Quote(switchCell.Text ?? string.Empty)} {(switchCell.On ? "on" : "off")}]{CellMark(node)}";

                case EntryCell entryCell:
                    return $"[cell{Id(element)} {Quote(entryCell.Label ?? string.Empty)} text={Quote(entryCell.Text ?? string.Empty)}]{CellMark(node)}";

                case Cell _:
                    return null;

                case RefreshView refresh:
                    return $"[refresh{Id(element)}]{(refresh.IsRefreshing ? " (refreshing)" : string.Empty)}";

                case SwipeView swipe:
                    var sides = SwipeSides(swipe);
                    var open = ScreenTree.Revealed(swipe) != null;
                    return $"[swipeview{Id(element)}]{(sides.Count > 0 ? $" (swipe: {string.Join(", ", sides)})" : string.Empty)}{(open ? " (open)" : string.Empty)}";
            }

            var swipes = Transparent(node) ? null : SwipeMarks(element);
            if (!tap && swipes == null && inputs.Values.Any(i => i.Owner == node))
            {
                // A control around one input (a bordered entry) shows as that input.
                return null;
            }

            if (node.IsItemRoot)
            {
                // A list item's own container shows as the item.
                return $"item{Id(element)}{tapMark}{swipes}";
            }

            if (tap || swipes != null || !string.IsNullOrEmpty(element.AutomationId))
            {
                return $"{element.GetType().Name}{Id(element)}{tapMark}{swipes}";
            }

            return null;
        }

        private static string CellMark(Node node)
        {
            var cell = (Cell)node.Element;
            return OwnAction(node, false) == null ? string.Empty : cell.IsEnabled ? " (tap)" : " (disabled)";
        }

        private static string Id(Element element)
        {
            return string.IsNullOrEmpty(element.AutomationId) ? string.Empty : " #" + element.AutomationId;
        }

        private static string Quote(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", string.Empty).Replace("\n", "\\n") + "\"";
        }

        private static string SwipeMarks(Element element)
        {
            if (!(element is View view))
            {
                return null;
            }

            var directions = view.GestureRecognizers.OfType<SwipeGestureRecognizer>()
                .SelectMany(r => Directions(r.Direction))
                .Distinct()
                .ToList();
            return directions.Count > 0 ? $" (swipe: {string.Join(", ", directions)})" : null;
        }

        private static IEnumerable<string> Directions(SwipeDirection direction)
        {
            foreach (SwipeDirection one in new[] { SwipeDirection.Left, SwipeDirection.Right, SwipeDirection.Up, SwipeDirection.Down })
            {
                if ((direction & one) == one)
                {
                    yield return one.ToString().ToLowerInvariant();
                }
            }
        }

        private static List<string> SwipeSides(SwipeView swipe)
        {
            var sides = new List<string>();
            if (swipe.RightItems?.Count > 0)
            {
                sides.Add("left");
            }

            if (swipe.LeftItems?.Count > 0)
            {
                sides.Add("right");
            }

            if (swipe.BottomItems?.Count > 0)
            {
                sides.Add("up");
            }

            if (swipe.TopItems?.Count > 0)
            {
                sides.Add("down");
            }

            return sides;
        }

        internal static string LabelText(Label label)
        {
            string text;
            if (label.FormattedText != null)
            {
                text = string.Concat(label.FormattedText.Spans.Select(s => Transform(s.Text, s.TextTransform)));
            }
            else
            {
                text = label.Text;
            }

            return Transform(text, label.TextTransform);
        }

        private static string Transform(string text, TextTransform transform)
        {
            if (text == null)
            {
                return string.Empty;
            }

            switch (transform)
            {
                case TextTransform.Uppercase:
                    return text.ToUpper(CultureInfo.CurrentCulture);
                case TextTransform.Lowercase:
                    return text.ToLower(CultureInfo.CurrentCulture);
                default:
                    return text;
            }
        }

        private static List<Span> SpanTaps(Label label)
        {
            if (label.FormattedText == null)
            {
                return new List<Span>();
            }

            return label.FormattedText.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()).ToList();
        }

        /// <summary>
        /// An icon font glyph (private use characters only) is named by the label's icon property
        /// when it has one (IconCode, Icon), else by its code point.
        /// </summary>
        private static string IconName(Label label, string text)
        {
            if (string.IsNullOrEmpty(text) || !text.All(c => (c >= '\uE000' && c <= '\uF8FF') || char.IsSurrogate(c) || char.IsWhiteSpace(c)) || text.All(char.IsWhiteSpace))
            {
                return null;
            }

            foreach (var name in new[] { "IconCode", "Icon", "IconName", "Glyph" })
            {
                var property = label.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.PropertyType == typeof(string) && property.GetValue(label) is string value && !string.IsNullOrEmpty(value))
                {
                    return value;
                }
            }

            return string.Join(" ", text.Trim().Select(c => $"U+{(int)c:X4}"));
        }

        private static string RadioText(RadioButton radio)
        {
            switch (radio.Content)
            {
                case string text:
                    return text;
                case Label label:
                    return LabelText(label);
                case null:
                    return string.Empty;
                default:
                    return radio.Content.ToString();
            }
        }

        private static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return font.Glyph;
                case null:
                    return "(none)";
                default:
                    return source.GetType().Name;
            }
        }

        private static bool IsSelected(ItemInfo info)
        {
            if (info.Owner is SelectableItemsView selectable)
            {
                return selectable.SelectionMode == SelectionMode.Single
                    ? selectable.SelectedItem != null && Equals(selectable.SelectedItem, info.Item)
                    : selectable.SelectionMode == SelectionMode.Multiple && selectable.SelectedItems?.Contains(info.Item) == true;
            }

            if (info.Owner is ListView list)
            {
                return list.SelectedItem != null && Equals(list.SelectedItem, info.Item);
            }

            return false;
        }

        // ---- finding -------------------------------------------------------------------------

        private sealed class Match
        {
            public Node Node;
            public Span Span;
            public int Tier;
            public bool Exact;
        }

        private sealed class InputInfo
        {
            public Node Owner;
            public string Id;
            public string Placeholder;
            public Node PlaceholderLabel;
            public List<string> Names = new List<string>();
        }

        private static bool IsId(string textOrId)
        {
            return textOrId != null && textOrId.Length > 1 && textOrId[0] == '#';
        }

        /// <summary>
        /// The text or id that "TEXT@N" looks for, and N (1 without a suffix).
        /// </summary>
        private static string Which(string textOrId, out int nth)
        {
            nth = 1;
            var at = textOrId?.LastIndexOf('@') ?? -1;
            if (at <= 0 || at == textOrId.Length - 1 || !textOrId.Substring(at + 1).All(c => c >= '0' && c <= '9'))
            {
                return textOrId;
            }

            if (!int.TryParse(textOrId.Substring(at + 1), NumberStyles.None, CultureInfo.InvariantCulture, out nth) || nth < 1)
            {
                throw new ArgumentException($"\"{textOrId}\": the matches are counted from 1.");
            }

            return textOrId.Substring(0, at).TrimEnd();
        }

        /// <summary>
        /// The nth (from 1) of the matches, best first.
        /// </summary>
        private static T Nth<T>(ScreenTree tree, List<T> ordered, int nth, string textOrId)
        {
            if (ordered.Count == 0)
            {
                throw Fail(tree, $"Nothing on screen matches \"{textOrId}\".");
            }

            if (nth > ordered.Count)
            {
                throw Fail(tree, $"Only {ordered.Count} {(ordered.Count == 1 ? "thing" : "things")} on screen {(ordered.Count == 1 ? "matches" : "match")} \"{Which(textOrId, out _)}\", not {nth}.");
            }

            return ordered[nth - 1];
        }

        internal static string Normalize(string text)
        {
            return string.Join(" ", (text ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        private static string DialogButton(HostDialog dialog, string text)
        {
            var wanted = Normalize(text);
            return dialog.Buttons.FirstOrDefault(b => Normalize(b) == wanted)
                ?? dialog.Buttons.FirstOrDefault(b => Normalize(b).Equals(wanted, StringComparison.OrdinalIgnoreCase))
                ?? dialog.Buttons.FirstOrDefault(b => Normalize(b).IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static List<Match> Matches(ScreenTree tree, string textOrId)
        {
            var matches = new List<Match>();
            if (tree.Root == null || string.IsNullOrWhiteSpace(textOrId))
            {
                return matches;
            }

            if (IsId(textOrId))
            {
                var id = textOrId.Substring(1);
                foreach (var node in tree.All)
                {
                    var own = node.Element.AutomationId;
                    if (string.IsNullOrEmpty(own))
                    {
                        continue;
                    }

                    if (own == id)
                    {
                        matches.Add(new Match { Node = node, Tier = 0, Exact = true });
                    }
                    else if (own.Equals(id, StringComparison.OrdinalIgnoreCase))
                    {
                        matches.Add(new Match { Node = node, Tier = 0 });
                    }
                }

                return matches;
            }

            var wanted = Normalize(textOrId);
            Dictionary<Node, InputInfo> inputs = null;
            foreach (var node in tree.All)
            {
                foreach (var (text, span, weak) in TextsOf(node))
                {
                    var shown = Normalize(text);
                    if (shown.Length == 0)
                    {
                        continue;
                    }

                    var tierBase = weak ? 2 : 0;
                    if (shown == wanted)
                    {
                        matches.Add(new Match { Node = node, Span = span, Tier = tierBase, Exact = true });
                    }
                    else if (shown.Equals(wanted, StringComparison.OrdinalIgnoreCase))
                    {
                        matches.Add(new Match { Node = node, Span = span, Tier = tierBase });
                    }
                    else if (shown.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        matches.Add(new Match { Node = node, Span = span, Tier = tierBase + 1 });
                    }
                }

                // A view printed by its type name alone (no text, no id), as "BoxView (tap)".
                var name = node.Element.GetType().Name;
                if (node.Kind == NodeKind.Element && name.Equals(wanted, StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(node.Element.AutomationId))
                {
                    inputs = inputs ?? InputInfos(tree);
                    var line = Describe(node, inputs, new HashSet<Node>());
                    if (line == name || line?.StartsWith(name + " ", StringComparison.Ordinal) == true)
                    {
                        matches.Add(new Match { Node = node, Tier = 2, Exact = name == wanted });
                    }
                }
            }

            return matches;
        }

        /// <summary>
        /// The texts a user reads on a node; weak ones (image file names, icon names) match after
        /// every visible text.
        /// </summary>
        private static IEnumerable<(string Text, Span Span, bool Weak)> TextsOf(Node node)
        {
            var element = node.Element;
            switch (node.Kind)
            {
                case NodeKind.Tab:
                    yield return (((ShellSection)element).Title, null, false);
                    yield break;
                case NodeKind.Toolbar:
                    var toolbar = (ToolbarItem)element;
                    yield return (toolbar.Text, null, false);
                    yield return (ImageName(toolbar.IconImageSource), null, true);
                    yield break;
                case NodeKind.SwipeItem:
                    if (element is MenuItem menu)
                    {
                        yield return (menu.Text, null, false);
                        yield return (ImageName(menu.IconImageSource), null, true);
                    }

                    yield break;
                case NodeKind.Native:
                    yield return (NativeViews.TextOf(node.Native), null, false);
                    yield break;
            }

            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    var icon = IconName(label, text);
                    if (icon != null)
                    {
                        yield return (icon, null, true);
                        yield break;
                    }

                    yield return (text, null, false);
                    if (label.FormattedText != null && label.FormattedText.Spans.Count > 1)
                    {
                        foreach (var span in label.FormattedText.Spans)
                        {
                            yield return (span.Text, span, false);
                        }
                    }

                    break;
                case Button button:
                    yield return (button.Text, null, false);
                    yield return (ImageName(button.ImageSource), null, true);
                    break;
                case RadioButton radio:
                    yield return (RadioText(radio), null, false);
                    break;
                case ImageButton imageButton:
                    yield return (ImageName(imageButton.Source), null, true);
                    break;
                case Image image:
                    yield return (ImageName(image.Source), null, true);
                    break;
                case TextCell cell:
                    yield return (cell.Text, null, false);
                    yield return (cell.Detail, null, false);
                    break;
                case SwitchCell switchCell:
                    yield return (switchCell.Text, null, false);
                    break;
            }
        }

        private static Dictionary<Node, InputInfo> InputInfos(ScreenTree tree)
        {
            var result = new Dictionary<Node, InputInfo>();
            foreach (var node in tree.All)
            {
                if (!(node.Element is InputView input))
                {
                    continue;
                }

                Node withId = null;
                Node custom = null;
                foreach (var above in node.Ancestors())
                {
                    if (above.Element is Page || above.Kind != NodeKind.Element || above.Element is ItemsView || above.Element is ListView)
                    {
                        break;
                    }

                    if (above.Descendants().Count(d => d.Element is InputView) > 1)
                    {
                        break;
                    }

                    if (withId == null && !string.IsNullOrEmpty(above.Element.AutomationId))
                    {
                        withId = above;
                    }

                    if (custom == null && above.Element is View && above.Element.GetType().Assembly != typeof(View).Assembly)
                    {
                        custom = above;
                    }

                    if (above.IsItemRoot || withId != null)
                    {
                        break;
                    }
                }

                var info = new InputInfo { Owner = withId ?? custom };
                info.Id = !string.IsNullOrEmpty(input.AutomationId) ? input.AutomationId : info.Owner?.Element.AutomationId;
                if (!string.IsNullOrEmpty(input.Placeholder))
                {
                    info.Placeholder = input.Placeholder;
                    info.Names.Add(input.Placeholder);
                }

                if (info.Owner != null)
                {
                    foreach (var label in info.Owner.Descendants().Where(d => d.Element is Label))
                    {
                        var text = LabelText((Label)label.Element);
                        if (string.IsNullOrWhiteSpace(text))
                        {
                            continue;
                        }

                        if (info.Placeholder == null)
                        {
                            info.Placeholder = text;
                            info.PlaceholderLabel = label;
                        }

                        info.Names.Add(text);
                    }
                }

                result[node] = info;
            }

            return result;
        }

        /// <summary>
        /// The inputs that this AutomationId or name finds, the best first.
        /// </summary>
        private static List<Node> FindInputs(ScreenTree tree, string textOrId)
        {
            var found = new List<Node>();
            void Add(Node n)
            {
                if (n != null && !found.Contains(n))
                {
                    found.Add(n);
                }
            }

            if (tree.Root == null || string.IsNullOrWhiteSpace(textOrId))
            {
                return found;
            }

            var inputs = InputInfos(tree);
            bool Takes(Node n) => n.Element is InputView || n.Element is Picker || n.Element is DatePicker || n.Element is TimePicker || n.Element is Slider || n.Element is Stepper;
            Node FirstInside(Node n) => Takes(n) ? n : n.Descendants().FirstOrDefault(Takes);

            if (IsId(textOrId))
            {
                var id = textOrId.Substring(1);
                foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                {
                    foreach (var own in tree.All.Where(n => inputs.TryGetValue(n, out var info) && string.Equals(info.Id, id, comparison)))
                    {
                        Add(own);
                    }

                    foreach (var node in tree.All.Where(n => string.Equals(n.Element.AutomationId, id, comparison)))
                    {
                        Add(FirstInside(node));
                    }
                }

                return found;
            }

            var wanted = Normalize(textOrId);
            var ordered = tree.All.Where(Takes).ToList();
            IEnumerable<string> NamesOf(Node n)
            {
                if (inputs.TryGetValue(n, out var info))
                {
                    return info.Names;
                }

                switch (n.Element)
                {
                    case Picker picker:
                        return new[] { picker.Title };
                    default:
                        return Array.Empty<string>();
                }
            }

            foreach (var test in new Func<string, bool>[]
            {
                name => Normalize(name) == wanted,
                name => Normalize(name).Equals(wanted, StringComparison.OrdinalIgnoreCase),
                name => Normalize(name).IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0
            })
            {
                foreach (var hit in ordered.Where(n => NamesOf(n).Any(name => !string.IsNullOrEmpty(name) && test(name))))
                {
                    Add(hit);
                }
            }

            // A label beside the input: the nearest control around the label that holds an input.
            var labels = Matches(tree, textOrId)
                .Where(m => m.Node.Element is Label)
                .OrderBy(m => m.Tier)
                .ThenBy(m => m.Exact ? 0 : 1)
                .ThenBy(m => m.Node.Order);
            foreach (var match in labels)
            {
                foreach (var above in match.Node.Ancestors())
                {
                    var held = above.Descendants().Where(Takes).ToList();
                    if (held.Count > 0)
                    {
                        Add(held.FirstOrDefault(n => n.Order > match.Node.Order) ?? held[0]);
                        break;
                    }

                    if (above.Element is Page)
                    {
                        break;
                    }
                }
            }

            return found;
        }

        // ---- acting --------------------------------------------------------------------------

        /// <summary>
        /// What a tap on the node does: its own reaction or that of the nearest view the touch
        /// goes on to (see TouchPath).
        /// </summary>
        private static Action Resolve(Node node, Span span)
        {
            if (span != null && !Transparent(node))
            {
                var taps = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps.Count > 0)
                {
                    var label = (Label)node.Element;
                    return Enabled(label, () => taps.ForEach(t => t.SendTapped(label)));
                }
            }

            foreach (var (above, entered) in TouchPath(node))
            {
                var action = OwnAction(above, entered);
                if (action != null)
                {
                    return action;
                }
            }

            return null;
        }

        /// <summary>
        /// The views a touch on the node reaches, in the order they may take it, up to the page:
        /// the node, then each view around it in turn. An input-transparent view takes no touch:
        /// it goes first to the views beneath it, the earlier children of the same container that
        /// lie under it (in a Grid those sharing a cell with it, in an AbsoluteLayout or
        /// RelativeLayout all), each with its own reactions. Entered is true for a view the touch
        /// lands on, false for one around it.
        /// </summary>
        private static IEnumerable<(Node Node, bool Entered)> TouchPath(Node hit)
        {
            for (var level = hit; level != null; level = level.Parent)
            {
                if (!Transparent(level))
                {
                    yield return (level, level == hit);
                }
                else if (level.Parent != null)
                {
                    var siblings = level.Parent.Children;
                    for (var i = siblings.IndexOf(level) - 1; i >= 0; i--)
                    {
                        if (!Transparent(siblings[i]) && Under(level.Parent, siblings[i], level))
                        {
                            yield return (siblings[i], true);
                        }
                    }
                }

                if (level.Element is Page)
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Whether a view takes no touch: it is InputTransparent, or inside a layout that is
        /// InputTransparent with CascadeInputTransparent.
        /// </summary>
        private static bool Transparent(Node node)
        {
            if (node.Kind != NodeKind.Element || !(node.Element is VisualElement visual))
            {
                return false;
            }

            if (visual.InputTransparent)
            {
                return true;
            }

            return node.Ancestors().Any(a => a.Kind == NodeKind.Element && a.Element is Layout layout && layout.InputTransparent && layout.CascadeInputTransparent);
        }

        /// <summary>
        /// Whether the earlier child lies under the later one in their container.
        /// </summary>
        private static bool Under(Node container, Node lower, Node upper)
        {
            switch (container.Element)
            {
                case Grid _:
                    var a = lower.Element;
                    var b = upper.Element;
                    return Grid.GetRow(a) < Grid.GetRow(b) + Math.Max(1, Grid.GetRowSpan(b))
                        && Grid.GetRow(b) < Grid.GetRow(a) + Math.Max(1, Grid.GetRowSpan(a))
                        && Grid.GetColumn(a) < Grid.GetColumn(b) + Math.Max(1, Grid.GetColumnSpan(b))
                        && Grid.GetColumn(b) < Grid.GetColumn(a) + Math.Max(1, Grid.GetColumnSpan(a));
                case AbsoluteLayout _:
                case RelativeLayout _:
                    return true;
                default:
                    return false;
            }
        }

        private static Action OwnAction(Node node, bool isTarget)
        {
            var element = node.Element;
            switch (node.Kind)
            {
                case NodeKind.Tab:
                    var section = (ShellSection)element;
                    return () =>
                    {
                        var shell = (Shell)Application.Current.MainPage;
                        ((IShellItemController)shell.CurrentItem).ProposeSection(section, true);
                    };
                case NodeKind.Toolbar:
                    var toolbar = (ToolbarItem)element;
                    return () =>
                    {
                        if (!toolbar.IsEnabled)
                        {
                            throw new DisabledException($"The toolbar item \"{toolbar.Text}\" is disabled.");
                        }

                        ((IMenuItemController)toolbar).Activate();
                    };
                case NodeKind.SwipeItem:
                    var owner = node.SwipeOwner;
                    return () =>
                    {
                        if (element is MenuItem menu && !menu.IsEnabled)
                        {
                            throw new DisabledException($"The swipe item \"{menu.Text}\" is disabled.");
                        }

                        var items = ScreenTree.Revealed(owner);
                        ((ISwipeItem)element).OnInvoked();
                        if (items == null || items.SwipeBehaviorOnInvoked != SwipeBehaviorOnInvoked.RemainOpen)
                        {
                            ScreenTree.Reveal(owner, null);
                            owner.Close(false);
                        }
                    };
                case NodeKind.Native:
                    var native = node.Native;
                    return native.HasOnClickListeners ? () => native.PerformClick() : (Action)null;
            }

            switch (element)
            {
                case Button button:
                    // A tap here raises only Clicked (and the button's Command through it). On
                    // Android the button's touch handling also raises Pressed and Released around
                    // the click, so handlers on those events never run in this stub.
                    return Enabled(button, () => ((IButtonController)button).SendClicked());
                case ImageButton imageButton:
                    return Enabled(imageButton, () => ((IButtonController)imageButton).SendClicked());
                case CheckBox check:
                    return Enabled(check, () => check.IsChecked = !check.IsChecked);
                case Switch toggle:
                    return Enabled(toggle, () => toggle.IsToggled = !toggle.IsToggled);
                case RadioButton radio:
                    return Enabled(radio, () => radio.IsChecked = true);
                case InputView input when isTarget:
                    return Enabled(input, () => Focus(input));
            }

            if (element is View view)
            {
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps.Count > 0)
                {
                    var single = taps.Where(t => t.NumberOfTapsRequired <= 1).ToList();
                    if (single.Count == 0)
                    {
                        single = taps;
                    }

                    return Enabled(view, () => single.ForEach(t => t.SendTapped(view)));
                }
            }

            if (node.Item != null && !node.Item.IsSupplement)
            {
                var info = node.Item;
                if (info.Owner is ListView list && info.Cell != null)
                {
                    return () =>
                    {
                        if (!list.IsEnabled || !info.Cell.IsEnabled)
                        {
                            throw new DisabledException("The row is disabled.");
                        }

                        if (info.Group >= 0)
                        {
                            list.NotifyRowTapped(info.Group, info.IndexInGroup, info.Cell);
                        }
                        else
                        {
                            list.NotifyRowTapped(info.Index, info.Cell);
                        }
                    };
                }

                if (info.Owner is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                {
                    return () =>
                    {
                        if (!selectable.IsEnabled)
                        {
                            throw new DisabledException("The list is disabled.");
                        }

                        if (selectable.SelectionMode == SelectionMode.Single)
                        {
                            selectable.SelectedItem = info.Item;
                        }
                        else
                        {
                            var selected = selectable.SelectedItems;
                            if (selected.Contains(info.Item))
                            {
                                selected.Remove(info.Item);
                            }
                            else
                            {
                                selected.Add(info.Item);
                            }
                        }
                    };
                }
            }

            if (isTarget && !(element is Page))
            {
                var inputs = node.Descendants().Where(d => d.Element is InputView).ToList();
                if (inputs.Count == 1)
                {
                    var input = (InputView)inputs[0].Element;
                    return Enabled(input, () => Focus(input));
                }
            }

            return null;
        }

        private static Action Enabled(VisualElement element, Action action)
        {
            return () =>
            {
                if (!element.IsEnabled)
                {
                    throw new DisabledException($"{element.GetType().Name}{Id(element)} is disabled.");
                }

                action();
            };
        }

        private static Action SwipeAction(Node node, SwipeDirection direction)
        {
            var element = node.Element;
            if (node.Kind == NodeKind.Native)
            {
                return NativeViews.SwipeAction(node.Native, direction);
            }

            if (element is View view)
            {
                var recognizers = view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(r => (r.Direction & direction) == direction).ToList();
                if (recognizers.Count > 0)
                {
                    return Enabled(view, () => recognizers.ForEach(r => r.SendSwiped(view, direction)));
                }
            }

            if (element is SwipeView swipe && swipe.IsEnabled)
            {
                var open = ScreenTree.Revealed(swipe);
                if (open != null && open == ItemsFor(swipe, Opposite(direction)))
                {
                    return () =>
                    {
                        ScreenTree.Reveal(swipe, null);
                        swipe.Close(false);
                    };
                }

                var items = ItemsFor(swipe, direction);
                if (items != null && items.Count > 0)
                {
                    return () =>
                    {
                        var controller = (ISwipeViewController)swipe;
                        controller.SendSwipeStarted(new SwipeStartedEventArgs(direction));
                        if (items.Mode == SwipeMode.Execute)
                        {
                            controller.SendSwipeEnded(new SwipeEndedEventArgs(direction, false));
                            var first = items.OfType<ISwipeItem>().FirstOrDefault(i => !(i is MenuItem m) || m.IsEnabled);
                            first?.OnInvoked();
                        }
                        else
                        {
                            ScreenTree.Reveal(swipe, items);
                            swipe.Open(OpenSideFor(direction), false);
                            controller.SendSwipeEnded(new SwipeEndedEventArgs(direction, true));
                        }
                    };
                }
            }

            if (element is CarouselView carousel && carousel.IsSwipeEnabled && carousel.IsEnabled && (direction == SwipeDirection.Left || direction == SwipeDirection.Right))
            {
                var count = node.Children.Count(c => c.IsItemRoot);
                var next = carousel.Position + (direction == SwipeDirection.Left ? 1 : -1);
                if (carousel.Loop && count > 0)
                {
                    next = (next + count) % count;
                }

                if (next >= 0 && next < count)
                {
                    return () => ((IElementController)carousel).SetValueFromRenderer(CarouselView.PositionProperty, next);
                }
            }

            return null;
        }

        /// <summary>
        /// One end of a drag: the best match (those with such a view first), or the nth with
        /// "TEXT@N", and the view that takes the gesture, on its touch path (see TouchPath).
        /// </summary>
        private static View DragEnd(ScreenTree tree, string textOrId, Func<View, bool> takes, string refusal)
        {
            var wanted = Which(textOrId, out var nth);
            var candidates = Matches(tree, wanted)
                .Select(m => new { Match = m, View = TouchPath(m.Node).Select(t => t.Node.Element).OfType<View>().FirstOrDefault(takes) })
                .OrderBy(c => c.Match.Tier)
                .ThenBy(c => c.View != null ? 0 : 1)
                .ThenBy(c => c.Match.Exact ? 0 : 1)
                .ThenBy(c => c.Match.Node.Order)
                .ToList();
            var best = Nth(tree, candidates, nth, textOrId);
            if (best.View == null)
            {
                throw Fail(tree, $"\"{textOrId}\" ({Describe(best.Match.Node)}) {refusal}.");
            }

            return best.View;
        }

        private static SwipeItems ItemsFor(SwipeView swipe, SwipeDirection direction)
        {
            switch (direction)
            {
                case SwipeDirection.Left:
                    return swipe.RightItems;
                case SwipeDirection.Right:
                    return swipe.LeftItems;
                case SwipeDirection.Up:
                    return swipe.BottomItems;
                default:
                    return swipe.TopItems;
            }
        }

        private static OpenSwipeItem OpenSideFor(SwipeDirection direction)
        {
            switch (direction)
            {
                case SwipeDirection.Left:
                    return OpenSwipeItem.RightItems;
                case SwipeDirection.Right:
                    return OpenSwipeItem.LeftItems;
                case SwipeDirection.Up:
                    return OpenSwipeItem.BottomItems;
                default:
                    return OpenSwipeItem.TopItems;
            }
        }

        private static SwipeDirection Opposite(SwipeDirection direction)
        {
            switch (direction)
            {
                case SwipeDirection.Left:
                    return SwipeDirection.Right;
                case SwipeDirection.Right:
                    return SwipeDirection.Left;
                case SwipeDirection.Up:
                    return SwipeDirection.Down;
                default:
                    return SwipeDirection.Up;
            }
        }

        private static void Focus(VisualElement element)
        {
            if (focused != null && focused != element && focused.IsFocused)
            {
                Unfocus(focused);
            }

            focused = element as InputView;
            if (!element.IsFocused)
            {
                ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            }
        }

        private static void Unfocus(VisualElement element)
        {
            if (element.IsFocused)
            {
                ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }

            if (focused == element)
            {
                focused = null;
            }
        }

        private static ScreenException Fail(ScreenTree tree, string message)
        {
            var screen = Print(tree);
            return new ScreenException(message, screen);
        }
    }

    internal sealed class DisabledException : InvalidOperationException
    {
        public DisabledException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Nothing on screen fits the request; the message ends with the printed screen.
    /// </summary>
    public class ScreenException : Exception
    {
        public ScreenException(string message, string screen)
            : base(message + Environment.NewLine + "Screen:" + Environment.NewLine + screen)
        {
            Screen = screen;
        }

        /// <summary>
        /// The screen as printed when the request failed.
        /// </summary>
        public string Screen { get; }
    }
}
