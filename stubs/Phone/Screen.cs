// Stands in for the phone's screen and touch: shows the current page as numbered text and does what
// a finger would (tap, type, toggle, pick, draw, back, the flyout menu, the QR camera, a tapped push). Tests drive the app
// through the same class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;

namespace Phone
{
    /// <summary>
    /// Shows the page on top as numbered text and acts on it with the delegates each Item keeps
    /// from the last Render or Menu. Numbers hold only for that render: every action runs on the
    /// main loop and then calls WaitIdle, which marks the items stale, so the next Do, or Find,
    /// renders again before it looks up a number. WaitIdle repeats until the loop is idle and
    /// neither a page change nor a list end has started more work.
    /// </summary>
    public class Screen
    {
        /// <summary>One numbered thing on the screen and what a finger does to it.</summary>
        class Item
        {
            public string Line;                     // as printed, with the texts inside it
            public Action Tap;
            public Action<string> Type, Pick, Draw;
            public Action Toggle;
        }

        static readonly PropertyInfo platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        readonly MainLoop loop;
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> built = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        List<Item> items = new List<Item>();
        StringBuilder text;
        Page shown;
        bool stale = true;                          // items are of an older screen

        public Screen(MainLoop loop) { this.loop = loop; }

        public TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>The page on top: modal, else navigation top, else the shell's current page.</summary>
        public Page CurrentPage => loop.Invoke(() => Path().LastOrDefault());

        /// <summary>
        /// Waits until the app is idle; a newly shown page gets Appearing (and the one it hides
        /// Disappearing) as on the phone, and the wait goes on until that work is done too.
        /// </summary>
        public Screen WaitIdle()
        {
            while (true)
            {
                if (!loop.WaitIdle(Timeout)) throw new TimeoutException("the app is still busy after " + Timeout);
                bool changed = loop.Invoke(() =>
                {
                    var path = Path();
                    // On a phone, a page's renderer sets IsPlatformEnabled when the page is
                    // attached. Nothing is drawn here, so each page on the path is marked enabled
                    // by reflection.
                    foreach (var p in path) platformEnabled.SetValue(p, true);
                    var page = path.LastOrDefault();
                    if (page == shown) return ShowListEnds(page);
                    shown?.SendDisappearing();
                    shown = page;
                    // Forms platforms raise these events themselves. Here a change is found by
                    // comparing with the last shown page, and returning true makes the outer loop
                    // wait again for the handlers' work.
                    page?.SendAppearing();
                    return true;
                });
                stale = true;
                if (!changed) return this;
            }
        }

        readonly ConditionalWeakTable<ItemsView, object> endShown = new ConditionalWeakTable<ItemsView, object>();

        /// <summary>
        /// The whole list is on this screen, so its end is in view: as the phone does when the end
        /// scrolls into view, a list that asks for it (RemainingItemsThreshold) is told, once for
        /// each length, and loads more. Returns whether one was told.
        /// </summary>
        bool ShowListEnds(Element e)
        {
            bool told = false;
            if (e is ItemsView iv && iv.IsVisible && iv.RemainingItemsThreshold >= 0)
            {
                int count = iv.ItemsSource?.Cast<object>().Count() ?? 0;
                // Unlike a phone, where scrolling raises this, it is raised once for each new item
                // count. For example, 20 items raise it; a load that makes 40 raises it again; a
                // load that adds nothing does not, which ends the repeat in WaitIdle.
                if (count > 0 && !(endShown.TryGetValue(iv, out var seen) && (int)seen == count))
                {
                    endShown.AddOrUpdate(iv, count);
                    iv.SendRemainingItemsThresholdReached();
                    told = true;
                }
            }
            if (e != null)
                foreach (var child in ((IElementController)e).LogicalChildren.ToList()) told |= ShowListEnds(child);
            return told;
        }

        List<Page> Path()
        {
            var path = new List<Page>();
            var main = Application.Current?.MainPage;
            if (main == null) return path;
            path.Add(main);
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null) path.Add(modal);
            for (var page = path.Last(); page != null;)
            {
                Page inner = null;
                switch (page)
                {
                    case NavigationPage n: inner = n.CurrentPage; break;
                    case FlyoutPage f: inner = f.Detail; break;
                    case TabbedPage t: inner = t.CurrentPage; break;
                    case Shell s:
                        var section = s.CurrentItem?.CurrentItem;
                        if (section == null) break;
                        inner = ((IShellSectionController)section).PresentedPage
                            ?? ((IShellContentController)section.CurrentItem)?.GetOrCreateContent();
                        break;
                }
                if (inner != null) path.Add(inner);
                page = inner;
            }
            return path;
        }

        /// <summary>The current page as text, its actionable parts numbered from 1.</summary>
        public string Render() => loop.Invoke(() =>
        {
            items = new List<Item>();
            text = new StringBuilder();
            var path = Path();
            var page = path.LastOrDefault();
            stale = false;
            if (page == null) return "(no page)\n";
            var title = path.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t));
            text.AppendLine($"== {title} ==");
            foreach (var t in path.SelectMany(p => p.ToolbarItems).Distinct())
                Add(0, $"toolbar \"{t.Text}\"", tap: () => ((IMenuItemController)t).Activate());
            Walk(page, 0);
            return text.ToString();
        });

        /// <summary>The number of the first item whose line (with the texts inside it) contains text; 0 if none.</summary>
        public int Find(string part) => Fresh().items.FindIndex(i => i.Line.Contains(part, StringComparison.OrdinalIgnoreCase)) + 1;

        public Screen Tap(int n) => Do(n, i => i.Tap, a => a());
        /// <summary>Types value into an entry; enter also presses the keyboard's return key (Completed, ReturnCommand).</summary>
        public Screen Type(int n, string value, bool enter = false) => Do(n, i => i.Type, a => a(value + (enter ? "\n" : "")));
        public Screen Toggle(int n) => Do(n, i => i.Toggle, a => a());
        public Screen Pick(int n, string value) => Do(n, i => i.Pick, a => a(value));
        /// <summary>A finger's stroke on a signature pad through points "x,y x,y ...".</summary>
        public Screen Draw(int n, string points) => Do(n, i => i.Draw, a => a(points));

        Screen Fresh()
        {
            if (stale) Render();
            return this;
        }

        Screen Do<T>(int n, Func<Item, T> action, Action<T> run) where T : Delegate
        {
            Fresh();
            if (n < 1 || n > items.Count) throw new ArgumentException($"there is no item {n} on the screen");
            var a = action(items[n - 1]) ?? throw new ArgumentException($"item {n} cannot do that: {items[n - 1].Line}");
            loop.Invoke(() => run(a));
            return WaitIdle();
        }

        /// <summary>The hardware back button: the page may handle it, else the top modal or page is popped.</summary>
        public Screen Back()
        {
            loop.Invoke(() =>
            {
                var main = Application.Current.MainPage;
                var modal = main.Navigation.ModalStack.LastOrDefault();
                // On Android an unhandled back press with no modal leaves the activity. Here the
                // app keeps running and only a message is shown.
                if ((modal ?? main).SendBackButtonPressed()) return;
                if (modal != null) main.Navigation.PopModalAsync();
                else Host.Tell("back: the app goes to the background");
            });
            return WaitIdle();
        }

        /// <summary>Opens the shell's flyout: its items and menu items, numbered; Tap(n) selects one.</summary>
        public string Menu() => loop.Invoke(() =>
        {
            items = new List<Item>();
            stale = false;
            text = new StringBuilder("== menu ==\n");
            if (!(Application.Current.MainPage is Shell shell)) return text.AppendLine("(no flyout)").ToString();
            shell.FlyoutIsPresented = true;
            foreach (var group in ((IShellController)shell).GenerateFlyoutGrouping())
                foreach (var element in group)
                {
                    var title = element is BaseShellItem b ? b.Title : element.ToString();
                    Add(0, title, tap: () => ((IShellController)shell).OnFlyoutItemSelected(element));
                }
            return text.ToString();
        });

        /// <summary>Shows TEXT to the QR camera.</summary>
        public Screen Scan(string value)
        {
            loop.Invoke(() =>
            {
                if (Host.ScanHook == null) Host.Tell("scan: no camera is open");
                else Host.ScanHook(value);
            });
            return WaitIdle();
        }

        /// <summary>Taps the push notification of the server's notification N in the phone's notification shade.</summary>
        public Screen Push(int id)
        {
            loop.Invoke(() => Host.PushHook(id));
            return WaitIdle();
        }

        void Line(int depth, string s) => text.Append(' ', 2 * depth).AppendLine(s);

        void Add(int depth, string line, Action tap = null, Action<string> type = null, Action toggle = null, Action<string> pick = null, string inner = null, Action<string> draw = null)
        {
            items.Add(new Item { Line = line + inner, Tap = tap, Type = type, Toggle = toggle, Pick = pick, Draw = draw });
            Line(depth, $"[{items.Count}] {line}");
        }

        static string Texts(Element e)
        {
            var parts = new List<string>();
            void Collect(Element x)
            {
                if (x is VisualElement v && !v.IsVisible) return;
                if (x is Label l) parts.Add(LabelText(l));
                else if (x is Button b) parts.Add(b.Text);
                foreach (var c in ((IElementController)x).LogicalChildren) Collect(c);
            }
            Collect(e);
            return " " + string.Join(" | ", parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        static string LabelText(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

        static string Image(ImageSource s) => s is FileImageSource f ? $" ({f.File})" : s is FontImageSource g ? $" ({g.Glyph})" : "";

        static string Off(VisualElement v) => v.IsEnabled ? "" : " (disabled)";

        void Walk(Element e, int depth)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            var tapper = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tapper != null && !(e is Button))
            {
                var view = (View)e;
                if (e is Label tl) { Add(depth, "tap \"" + LabelText(tl) + "\"" + Off(view), tap: () => tapper.SendTapped(view)); return; }
                Add(depth, "tap" + Off(view), tap: () => tapper.SendTapped(view), inner: Texts(e));
                depth++;
            }
            switch (e)
            {
                case Label l:
                    var s = LabelText(l);
                    if (!string.IsNullOrEmpty(s)) Line(depth, s);
                    return;
                case Button b:
                    Add(depth, $"button \"{b.Text}\"" + Image(b.ImageSource) + Off(b), tap: () => b.SendClicked());
                    return;
                case Image img:
                    if (img.Source is UriImageSource u) Line(depth, $"picture {u.Uri}");
                    return;
                case ImageButton ib:
                    Add(depth, "image button" + Image(ib.Source) + Off(ib), tap: () => ib.SendClicked());
                    return;
                case SearchBar sb:
                    // Typing into a search bar always presses its search button, with or without a
                    // trailing return, while on a phone that is a separate key press.
                    Add(depth, $"search \"{sb.Placeholder}\": {sb.Text}", type: v => { sb.Text = v.TrimEnd('\n'); sb.OnSearchButtonPressed(); });
                    return;
                case Entry en:
                    Add(depth, $"entry \"{en.Placeholder}\": {(en.IsPassword && !string.IsNullOrEmpty(en.Text) ? new string('*', en.Text.Length) : en.Text)}" + Off(en),
                        type: v => { en.Text = v.TrimEnd('\n'); if (v.EndsWith("\n")) en.SendCompleted(); });
                    return;
                case Editor ed:
                    // Trailing returns are dropped and Completed is not raised, whereas on a phone
                    // a return typed into an editor adds a line.
                    Add(depth, $"editor \"{ed.Placeholder}\": {ed.Text}" + Off(ed), type: v => ed.Text = v.TrimEnd('\n'));
                    return;
                case Switch sw:
                    Add(depth, "switch " + (sw.IsToggled ? "on" : "off") + Off(sw), toggle: () => sw.IsToggled = !sw.IsToggled);
                    return;
                case CheckBox cb:
                    Add(depth, "check box " + (cb.IsChecked ? "[x]" : "[ ]") + Off(cb), toggle: () => cb.IsChecked = !cb.IsChecked);
                    return;
                case RadioButton rb:
                    Add(depth, $"radio {(rb.IsChecked ? "(o)" : "( )")} {rb.Content}" + Off(rb), tap: () => rb.IsChecked = true, toggle: () => rb.IsChecked = true);
                    return;
                case Picker p:
                    Add(depth, $"picker \"{p.Title}\": {(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}   ({string.Join(" | ", p.Items)})" + Off(p),
                        pick: v =>
                        {
                            int i = p.Items.ToList().FindIndex(x => string.Equals(x, v, StringComparison.OrdinalIgnoreCase));
                            p.SelectedIndex = i >= 0 ? i : throw new ArgumentException($"the picker has no \"{v}\"");
                        });
                    return;
                case DatePicker dp:
                    Add(depth, $"date {dp.Date:yyyy-MM-dd}" + Off(dp), pick: v => dp.Date = DateTime.ParseExact(v, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return;
                case SignaturePad.Forms.SignaturePadView pad:
                    Add(depth, $"signature pad \"{pad.PromptText}\": {pad.Strokes.Count()} stroke(s)" + Off(pad), draw: v => pad.AddStroke(v.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                        .Select(w => w.Split(',')).Select(xy => new Point(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture)))));
                    return;
                case ActivityIndicator ai:
                    if (ai.IsRunning) Line(depth, "(busy)");
                    return;
                case ListView lv:
                    WalkListView(lv, depth);
                    return;
                case ItemsView iv:
                    WalkItemsView(iv, depth);
                    return;
                case TableView tv:
                    WalkTableView(tv, depth);
                    return;
                case SwipeView sv:
                    foreach (var si in new[] { sv.LeftItems, sv.RightItems, sv.TopItems, sv.BottomItems }.Where(x => x != null).SelectMany(x => x).OfType<SwipeItem>().Where(x => x.IsVisible))
                        Add(depth, $"swipe \"{si.Text}\"", tap: () => ((IMenuItemController)si).Activate());
                    break;
            }
            foreach (var child in ((IElementController)e).LogicalChildren.ToList()) Walk(child, depth);
        }

        void WalkHeader(object header, int depth)
        {
            if (header is View v) Walk(v, depth);
            else if (header != null) Line(depth, header.ToString());
        }

        void WalkListView(ListView lv, int depth)
        {
            WalkHeader(lv.Header, depth);
            var list = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            if (lv.IsGroupingEnabled)
                for (int g = 0; g < list.Count; g++)
                {
                    var group = list.GetGroup(g);
                    WalkCell(group.HeaderContent, depth, null);
                    for (int i = 0; i < group.Count; i++) { int gi = g, ii = i; var cell = group[i]; WalkCell(cell, depth + 1, () => lv.NotifyRowTapped(gi, ii, cell)); }
                }
            else
                for (int i = 0; i < list.Count; i++) { int ii = i; var cell = list[i]; WalkCell(cell, depth, () => lv.NotifyRowTapped(ii, cell)); }
            WalkHeader(lv.Footer, depth);
        }

        void WalkTableView(TableView tv, int depth)
        {
            var model = ((ITableViewController)tv).Model;
            int si = 0;
            foreach (var section in tv.Root)
            {
                if (!string.IsNullOrEmpty(section.Title)) Line(depth, "-- " + section.Title);
                int ci = 0;
                foreach (var cell in section) { int s = si, c = ci++; WalkCell(cell, depth + 1, () => model.RowSelected(s, c)); }
                si++;
            }
        }

        void WalkCell(Cell cell, int depth, Action tap)
        {
            if (cell == null) return;
            switch (cell)
            {
                case SwitchCell sc:
                    Add(depth, $"switch {sc.Text}: {(sc.On ? "on" : "off")}", toggle: () => sc.On = !sc.On);
                    break;
                case EntryCell ec:
                    Add(depth, $"entry {ec.Label} \"{ec.Placeholder}\": {ec.Text}", type: v => { ec.Text = v.TrimEnd('\n'); if (v.EndsWith("\n")) ec.SendCompleted(); });
                    break;
                case TextCell tc:
                    if (tap == null) Line(depth, $"{tc.Text} {tc.Detail}".Trim());
                    else Add(depth, $"item {tc.Text} {tc.Detail}".Trim(), tap: tap);
                    break;
                case ViewCell vc when vc.View != null:
                    if (tap == null) { Walk(vc.View, depth); break; }
                    Add(depth, "item", tap: tap, inner: Texts(vc.View));
                    Walk(vc.View, depth + 1);
                    break;
            }
        }

        void WalkItemsView(ItemsView iv, int depth)
        {
            WalkHeader((iv as StructuredItemsView)?.Header, depth);
            var source = iv.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var cache = built.GetOrCreateValue(iv);
            foreach (var gone in cache.Keys.Where(k => !source.Contains(k)).ToList()) cache.Remove(gone);
            var selectable = iv as SelectableItemsView;
            bool canSelect = selectable != null && selectable.SelectionMode != SelectionMode.None;
            if (source.Count == 0) WalkHeader(iv.EmptyView, depth);
            foreach (var item in source)
            {
                if (!cache.TryGetValue(item, out var view)) cache[item] = view = Build(iv, item);
                if (canSelect)
                {
                    Add(depth, Equals(selectable.SelectedItem, item) ? "item (selected)" : "item", tap: () => selectable.SelectedItem = item, inner: Texts(view));
                    Walk(view, depth + 1);
                }
                else Walk(view, depth);
            }
            WalkHeader((iv as StructuredItemsView)?.Footer, depth);
        }

        static View Build(ItemsView iv, object item)
        {
            var template = iv.ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, iv) : iv.ItemTemplate;
            var content = template?.CreateContent();
            var view = (content as ViewCell)?.View ?? content as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = iv;
            return view;
        }
    }
}
