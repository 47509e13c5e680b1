// Stand-in for Xamarin.Forms' Android renderers: enables the pages that are shown, sends them
// Appearing and Disappearing, shows the current page and its dialogs as text when the app is idle,
// and takes one command a line: tap X, type X TEXT, pick X N, toggle X, check X, date X dd-MM-yyyy,
// row X N, tab N, back, an answer to the open dialog (ok, cancel, a choice, a prompt's text), quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valrevex.Droid
{
    class Screen
    {
        public const string Prompt = "valrevex> ";

        static readonly FieldInfo NamesOfScope = typeof(NameScope).GetField("_values", BindingFlags.Instance | BindingFlags.NonPublic);

        readonly MainLoop loop;
        readonly TextWriter output;
        readonly List<object> dialogs = new List<object>();
        Page shownRoot, shownLeaf;

        public Screen(MainLoop loop, TextWriter output)
        {
            this.loop = loop;
            this.output = output;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => dialogs.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => dialogs.Add(args));
        }

        public void Run(TextReader input)
        {
            while (true)
            {
                Settle();
                Print();
                output.Write(Prompt);
                output.Flush();
                string line = input.ReadLine();
                if (line == null || line.Trim() == "quit")
                    return;
                output.WriteLine(line);
                try
                {
                    Execute(line.Trim());
                }
                catch (Exception e)
                {
                    output.WriteLine("Unhandled exception: " + e);
                }
            }
        }

        // Runs the app's work until nothing is queued and no handler is still running, or a dialog waits.
        void Settle()
        {
            while (true)
            {
                while (loop.RunOne(TimeSpan.Zero))
                    ShowPages();
                ShowPages();
                if (dialogs.Count > 0 || loop.Idle)
                    return;
                if (loop.RunOne(TimeSpan.FromMilliseconds(50)))
                    ShowPages();
            }
        }

        void ShowPages()
        {
            for (int i = 0; i < 10; i++)
            {
                Page root = Application.Current?.MainPage;
                if (root == null)
                    return;
                foreach (Page page in PagesOf(root))
                    page.IsPlatformEnabled = true;
                Page leaf = Leaf(root);
                if (root != shownRoot)
                {
                    Page oldRoot = shownRoot;
                    shownRoot = root;
                    shownLeaf = leaf;
                    (oldRoot as IPageController)?.SendDisappearing();
                    ((IPageController)root).SendAppearing();
                }
                else if (leaf != shownLeaf)
                {
                    Page oldLeaf = shownLeaf;
                    shownLeaf = leaf;
                    ((IPageController)oldLeaf).SendDisappearing();
                    ((IPageController)leaf).SendAppearing();
                }
                else
                    return;
            }
        }

        static IEnumerable<Page> PagesOf(Page page)
        {
            yield return page;
            IEnumerable<Page> children = page is NavigationPage navigation ? navigation.Navigation.NavigationStack
                : page is TabbedPage tabbed ? tabbed.Children : Enumerable.Empty<Page>();
            foreach (Page child in children.ToList())
            {
                foreach (Page inner in PagesOf(child))
                    yield return inner;
            }
        }

        static Page Leaf(Page page)
        {
            if (page is NavigationPage navigation && navigation.CurrentPage != null)
                return Leaf(navigation.CurrentPage);
            if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
                return Leaf(tabbed.CurrentPage);
            return page;
        }

        Page Current => Leaf(Application.Current.MainPage);

        TabbedPage Tabs => Current.Parent as TabbedPage;

        // The names given by x:Name in the current page, its tabs and the pages that hold it.
        Dictionary<object, string> Names()
        {
            var names = new Dictionary<object, string>();
            for (Element element = Current; element != null; element = element.Parent)
            {
                if (NameScope.GetNameScope(element) is NameScope scope)
                {
                    foreach (var pair in (Dictionary<object, string>)NamesOfScope.GetValue(scope))
                        names[pair.Key] = pair.Value;
                }
            }
            return names;
        }

        #region The screen
        void Print()
        {
            Page page = Current;
            var names = Names();
            output.WriteLine();
            output.WriteLine("== " + TitleOf(page) + " (" + page.GetType().Name + ") ==");
            if (Tabs != null)
                output.WriteLine("Tabs: " + string.Join(" | ", Tabs.Children.Select((tab, i) => tab == page ? "[" + i + " " + tab.Title + "]" : i + " " + tab.Title)));
            var toolbar = ToolbarItems().Select(item => NameOf(item, names, item.Text ?? item.IconImageSource?.ToString()) + (item.IsEnabled ? "" : " (disabled)")).ToList();
            if (toolbar.Any())
                output.WriteLine("Toolbar: " + string.Join(" | ", toolbar));
            if (page is ContentPage content)
                PrintView(content.Content, names, "  ");
            foreach (object dialog in dialogs.Take(1))
                PrintDialog(dialog);
        }

        static string TitleOf(Page page)
        {
            if (!string.IsNullOrEmpty(page.Title))
                return page.Title;
            var titleView = NavigationPage.GetTitleView(page) as Layout<View>;
            return titleView?.Children.OfType<Label>().Select(label => label.Text).FirstOrDefault() ?? "";
        }

        IEnumerable<ToolbarItem> ToolbarItems()
        {
            for (Element element = Current; element is Page page; element = element.Parent)
            {
                foreach (ToolbarItem item in page.ToolbarItems)
                    yield return item;
            }
        }

        static string NameOf(object element, Dictionary<object, string> names, string otherwise) => names.TryGetValue(element, out string name) ? name : otherwise;

        void PrintView(View view, Dictionary<object, string> names, string indent)
        {
            if (view == null || !view.IsVisible)
                return;
            string name = NameOf(view, names, null);
            string label = name == null ? "" : " " + name;
            string state = view.IsEnabled ? "" : " (disabled)";
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            switch (view)
            {
                case Label text:
                    output.WriteLine(indent + "Label" + label + ": " + TextOf(text) + (taps.Any() ? " [tap]" : ""));
                    return;
                case Entry entry:
                    output.WriteLine(indent + "Entry" + label + ": " + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.Text) + (entry.IsReadOnly ? " (read-only)" : "") + state);
                    return;
                case Editor editor:
                    output.WriteLine(indent + "Editor" + label + ": " + (string.IsNullOrEmpty(editor.Text) ? "(" + editor.Placeholder + ")" : editor.Text) + state);
                    return;
                case Button button:
                    output.WriteLine(indent + "Button" + label + ": " + button.Text + state);
                    return;
                case Picker picker:
                    output.WriteLine(indent + "Picker" + label + ": " + (picker.SelectedIndex < 0 ? "(" + picker.Title + ")" : picker.Items[picker.SelectedIndex])
                        + " [" + string.Join(", ", picker.Items.Select((item, i) => i + " " + item)) + "]" + state);
                    return;
                case Switch toggle:
                    output.WriteLine(indent + "Switch" + label + ": " + (toggle.IsToggled ? "on" : "off") + state);
                    return;
                case RadioButton radio:
                    output.WriteLine(indent + "Radio" + label + ": " + (radio.IsChecked ? "(x) " : "( ) ") + radio.Content + state);
                    return;
                case DatePicker date:
                    output.WriteLine(indent + "Date" + label + ": " + date.Date.ToString(date.Format, CultureInfo.InvariantCulture) + state);
                    return;
                case Image image:
                    if (name != null && image.Source != null)
                        output.WriteLine(indent + "Image" + label + ": " + (image.Source is FileImageSource file ? file.File : "(picture)"));
                    return;
                case CustomWebView _:
                    // What CustomWebViewRenderer shows: the bundled PDF viewer on the saved booking PDF.
                    output.WriteLine(indent + "PDF viewer: " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "mybooking.pdf"));
                    return;
                case WebView web:
                    string source = web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource html ? html.Html.Replace("\n", "") : "";
                    output.WriteLine(indent + "WebView" + label + ": " + source);
                    return;
                case ListView list:
                    output.WriteLine(indent + "List" + label + ":");
                    int row = 0;
                    foreach (object item in list.ItemsSource ?? new object[0])
                        output.WriteLine(indent + "  [" + row++ + "] " + RowText(list, item));
                    return;
            }
            if (taps.Any())
            {
                var pictures = Descendants(view).OfType<Image>().Select(image => (image.Source as FileImageSource)?.File);
                output.WriteLine(indent + "Tap " + (NameOf(taps[0], names, null) ?? name ?? "") + ": " + string.Join(" ", pictures));
                indent += "  ";
            }
            foreach (View child in Children(view))
                PrintView(child, names, indent);
        }

        static string TextOf(Label label)
        {
            if (label.FormattedText == null)
                return label.Text;
            return string.Concat(label.FormattedText.Spans.Select(span => span.GestureRecognizers.Any() ? "[" + span.Text + "]" : span.Text));
        }

        // A list row, rendered through the list's ItemTemplate with the row's item as BindingContext.
        static string RowText(ListView list, object item)
        {
            var cell = (ViewCell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return string.Join(" ", Descendants(cell.View).OfType<Label>().Select(TextOf).Where(text => !string.IsNullOrEmpty(text)));
        }

        static IEnumerable<View> Children(View view) => view is Layout<View> layout ? layout.Children
            : view is ContentView content ? new[] { content.Content }
            : view is ScrollView scroll ? new[] { scroll.Content } : Enumerable.Empty<View>();

        static IEnumerable<View> Descendants(View view)
        {
            yield return view;
            foreach (View child in Children(view).Where(child => child != null && child.IsVisible))
            {
                foreach (View inner in Descendants(child))
                    yield return inner;
            }
        }

        void PrintDialog(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    output.WriteLine("Alert: " + alert.Title);
                    output.WriteLine("  " + alert.Message);
                    output.WriteLine("  " + (alert.Accept == null ? "[ok: " + alert.Cancel + "]" : "[ok: " + alert.Accept + "] [cancel: " + alert.Cancel + "]"));
                    break;
                case ActionSheetArguments sheet:
                    output.WriteLine("Action sheet: " + sheet.Title);
                    output.WriteLine("  " + string.Join(" ", sheet.Buttons.Select((button, i) => "[" + (i + 1) + ": " + button + "]")) + " [cancel: " + sheet.Cancel + "]");
                    break;
                case PromptArguments prompt:
                    output.WriteLine("Prompt: " + prompt.Title);
                    output.WriteLine("  " + prompt.Message + " (" + prompt.Placeholder + ") [ok: " + prompt.Accept + "] [cancel: " + prompt.Cancel + "]");
                    break;
            }
        }
        #endregion

        #region The commands
        void Execute(string line)
        {
            if (dialogs.Count > 0)
            {
                Answer(dialogs[0], line);
                dialogs.RemoveAt(0);
                return;
            }
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0] : "";
            string rest = words.Length > 1 ? words[1] : "";
            // Text boxes, pickers, dates and lists are named by x:Name, then comes the value.
            string[] nameAndValue = rest.Split(' ', 2);
            string name = nameAndValue[0];
            string value = nameAndValue.Length > 1 ? nameAndValue[1] : "";
            switch (verb)
            {
                case "tap":
                    Tap(Find(rest));
                    break;
                case "type":
                    // The whole value is set at once and is not limited by MaxLength or the
                    // keyboard type. On Android the renderer stops input at MaxLength, a numeric
                    // keyboard admits only number characters, and each keystroke raises its own
                    // TextChanged.
                    Use<InputView>(name, input => input.Text = value);
                    break;
                case "pick":
                    Use<Picker>(name, picker => picker.SelectedIndex = int.Parse(value));
                    break;
                case "toggle":
                    Use<Switch>(rest, toggle => toggle.IsToggled = !toggle.IsToggled);
                    break;
                case "check":
                    Use<RadioButton>(rest, radio => radio.IsChecked = true);
                    break;
                case "date":
                    Use<DatePicker>(name, date => date.Date = DateTime.ParseExact(value, "dd-MM-yyyy", CultureInfo.InvariantCulture));
                    break;
                case "row":
                    Use<ListView>(name, list => list.NotifyRowTapped(int.Parse(value), null));
                    break;
                case "tab":
                    if (Tabs == null)
                        output.WriteLine("No tabs on this page");
                    else
                        Tabs.CurrentPage = Tabs.Children[int.Parse(rest)];
                    break;
                case "back":
                    // Pops the page directly, so a page's OnBackButtonPressed override is never
                    // consulted, and at the root nothing happens. Android's back key goes through
                    // OnBackButtonPressed first, and at the root it leaves the activity.
                    if (Current.Navigation.NavigationStack.Count > 1)
                        Current.Navigation.PopAsync();
                    break;
                default:
                    output.WriteLine("Unknown command: " + line);
                    break;
            }
        }

        // Acts on an element of the current page as a finger would: not on a disabled or read-only one.
        void Use<T>(string key, Action<T> act) where T : VisualElement
        {
            if (!(Find(key) is T element))
                output.WriteLine("No " + typeof(T).Name + " named or showing '" + key + "'");
            else if (!element.IsEnabled || element is InputView input && input.IsReadOnly)
                output.WriteLine(key + " is disabled");
            else
                act(element);
        }

        static void Answer(object dialog, string answer)
        {
            bool Is(string text) => text != null && string.Equals(answer, text.Trim(), StringComparison.OrdinalIgnoreCase);
            switch (dialog)
            {
                case AlertArguments alert:
                    alert.SetResult(alert.Accept != null && (Is("ok") || Is(alert.Accept)));
                    break;
                case ActionSheetArguments sheet:
                    var buttons = sheet.Buttons.ToList();
                    string choice = int.TryParse(answer, out int number) && number >= 1 && number <= buttons.Count ? buttons[number - 1]
                        : buttons.FirstOrDefault(button => Is(button) || button.EndsWith(" " + answer, StringComparison.OrdinalIgnoreCase));
                    sheet.SetResult(choice ?? sheet.Cancel);
                    break;
                case PromptArguments prompt:
                    prompt.SetResult(Is("cancel") ? null : answer);
                    break;
            }
        }

        void Tap(object target)
        {
            switch (target)
            {
                // Only Clicked is raised here, whereas on Android a touch on the button also
                // raises its Pressed and Released events.
                case Button button when button.IsEnabled:
                    ((IButtonController)button).SendClicked();
                    break;
                case ToolbarItem item when item.IsEnabled:
                    ((IMenuItemController)item).Activate();
                    break;
                case TapGestureRecognizer tap:
                    tap.SendTapped(tap.Parent as View);
                    break;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                        tap.SendTapped(view);
                    break;
                case Span span:
                    foreach (TapGestureRecognizer tap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                        tap.SendTapped(null);
                    break;
                default:
                    output.WriteLine("Nothing to tap named or showing that, or it is disabled");
                    break;
            }
        }

        // An element of the current page by its x:Name, else a visible one by its text.
        object Find(string key)
        {
            var named = Names().Where(pair => pair.Value == key).Select(pair => pair.Key).FirstOrDefault();
            if (named != null)
                return named;
            var candidates = new List<(object element, string text)>();
            candidates.AddRange(ToolbarItems().Select(item => ((object)item, item.Text)));
            if (Current is ContentPage page && page.Content != null)
            {
                foreach (View view in Descendants(page.Content))
                {
                    if (view is Button button)
                        candidates.Add((button, button.Text));
                    else if (view is RadioButton radio)
                        candidates.Add((radio, radio.Content?.ToString()));
                    else if (view is Label label && label.FormattedText != null)
                        candidates.AddRange(label.FormattedText.Spans.Select(span => ((object)span, span.Text)));
                    else if (view is Label text)
                        candidates.Add((text, text.Text));
                }
            }
            var found = candidates.FirstOrDefault(candidate => string.Equals(candidate.text?.Trim(), key, StringComparison.OrdinalIgnoreCase)).element
                ?? candidates.FirstOrDefault(candidate => candidate.text != null && candidate.text.Contains(key, StringComparison.OrdinalIgnoreCase)).element;
            return found;
        }
        #endregion
    }
}
