// Stand-in for the phone and for Xamarin.Forms' platform renderers. It gives Xamarin.Forms' core
// what a device head would (Device.PlatformServices on one main thread, Device.Info, system
// resources), raises page Appearing/Disappearing as the navigation stack changes, answers alerts
// from typed input, and shows the current page as text. It renders nothing else.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public sealed class Phone
    {
        public static Phone Current { get; private set; }

        /// <summary>How long the app must stay quiet (no main-thread work, no web call) to count as idle.</summary>
        public static TimeSpan QuietTime = TimeSpan.FromMilliseconds(700);

        readonly MainThread main = new MainThread();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly StringBuilder events = new StringBuilder();
        readonly List<Action> taps = new List<Action>();
        readonly List<Action<string>> typings = new List<Action<string>>();
        Application app;

        /// <summary>Lines such as toasts and the browser, shown before the next screen.</summary>
        public void Show(string line)
        {
            lock (events) events.AppendLine(line);
        }

        public static Phone Start(Func<Application> createApp)
        {
            // Callers wait for the app by blocking; enough pool threads keep the app's own delays,
            // timers and web replies on time meanwhile.
            ThreadPool.SetMinThreads(32, 32);
            var phone = new Phone();
            Current = phone;
            Device.PlatformServices = new PlatformServices(phone.main);
            Device.Info = new PhoneInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (page, args) =>
            {
                lock (phone.alerts) phone.alerts.Add(args);
            });
            HttpWatch.Start(phone.main);
            phone.main.Invoke(() =>
            {
                phone.app = createApp();
                // As a device head does, the main page shows once the app sets it, during or after its constructor.
                if (phone.app.MainPage != null) phone.ShowMainPage();
                else phone.app.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage)) phone.ShowMainPage();
                };
            });
            phone.WaitIdle();
            return phone;
        }

        void ShowMainPage()
        {
            if (app.MainPage is NavigationPage nav)
            {
                nav.Pushed += (s, e) => Changed(nav.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault(), e.Page);
                nav.Popped += (s, e) => Changed(e.Page, nav.CurrentPage);
                nav.PoppedToRoot += (s, e) => Changed(null, nav.CurrentPage);
            }
            app.SendStart();
            IsPlatformEnabled.SetValue(app.MainPage, true);
            Changed(null, app.MainPage is NavigationPage root ? root.CurrentPage : app.MainPage);
            app.MainPage.SendAppearing();
        }

        static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>A page on the stack is on the platform, as a renderer would mark it: its alerts show.</summary>
        static void Changed(Page gone, Page shown)
        {
            gone?.SendDisappearing();
            if (shown != null) IsPlatformEnabled.SetValue(shown, true);
            shown?.SendAppearing();
        }

        /// <summary>Runs one typed command, waits until the app is idle and returns what the screen shows.</summary>
        public string Do(string command)
        {
            command = command.Trim();
            var word = command.Split(' ')[0];
            var rest = command.Length > word.Length ? command.Substring(word.Length + 1) : "";
            string error = null;
            main.Invoke(() =>
            {
                try
                {
                    error = Run(word, rest);
                }
                catch (Exception ex)
                {
                    error = "error: " + ex.Message;
                }
            });
            if (error != null) Show(error);
            WaitIdle();
            return Screen();
        }

        string Run(string word, string rest)
        {
            var alert = CurrentAlert();
            switch (word)
            {
                case "":
                    return null;
                case "ok":
                case "cancel":
                    if (alert == null) return "no alert";
                    if (word == "cancel" && alert.Cancel == null) return "no cancel";
                    lock (alerts) alerts.Remove(alert);
                    alert.SetResult(word == "ok" && alert.Accept != null);
                    return null;
            }
            if (alert != null) return "answer the alert first (ok/cancel)";
            switch (word)
            {
                case "tap":
                    if (!int.TryParse(rest, out int n) || n < 1 || n > taps.Count || taps[n - 1] == null) return "nothing to tap at " + rest;
                    taps[n - 1]();
                    return null;
                case "type":
                    var m = Regex.Match(rest, @"^(\d+) ?(.*)$");
                    if (!m.Success) return "usage: type N text";
                    int t = int.Parse(m.Groups[1].Value);
                    if (t < 1 || t > typings.Count || typings[t - 1] == null) return "nothing to type into at " + t;
                    typings[t - 1](m.Groups[2].Value);
                    return null;
                case "back":
                    // A back press the app leaves unhandled at its root page does nothing here,
                    // while on Android it would close the app.
                    app.MainPage.SendBackButtonPressed();
                    return null;
                case "refresh":
                case "more":
                    var list = FindList(CurrentPage());
                    if (list == null) return "no list on screen";
                    if (word == "refresh")
                    {
                        list.SendRefreshing();
                    }
                    else
                    {
                        var cells = list.TemplatedItems;
                        // Only the last row gets ItemAppearing, once per command. A device raises
                        // it for each row as it scrolls into view.
                        if (cells.Count > 0) list.SendCellAppearing(cells[cells.Count - 1]);
                    }
                    return null;
                default:
                    return "unknown command: " + word;
            }
        }

        AlertArguments CurrentAlert()
        {
            lock (alerts) return alerts.FirstOrDefault();
        }

        Page CurrentPage()
        {
            Page page = app.MainPage;
            while (true)
            {
                if (page.Navigation.ModalStack.Count > 0) page = page.Navigation.ModalStack.Last();
                else if (page is IPageContainer<Page> container && container.CurrentPage != null) page = container.CurrentPage;
                else return page;
            }
        }

        /// <summary>Waits until no main-thread work and no web call has run for QuietTime.</summary>
        public void WaitIdle()
        {
            // The monotonic clock, which the app's own delays and timers run on too.
            var limit = Environment.TickCount64 + 30000;
            while (Environment.TickCount64 < limit)
            {
                if (main.Pending == 0 && HttpWatch.InFlight == 0 && Environment.TickCount64 - Last() >= QuietTime.TotalMilliseconds) return;
                Thread.Sleep(25);
            }
        }

        long Last() => Math.Max(main.LastActivity, HttpWatch.LastActivity);

        /// <summary>The text screen: the page's class and title, then its visible elements, numbered.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            lock (events)
            {
                sb.Append(events);
                events.Clear();
            }
            main.Invoke(() =>
            {
                taps.Clear();
                typings.Clear();
                var page = CurrentPage();
                sb.AppendLine($"== {page.GetType().FullName} \"{page.Title}\"");
                var lines = new List<string>();
                Walk(page, lines, "");
                foreach (var l in lines) sb.AppendLine(l);
                var alert = CurrentAlert();
                if (alert != null)
                {
                    sb.AppendLine($"alert: {alert.Title} / {alert.Message}" + (alert.Accept != null ? $" [{alert.Accept}]" : "") + (alert.Cancel != null ? $" [{alert.Cancel}]" : ""));
                }
            });
            return sb.ToString();
        }

        int Add(List<string> lines, string indent, string text, Action tap = null, Action<string> type = null)
        {
            taps.Add(tap);
            typings.Add(type);
            lines.Add($"{indent}{taps.Count}. {text}");
            return taps.Count;
        }

        void AddButton(List<string> lines, string indent, Button button) =>
            Add(lines, indent, $"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)"), button.IsEnabled ? button.SendClicked : (Action)null);

        static TapGestureRecognizer TapOf(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        static Action Tapper(View view, TapGestureRecognizer tap) => () => tap.SendTapped(view);

        void Walk(Element element, List<string> lines, string indent)
        {
            if (element is VisualElement ve && !ve.IsVisible) return;
            var view = element as View;
            var tap = view == null ? null : TapOf(view);
            switch (element)
            {
                case ContentPage page:
                    Walk(page.Content, lines, indent);
                    return;
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (string.IsNullOrEmpty(text) && tap == null) return;
                    Add(lines, indent, tap != null ? $"<{text}>" : text, tap == null ? null : Tapper(label, tap));
                    return;
                case Button button:
                    AddButton(lines, indent, button);
                    return;
                case Entry entry:
                    Add(lines, indent, $"{entry.Placeholder}: " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text),
                        type: s => entry.Text = s);
                    return;
                case Editor editor:
                    Add(lines, indent, $"{editor.Placeholder}: {editor.Text}", type: s => editor.Text = s);
                    return;
                case Picker picker:
                    Add(lines, indent, $"{picker.Title}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")}" + " {" + string.Join("|", picker.Items) + "}",
                        type: s => picker.SelectedIndex = picker.Items.IndexOf(s));
                    return;
                case WebView web:
                    var source = web.Source is UrlWebViewSource url ? url.Url : Regex.Replace((web.Source as HtmlWebViewSource)?.Html ?? "", "<[^>]*>", " ");
                    Add(lines, indent, "web: " + Regex.Replace(source, @"\s+", " ").Trim());
                    return;
                case Image image:
                    if (tap != null) Add(lines, indent, $"<image {Describe(image.Source)}>", Tapper(image, tap));
                    return;
                case ListView list:
                    WalkList(list, lines, indent);
                    return;
            }
            if (tap != null)
            {
                var texts = new List<string>();
                Texts(view, texts);
                Add(lines, indent, $"<{string.Join(" ", texts)}>", Tapper(view, tap));
                return;
            }
            if (element.GetType().Name == "CarouselViewControl")
            {
                var items = element.GetType().GetProperty("ItemsSource").GetValue(element) as System.Collections.IList;
                var position = (int)element.GetType().GetProperty("Position").GetValue(element);
                lines.Add($"{indent}carousel {(items == null || items.Count == 0 ? 0 : position + 1)}/{items?.Count ?? 0}");
            }
            foreach (var child in Children(element)) Walk(child, lines, indent);
        }

        static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ContentView cv: return cv.Content == null ? new Element[0] : new Element[] { cv.Content };
                case ScrollView sv: return sv.Content == null ? new Element[0] : new Element[] { sv.Content };
                case Layout<View> layout: return layout.Children;
                default: return new Element[0];
            }
        }

        static void Texts(Element element, List<string> texts)
        {
            if (element is VisualElement ve && !ve.IsVisible) return;
            if (element is Label label && !string.IsNullOrEmpty(label.Text)) texts.Add(label.Text);
            if (element is Button button) texts.Add($"[{button.Text}]");
            foreach (var child in Children(element)) Texts(child, texts);
        }

        static string Describe(ImageSource source) =>
            source is UriImageSource uri ? uri.Uri?.ToString() : source is FileImageSource file ? file.File : source?.GetType().Name;

        void WalkList(ListView list, List<string> lines, string indent)
        {
            if (list.Header is View header) Walk(header, lines, indent);
            var cells = list.TemplatedItems;
            lines.Add($"{indent}list ({cells.Count} rows)" + (list.IsRefreshing ? " refreshing" : ""));
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                int index = i;
                var row = (cell as ViewCell)?.View;
                var texts = new List<string>();
                if (row != null) Texts(row, texts);
                else if (cell is TextCell textCell) texts.Add(textCell.Text);
                var tap = row == null ? null : TapOf(row);
                Add(lines, indent + "  ", string.Join(" | ", texts), tap != null ? Tapper(row, tap) : () => list.NotifyRowTapped(index, cell));
                if (row != null) RowActions(row, lines, indent + "    ");
            }
            if (list.Footer is View footer) Walk(footer, lines, indent);
        }

        /// <summary>Buttons and tappable views inside a row get their own numbers.</summary>
        void RowActions(Element element, List<string> lines, string indent)
        {
            foreach (var child in Children(element))
            {
                if (child is VisualElement ve && !ve.IsVisible) continue;
                if (child is Button button) AddButton(lines, indent, button);
                else if (child is View v && TapOf(v) is TapGestureRecognizer tap)
                {
                    var texts = new List<string>();
                    Texts(v, texts);
                    Add(lines, indent, $"<{string.Join(" ", texts)}>", Tapper(v, tap));
                }
                else RowActions(child, lines, indent);
            }
        }

        static ListView FindList(Element element)
        {
            if (element is VisualElement ve && !ve.IsVisible) return null;
            if (element is ListView list) return list;
            if (element is ContentPage page) return FindList(page.Content);
            foreach (var child in Children(element))
            {
                var found = FindList(child);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Reads commands line by line until "quit" or the end of input, printing each screen.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            output.Write(Screen());
            output.Flush();
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                output.Write(Do(line));
                output.Flush();
            }
        }
    }
}
