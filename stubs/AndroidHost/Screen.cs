// Part of the stand-in Android host (see Program.cs), its console side: prints the page on screen as numbered
// lines and does what a finger would do to the numbered things (tap, type, set, swipe, long press, toolbar,
// side menu, back). Runs on the main loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    sealed class Screen
    {
        sealed class Item
        {
            public Element E;
            public Element Owner;   // the TableView or ListView of a cell
            public int Row;
            public Cell Cell;       // the cell the element sits in
            public SwipeView Swipe;
        }

        readonly HostPlatform _host;
        readonly List<Item> _items = new List<Item>();
        readonly List<ToolbarItem> _tools = new List<ToolbarItem>();
        Page _paged;
        StringBuilder _out;
        Cell _cell;
        SwipeView _swipe;

        public Screen(HostPlatform host) { _host = host; }

        Page Root => _host.App.MainPage;

        public string Print()
        {
            _out = new StringBuilder();
            _items.Clear();
            _tools.Clear();
            _paged = null;
            var modals = Root.Navigation.ModalStack;
            Page p = modals.Count > 0 ? modals[modals.Count - 1] : Root;
            var path = new List<string>();
            string title = null;
            while (true)
            {
                if (!(p is FlyoutPage f && f.IsPresented)) _tools.AddRange(p.ToolbarItems);
                if (p is FlyoutPage fp)
                {
                    path.Add(p.GetType().Name + (fp.IsPresented ? " (menu open)" : ""));
                    p = fp.IsPresented ? fp.Flyout : fp.Detail;
                }
                else if (p is NavigationPage np)
                {
                    title = np.CurrentPage?.Title;
                    p = np.CurrentPage;
                }
                else if (p is IPageContainer<Page> mp && mp.CurrentPage != null)
                {
                    _paged = p;
                    var children = ((IElementController)p).LogicalChildren;
                    path.Add(p.GetType().Name + " page " + (children.IndexOf(mp.CurrentPage) + 1) + "/" + children.Count);
                    p = mp.CurrentPage;
                }
                else
                {
                    path.Add(p.GetType().Name + " " + Q(p.Title));
                    break;
                }
            }
            title = title ?? p.Title;
            _out.AppendLine((string.IsNullOrEmpty(title) ? "" : "== " + title + " ==   ") + (modals.Count > 0 ? "modal: " : "") + string.Join(" > ", path));
            if (_tools.Count > 0)
                _out.AppendLine("toolbar: " + string.Join("  ", _tools.Select((t, i) => "t" + (i + 1) + " " + t.Text)));
            if (p is ContentPage cp) Walk(cp.Content, "");
            else foreach (var e in ((IElementController)p).LogicalChildren) Walk(e, "");
            return _out.ToString();
        }

        void Line(string indent, string text) => _out.AppendLine(indent + text);

        void Num(Element e, string indent, string text, Element owner = null, int row = 0)
        {
            var item = new Item { E = e, Owner = owner, Row = row, Cell = _cell };
            if (_swipe != null)
            {
                item.Swipe = _swipe;
                text += "   swipe: " + string.Join(", ", SwipeItems(_swipe).Select(s => s.Text));
                _swipe = null;
            }
            _items.Add(item);
            _out.AppendLine(indent + "[" + _items.Count + "] " + text);
        }

        void Walk(Element e, string indent)
        {
            if (e == null || e is VisualElement v && !v.IsVisible) return;
            switch (e)
            {
                case Label l:
                    var text = l.Text ?? l.FormattedText?.ToString();
                    if (!string.IsNullOrEmpty(text)) Line(indent, text.Replace("\n", "\n" + indent));
                    break;
                case Button b:
                    Num(b, indent, "button " + Q(b.Text) + Img(b.ImageSource) + Hue("bg", b.BackgroundColor) + Hue("text", b.TextColor) + Off(b));
                    break;
                case ImageButton ib:
                    Num(ib, indent, "image button" + Img(ib.Source) + Hue("bg", ib.BackgroundColor) + Off(ib));
                    break;
                case Image im:
                    Line(indent, "image" + Img(im.Source));
                    break;
                case Entry en:
                    Num(en, indent, "entry " + Q(en.Placeholder) + ": " + Q(en.Text) + Off(en));
                    break;
                case Editor ed:
                    Num(ed, indent, "editor: " + Q(ed.Text) + Off(ed));
                    break;
                case Switch sw:
                    Num(sw, indent, "switch " + OnOff(sw.IsToggled) + Off(sw));
                    break;
                case CheckBox cb:
                    Num(cb, indent, "check box " + OnOff(cb.IsChecked) + Off(cb));
                    break;
                case Slider sl:
                    Num(sl, indent, "slider " + sl.Value + " (" + sl.Minimum + ".." + sl.Maximum + ")" + Off(sl));
                    break;
                case Stepper st:
                    Num(st, indent, "stepper " + st.Value + " (" + st.Minimum + ".." + st.Maximum + ")" + Off(st));
                    break;
                case Picker pk:
                    Num(pk, indent, "picker " + Q(pk.Title) + ": " + (pk.SelectedIndex < 0 ? "-" : Q(pk.Items[pk.SelectedIndex]))
                        + "   choices: " + string.Join(", ", pk.Items) + Off(pk));
                    break;
                case WebView wv:
                    Line(indent, "web view " + (wv.Source as UrlWebViewSource)?.Url);
                    break;
                case SwipeView sv:
                    _swipe = sv;
                    Walk(sv.Content, indent);
                    if (_swipe != null) Num(sv, indent, "swipe view");
                    break;
                case TableView tv:
                    foreach (var section in tv.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title)) Line(indent, "- " + section.Title);
                        foreach (var cell in section) CellLine(cell, tv, 0, indent);
                    }
                    break;
                case ListView lv:
                    int row = 0;
                    foreach (Cell cell in ((ITemplatedItemsView<Cell>)lv).TemplatedItems)
                        CellLine(cell, lv, row++, indent);
                    break;
                case Grid g:
                    foreach (var c in g.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn)) Walk(c, indent);
                    break;
                default:
                    foreach (var c in ((IElementController)e).LogicalChildren) Walk(c, indent);
                    break;
            }
        }

        void CellLine(Cell c, Element owner, int row, string indent)
        {
            string text;
            switch (c)
            {
                case SwitchCell s: text = "switch " + Q(s.Text) + " " + OnOff(s.On); break;
                case EntryCell en: text = "entry " + Q(en.Label) + ": " + Q(en.Text); break;
                case ImageCell ic: text = "image" + Img(ic.ImageSource) + " " + Q(ic.Text) + (ic.Detail == null ? "" : " / " + ic.Detail); break;
                case TextCell t: text = Q(t.Text) + (t.Detail == null ? "" : " / " + t.Detail); break;
                default: text = "cell"; break;
            }
            if (owner is ListView lv && lv.SelectedItem != null && lv.SelectedItem == c.BindingContext) text += " (selected)";
            if (c.ContextActions.Count > 0) text += "   long: " + string.Join(", ", c.ContextActions.Select(m => m.Text));
            Num(c, indent, text, owner, row);
            if (c is ViewCell vc)
            {
                _cell = c;
                Walk(vc.View, indent + "    ");
                _cell = null;
            }
        }

        static string Q(string s) => s == null ? "-" : "\"" + s + "\"";
        static string OnOff(bool on) => on ? "on" : "off";
        static string Off(VisualElement v) => v.IsEnabled ? "" : " (disabled)";

        // a colour set on a view as #RRGGBB (#AARRGGBB where not opaque); nothing for the default
        static string Hue(string what, Color c)
        {
            if (c.IsDefault) return "";
            string X(double part) => ((int)Math.Round(part * 255)).ToString("X2");
            return " " + what + " #" + (c.A < 1 ? X(c.A) : "") + X(c.R) + X(c.G) + X(c.B);
        }

        static string Img(ImageSource source)
        {
            switch (source)
            {
                case null: return "";
                case FileImageSource f: return " [" + f.File + "]";
                case UriImageSource u: return " [" + u.Uri + "]";
                default: return " [" + source.GetType().Name + "]";
            }
        }

        static IEnumerable<SwipeItem> SwipeItems(SwipeView sv) =>
            new[] { sv.LeftItems, sv.RightItems, sv.TopItems, sv.BottomItems }.SelectMany(s => s.OfType<SwipeItem>());

        // a choice by its number (from 1) or its text
        public static string Pick(IReadOnlyList<string> choices, string arg)
        {
            if (int.TryParse(arg, out int n) && n >= 1 && n <= choices.Count) return choices[n - 1];
            return choices.FirstOrDefault(c => string.Equals(c, arg, StringComparison.OrdinalIgnoreCase));
        }

        // runs one command; returns what to say, or null when the screen is to be shown again
        public string Run(string cmd, string arg, string rest)
        {
            int n = int.TryParse(arg, out int k) ? k : 0;
            Item item = n >= 1 && n <= _items.Count ? _items[n - 1] : null;
            switch (cmd)
            {
                case "show":
                    return null;
                case "tap":
                    return item == null ? "tap N: N is a number on the screen" : Tap(item);
                case "type":
                    return item == null ? "type N TEXT" : Set(item, rest ?? "", true);
                case "set":
                    return item == null || rest == null ? "set N VALUE" : Set(item, rest, false);
                case "swipe":
                    if (item?.Swipe == null) return "swipe N: N is an item with swipe actions";
                    return Choose(SwipeItems(item.Swipe).Cast<MenuItem>().ToList(), rest, m => ((SwipeItem)m).OnInvoked());
                case "long":
                    var cell = item?.E as Cell ?? item?.Cell;
                    if (cell == null || cell.ContextActions.Count == 0) return "long N: N is an item with long-press actions";
                    return Choose(cell.ContextActions, rest, m => ((IMenuItemController)m).Activate());
                case "tool":
                    if (n < 1 || n > _tools.Count) return "tool N: N of a toolbar item (t1, t2 ...)";
                    if (!_tools[n - 1].IsEnabled) return "disabled";
                    ((IMenuItemController)_tools[n - 1]).Activate();
                    return null;
                case "page":
                    if (_paged == null) return "this screen has no pages to swipe";
                    var pages = ((IElementController)_paged).LogicalChildren.OfType<Page>().ToList();
                    if (n < 1 || n > pages.Count) return "page N: 1 to " + pages.Count;
                    if (_paged is CarouselPage carousel) carousel.CurrentPage = (ContentPage)pages[n - 1];
                    else ((TabbedPage)_paged).CurrentPage = pages[n - 1];
                    return null;
                case "menu":
                    if (Root.Navigation.ModalStack.Count > 0 || !(Root is FlyoutPage flyout)) return "no side menu on this screen";
                    flyout.IsPresented = !flyout.IsPresented;
                    return null;
                case "back":
                    // On Android, when no modal is open, the menu is closed and the root page does
                    // not handle back, the back button leaves the app. This stub only returns a
                    // message, and the app keeps running.
                    var modals = Root.Navigation.ModalStack;
                    if (modals.Count > 0)
                    {
                        if (!modals[modals.Count - 1].SendBackButtonPressed()) Root.Navigation.PopModalAsync();
                    }
                    else if (Root is FlyoutPage menu && menu.IsPresented) menu.IsPresented = false;
                    else if (!Root.SendBackButtonPressed()) return "this is the first page (quit leaves the app)";
                    return null;
                default:
                    return "unknown command (help lists them)";
            }
        }

        static string Choose(IList<MenuItem> actions, string choice, Action<MenuItem> run)
        {
            var picked = choice == null ? null : Pick(actions.Select(a => a.Text).ToList(), choice);
            if (picked == null) return "actions: " + string.Join("  ", actions.Select((a, i) => (i + 1) + " " + a.Text)) + "   (add its number or name)";
            run(actions.First(a => a.Text == picked));
            return null;
        }

        static string Tap(Item item)
        {
            if (item.E is VisualElement v && !v.IsEnabled) return "disabled";
            switch (item.E)
            {
                case Cell c when item.Owner is TableView tv: ((ITableViewController)tv).Model.RowSelected(c); break;
                case Cell c when item.Owner is ListView lv: lv.NotifyRowTapped(item.Row, c); break;
                case IButtonController b: b.SendClicked(); break;
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox c: c.IsChecked = !c.IsChecked; break;
                case SwipeView _: return "swipe N to see its actions";
                default: return "use type or set for this one";
            }
            return null;
        }

        static string Set(Item item, string value, bool typed)
        {
            if (item.E is VisualElement v && !v.IsEnabled) return "disabled";
            bool? on = value == "on" || value == "true" ? true : value == "off" || value == "false" ? false : (bool?)null;
            bool isNum = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double num);
            switch (item.E)
            {
                case Entry en:
                    en.Text = value;
                    en.SendCompleted();
                    return null;
                case Editor ed:
                    ed.Text = value;
                    return null;
                case EntryCell ec:
                    ec.Text = value;
                    ((IEntryCellController)ec).SendCompleted();
                    return null;
            }
            if (typed) return "type is for entries";
            switch (item.E)
            {
                case Slider sl when isNum:
                    ((ISliderController)sl).SendDragStarted();
                    // A real drag on Android changes Value many times between the drag start and
                    // completed events; this stub sets it once, to the given number.
                    sl.Value = num;
                    ((ISliderController)sl).SendDragCompleted();
                    return null;
                case Stepper st when isNum:
                    st.Value = num;
                    return null;
                case Picker pk:
                    var choice = Pick(pk.Items.ToList(), value);
                    if (choice == null) return "no such choice";
                    pk.SelectedIndex = pk.Items.IndexOf(choice);
                    return null;
                case Switch sw when on != null:
                    sw.IsToggled = on.Value;
                    return null;
                case CheckBox cb when on != null:
                    cb.IsChecked = on.Value;
                    return null;
                case SwitchCell sc when on != null:
                    sc.On = on.Value;
                    return null;
            }
            return "set N VALUE: a number for a slider or stepper, a choice for a picker, on or off for a switch";
        }
    }
}
