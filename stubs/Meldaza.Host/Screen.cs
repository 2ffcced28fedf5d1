// Stand-in for the phone's screen and the finger (the Forms renderers and touch input): prints the
// current page as numbered text and acts on an element by number through the page's own
// bindings, commands, gesture recognizers and events. It also sends Appearing/Disappearing, which
// the renderers send on the phone.
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Meldaza.Host
{
    public sealed class Screen
    {
        private readonly List<object> _numbered = new List<object>();
        private List<Page> _shown = new List<Page>();
        // Views drawn from an items view's template, kept per item so that numbers stay valid.
        private readonly ConditionalWeakTable<object, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<object, Dictionary<object, View>>();

        /// <summary>The popup pages on top of the app, bottom first.</summary>
        private static IReadOnlyList<PopupPage> Popups() => PopupNavigation.Instance.PopupStack;

        /// <summary>Runs a tap on an entry of a list shown by ShowList (the notification shade).</summary>
        public Action<object> TapOther = _ => { };

        /// <summary>Shows a list of the device's own (the notification shade) instead of the page; `tap N` then taps its entries.</summary>
        public string ShowList(string title, IEnumerable<(object target, string text)> entries)
        {
            _numbered.Clear();
            var sb = new StringBuilder("== " + title + " ==\n");
            foreach (var (target, text) in entries) Line(sb, 0, target, text);
            return sb.ToString();
        }

        /// <summary>Names what is on top, so a change of page or popup can be told apart.</summary>
        public string Signature => string.Join(">", Chain().Concat(Popups()).Select(p => p.GetType().Name + ":" + RuntimeHelpers.GetHashCode(p)));

        /// <summary>The pages shown, root first: the main page, its modal pages and the current pages of containers.</summary>
        private static List<Page> Chain()
        {
            var chain = new List<Page>();
            var page = Application.Current?.MainPage;
            if (page == null) return chain;
            var modal = page.Navigation.ModalStack;
            if (modal.Count > 0) page = modal[modal.Count - 1];
            while (page != null)
            {
                chain.Add(page);
                page = page switch
                {
                    FlyoutPage flyout => flyout.Detail,
                    IPageContainer<Page> container => container.CurrentPage,
                    _ => null
                };
            }
            return chain;
        }

        /// <summary>Sends Disappearing to the pages no longer shown and Appearing to those newly shown.</summary>
        public void SyncLifecycle()
        {
            var now = Chain();
            foreach (var gone in _shown.Where(p => !now.Contains(p)).Reverse()) ((IPageController)gone).SendDisappearing();
            foreach (var come in now.Where(p => !_shown.Contains(p))) ((IPageController)come).SendAppearing();
            _shown = now;
        }

        public void SendDisappearingAll()
        {
            foreach (var page in _shown.AsEnumerable().Reverse()) ((IPageController)page).SendDisappearing();
            _shown = new List<Page>();
        }

        // ---- printing

        public string Print()
        {
            _numbered.Clear();
            var sb = new StringBuilder();
            var chain = Chain();
            var popups = Popups();
            if (chain.Count == 0) return "(no page)\n";
            var page = chain[chain.Count - 1];
            sb.Append("== ").Append(string.Join(" > ", chain.Select(Describe)));
            foreach (var popup in popups) sb.Append(" > popup ").Append(Describe(popup));
            sb.Append(" ==\n");
            if (popups.Count > 0)
            {
                var top = popups[popups.Count - 1];
                if (top.CloseWhenBackgroundIsClicked) Line(sb, 0, new Outside(top), "(outside the popup)");
                Walk(top, 0, sb);
                return sb.ToString();
            }
            if (chain.OfType<NavigationPage>().Any(n => n.Navigation.NavigationStack.Count > 1)) sb.Append("   (back)\n");
            foreach (var tool in chain.SelectMany(p => p.ToolbarItems))
                Line(sb, 0, tool, "tool [" + (string.IsNullOrEmpty(tool.Text) ? Describe(tool.IconImageSource) : tool.Text) + "]");
            // What the page puts in the navigation bar (a search field) comes first, as on screen.
            if (NavigationPage.GetTitleView(page) is View titleView) Walk(titleView, 0, sb);
            Walk(page, 0, sb);
            return sb.ToString();
        }

        private static string Describe(Page p) => string.IsNullOrEmpty(p.Title) ? p.GetType().Name : $"{p.GetType().Name} \"{p.Title}\"";

        // An icon drawn from a font has no readable text: its file or kind names it.
        private static string Describe(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            null => "",
            _ => "icon"
        };

        private void Line(StringBuilder sb, int depth, object target, string text)
        {
            if (target != null) _numbered.Add(target);
            sb.Append(target != null ? _numbered.Count.ToString().PadLeft(3) : "   ").Append(' ')
              .Append(new string(' ', depth * 2)).Append(text).Append('\n');
        }

        // A text drawn in the app's colour for a check met (OkColor), as the sign-up's password rules are.
        private static string Marked(Label label) =>
            Application.Current?.Resources.TryGetValue("OkColor", out var ok) == true && label.TextColor.Equals(ok) ? " (ok)" : "";

        private static bool Tappable(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        // The position each carousel had when last shown.
        private static readonly ConditionalWeakTable<CarouselView, StrongBox<int>> _positions = new ConditionalWeakTable<CarouselView, StrongBox<int>>();

        private void Walk(Element e, int depth, StringBuilder sb)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            // A view that lets touches through (InputTransparent) takes none itself: shown as disabled.
            string off = e is VisualElement { IsEnabled: false } or VisualElement { InputTransparent: true } ? " (disabled)" : "";
            switch (e)
            {
                case Label label:
                    var spans = label.FormattedText?.Spans;
                    Line(sb, depth, label, "label \"" + (spans != null ? string.Concat(spans.Select(s => s.Text)) : label.Text) + "\"" + Marked(label) + (Tappable(label) ? " (tap)" : ""));
                    foreach (var span in spans?.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? Enumerable.Empty<Span>())
                        Line(sb, depth + 1, span, "link \"" + span.Text + "\"");
                    return;
                case Entry entry:
                    Line(sb, depth, entry, $"entry \"{(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}\" ({entry.Placeholder}){off}");
                    return;
                case Editor editor:
                    Line(sb, depth, editor, $"editor \"{editor.Text}\" ({editor.Placeholder}){off}");
                    return;
                case SearchBar search:
                    Line(sb, depth, search, $"search \"{search.Text}\" ({search.Placeholder}){off}");
                    return;
                case Button button:
                    Line(sb, depth, button, "button [" + (string.IsNullOrEmpty(button.Text) ? Describe(button.ImageSource) : button.Text) + "]" + off);
                    return;
                case ImageButton imageButton:
                    Line(sb, depth, imageButton, "button [" + Describe(imageButton.Source) + "]" + off);
                    return;
                case Switch toggle:
                    Line(sb, depth, toggle, "switch " + (toggle.IsToggled ? "on" : "off") + off);
                    return;
                case CheckBox check:
                    Line(sb, depth, check, "check " + (check.IsChecked ? "[x]" : "[ ]") + off);
                    return;
                case Picker picker:
                    Line(sb, depth, picker, $"picker \"{picker.SelectedItem}\" ({picker.Title}): " + string.Join(" | ", picker.Items.Count > 0 ? picker.Items : picker.ItemsSource?.Cast<object>() ?? picker.Items));
                    return;
                case DatePicker date:
                    Line(sb, depth, date, "date " + date.Date.ToString("yyyy-MM-dd"));
                    return;
                case TimePicker time:
                    Line(sb, depth, time, "time " + time.Time.ToString(@"hh\:mm"));
                    return;
                case WebView web:
                    // What the web view shows: an HTML source's text, or a URL source's address.
                    Line(sb, depth, null, "web " + (web.Source switch
                    {
                        HtmlWebViewSource html => "\"" + HtmlText(html.Html) + "\"",
                        UrlWebViewSource url => url.Url,
                        _ => ""
                    }));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) Line(sb, depth, null, "(busy)");
                    return;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    Line(sb, depth, null, $"list ({cells.Count} items)");
                    for (int i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i];
                        Line(sb, depth + 1, cell, "item " + (cell is TextCell text ? "\"" + text.Text + "\"" : ""));
                        if (cell is ViewCell viewCell && viewCell.View != null) Walk(viewCell.View, depth + 2, sb);
                    }
                    return;
                case ItemsView items:
                    var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    Line(sb, depth, null, $"{(items is CarouselView ? "carousel" : "list")} ({source.Count} items)");
                    // The platform's carousel makes the item it shows (at its position) the current one, first, when
                    // the current one is removed and when the app moves the position.
                    if (items is CarouselView shown && source.Count > 0 && (shown.CurrentItem == null || !source.Contains(shown.CurrentItem)
                        || _positions.TryGetValue(shown, out var last) && last.Value != shown.Position))
                        shown.CurrentItem = source.ElementAtOrDefault(Math.Min(shown.Position, source.Count - 1));
                    if (items is CarouselView moved) _positions.AddOrUpdate(moved, new StrongBox<int>(moved.Position));
                    foreach (var entry in source)
                    {
                        // A grouped list shows each group's header, then the group's own items.
                        if (items is GroupableItemsView { IsGrouped: true } grouped && entry is System.Collections.IEnumerable group)
                        {
                            if (grouped.GroupHeaderTemplate != null) Walk(ItemView(items, (group, "header"), grouped.GroupHeaderTemplate, group), depth + 1, sb);
                            foreach (var groupItem in group)
                            {
                                Line(sb, depth + 1, null, "item");
                                Walk(ItemView(items, groupItem), depth + 2, sb);
                            }
                            continue;
                        }
                        var item = entry;
                        var view = ItemView(items, item);
                        // A carousel shows one item at a time; tapping another swipes to it.
                        if (items is CarouselView carousel && !Equals(carousel.CurrentItem ?? source.ElementAtOrDefault(carousel.Position), item))
                        {
                            Line(sb, depth + 1, new ItemRef(items, item), "item (not shown)");
                            continue;
                        }
                        if (items is SelectableItemsView { SelectionMode: not SelectionMode.None } sel) Line(sb, depth + 1, new ItemRef(items, item), IsSelected(sel, item) ? "item (selected)" : "item");
                        else Line(sb, depth + 1, null, "item");
                        if (view != null) Walk(view, depth + 2, sb);
                    }
                    return;
            }
            if (e is View v && Tappable(v))
            {
                Line(sb, depth, v, "tap " + v.GetType().Name + off);
                depth++;
            }
            // A view that takes a pinch (`pinch N SCALE`), with its content's scale once zoomed.
            else if (e is View z && z.GestureRecognizers.OfType<PinchGestureRecognizer>().Any())
            {
                Line(sb, depth, z, "pinch " + z.GetType().Name + (z is ContentView { Content.Scale: not 1d } c ? $" (scale {c.Content.Scale:0.##})" : "") + off);
                depth++;
            }
            foreach (var child in ((IElementController)e).LogicalChildren.ToList()) Walk(child, depth, sb);
        }

        // The text an HTML page shows: its head, scripts and tags left out, white space made single.
        private static string HtmlText(string html) => System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(
            Regex.Replace(html ?? "", @"<(head|script|style)\b[\s\S]*?</\1>", "", RegexOptions.IgnoreCase), "<[^>]*>", " "), @"\s+", " ")).Trim();

        private static bool IsSelected(SelectableItemsView view, object item) =>
            view.SelectionMode == SelectionMode.Single ? Equals(view.SelectedItem, item) : view.SelectedItems?.Contains(item) == true;

        private sealed record ItemRef(ItemsView View, object Item);

        private sealed record Outside(PopupPage Popup);

        /// <summary>The item drawn through the view's own template (or its text when there is none).</summary>
        private View ItemView(ItemsView items, object item) => ItemView(items, item, items.ItemTemplate, item);

        private View ItemView(ItemsView items, object key, DataTemplate template, object item)
        {
            var views = _itemViews.GetOrCreateValue(items);
            if (views.TryGetValue(key, out var view)) return view;
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, items);
            var content = template?.CreateContent();
            view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = items;
            views[key] = view;
            return view;
        }

        // ---- the finger

        private object Target(int n)
        {
            if (n < 1 || n > _numbered.Count) throw new ArgumentException($"no element {n} on the screen");
            return _numbered[n - 1];
        }

        public void Tap(int n)
        {
            var target = Target(n);
            switch (target)
            {
                case Button b: if (b.IsEnabled && !b.InputTransparent) ((IButtonController)b).SendClicked(); return;
                case ImageButton ib: if (ib.IsEnabled) ((IButtonController)ib).SendClicked(); return;
                case Switch s: if (s.IsEnabled) s.IsToggled = !s.IsToggled; return;
                case CheckBox c: if (c.IsEnabled) c.IsChecked = !c.IsChecked; return;
                case ToolbarItem tool: ((IMenuItemController)tool).Activate(); return;
                case Span span: foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>()) Tapped(tap, null, span); return;
                case Cell cell:
                    var list = (ListView)cell.Parent;
                    ((IListViewController)list).NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(cell), cell);
                    return;
                case ItemRef item: Select(item.View, item.Item); return;
                case Outside outside: PopupNavigation.Instance.RemovePageAsync(outside.Popup); return;
                case not Element: TapOther(target); return;
            }
            // A touch on anything else goes to the nearest view, itself or around it, that takes taps.
            for (var e = target as Element; e != null; e = e.Parent)
            {
                if (e is VisualElement { IsEnabled: false } or VisualElement { InputTransparent: true }) return;
                if (e is View v && Tappable(v))
                {
                    foreach (var tap in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) Tapped(tap, v, v);
                    return;
                }
                if (e.Parent is ItemsView items && _itemViews.TryGetValue(items, out var views) && views.ContainsValue(e as View))
                {
                    Select(items, e.BindingContext);
                    return;
                }
            }
            Console.WriteLine("[finger] nothing takes a tap there");
        }

        // On the phone a tap on a span is reported with its label as the sender.
        private static void Tapped(TapGestureRecognizer tap, View view, BindableObject source) =>
            tap.SendTapped(view ?? (source as Element)?.Parent?.Parent as View);

        private static void Select(ItemsView items, object item)
        {
            switch (items)
            {
                case SelectableItemsView sel when sel.SelectionMode == SelectionMode.Single: sel.SelectedItem = item; break;
                case SelectableItemsView sel when sel.SelectionMode == SelectionMode.Multiple:
                    if (!sel.SelectedItems.Remove(item)) sel.SelectedItems.Add(item);
                    break;
                // A swipe, as the platform's carousel makes it: the item shown, then its position (PositionChanged reads the item),
                // and the scroll that took it there.
                case CarouselView carousel:
                    carousel.CurrentItem = item;
                    carousel.Position = carousel.ItemsSource.Cast<object>().ToList().IndexOf(item);
                    carousel.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = carousel.Position, CenterItemIndex = carousel.Position, LastVisibleItemIndex = carousel.Position });
                    break;
                default: Console.WriteLine("[finger] the list takes no selection"); break;
            }
        }

        public void Type(int n, string text)
        {
            switch (Target(n))
            {
                case Entry entry: entry.Text = text; ((IEntryController)entry).SendCompleted(); break;
                case Editor editor: editor.Text = text; ((IEditorController)editor).SendCompleted(); break;
                case SearchBar search: search.Text = text; ((ISearchBarController)search).OnSearchButtonPressed(); break;
                case Picker picker:
                    var items = (picker.Items.Count > 0 ? picker.Items.Cast<object>() : picker.ItemsSource?.Cast<object>() ?? picker.Items.Cast<object>()).ToList();
                    picker.SelectedIndex = items.FindIndex(i => string.Equals(i?.ToString(), text, StringComparison.OrdinalIgnoreCase));
                    break;
                case DatePicker date: date.Date = DateTime.Parse(text); break;
                case TimePicker time: time.Time = TimeSpan.Parse(text); break;
                default: Console.WriteLine("[finger] nothing to type into there"); break;
            }
        }

        /// <summary>A finger held on one element and dropped on another: the drag gesture nearest the first, the drop gesture nearest the second.</summary>
        public void Drag(int from, int to)
        {
            var drag = Nearest<DragGestureRecognizer>(from, out var source);
            var drop = Nearest<DropGestureRecognizer>(to, out _);
            var data = drag.SendDragStarting(source).Data;
            drop.SendDragOver(new DragEventArgs(data));
            drop.SendDrop(new DropEventArgs(data.View));
        }

        /// <summary>Two fingers spread (scale above 1) or closed on an element: the pinch gesture nearest it, started, scaled by that much about its centre, ended.</summary>
        public void Pinch(int n, double scale)
        {
            var pinch = Nearest<PinchGestureRecognizer>(n, out var view);
            var centre = new Point(0.5, 0.5);
            pinch.SendPinchStarted(view, centre);
            pinch.SendPinch(view, scale, centre);
            pinch.SendPinchEnded(view);
        }

        /// <summary>The gesture of that kind on the element or the nearest view around it that has one.</summary>
        private T Nearest<T>(int n, out View view) where T : GestureRecognizer
        {
            for (var e = Target(n) as Element; e != null; e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<T>().FirstOrDefault() is T found) { view = v; return found; }
            throw new ArgumentException($"element {n} takes no " + typeof(T).Name);
        }

        /// <summary>The back key, as the activity's: the top popup first, else modal pages, else the main page's own back.</summary>
        public void Back() => Popup.SendBackPressed(PageBack);

        private static void PageBack()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return;
            var modal = main.Navigation.ModalStack;
            if (modal.Count > 0)
            {
                if (!modal[modal.Count - 1].SendBackButtonPressed()) main.Navigation.PopModalAsync();
            }
            else if (!main.SendBackButtonPressed())
            {
                Console.WriteLine("[device] back at the root page: the app would close");
            }
        }
    }
}
