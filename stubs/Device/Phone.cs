// Stand-in for the phone: starts the app as the phone does, prints what its screen shows after
// each input, and passes on the user's input. Tests drive the app through the same Input.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Device
{
    public class Phone
    {
        const string Help = "inputs: tap <name or text> | type <name> <text> | pick <name> <yyyy-MM-dd> | select <name> <index> | ok | cancel | back | leave | quit";
        static readonly Assembly app = typeof(WalletAccountant.App).Assembly;
        readonly Queue<MessageBoxResult> answers = new Queue<MessageBoxResult>();
        readonly StringBuilder events = new StringBuilder();
        PhoneApplicationFrame frame;

        /// <summary>Launches the app with its isolated storage in the given folder.</summary>
        public Phone(string storage)
        {
            Isostore.Folder = storage;
            MessageBox.Shown = Show;
            PhoneApplicationService.SavedState.Clear();
            Start(null);
        }

        public bool Closed { get; private set; }

        /// <summary>Takes one input line and returns what the screen shows after it.</summary>
        public string Input(string line)
        {
            if (Closed) return "the app is closed\n";
            // Before each input, 500 ms of timer time passes at once, so timers fire by the count
            // of inputs; on a real phone they fire as wall-clock time passes.
            Run(() => DispatcherTimer.Advance(TimeSpan.FromMilliseconds(500)));
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : string.Empty;
            switch (words[0])
            {
                case "tap": Run(() => Tap(rest)); break;
                case "type": Run(() => Type(rest)); break;
                case "pick": Run(() => Pick(rest)); break;
                case "select": Run(() => Select(rest)); break;
                case "ok": answers.Enqueue(MessageBoxResult.OK); break;
                case "cancel": answers.Enqueue(MessageBoxResult.Cancel); break;
                case "back": Run(Back); break;
                case "leave": Leave(); break;
                case "quit": Quit(); break;
                default: events.AppendLine(Help); break;
            }
            return Screen();
        }

        /// <summary>
        /// The page, its tray notice, what it shows in drawing order (not what is collapsed or slid
        /// off screen), and its app bar; first the message boxes that opened since the last look.
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder(events.ToString());
            events.Clear();
            var page = frame == null ? null : frame.Content as PhoneApplicationPage;
            if (Closed || page == null) return text.AppendLine("the app is closed").ToString();
            text.AppendLine("== " + frame.Source.OriginalString + " ==");
            var tray = SystemTray.GetProgressIndicator(page);
            if (SystemTray.GetIsVisible(page) && tray != null && tray.IsVisible) text.AppendLine("tray: " + tray.Text);
            var lines = new List<string>();
            Walk(page, lines, new List<FrameworkElement>());
            foreach (var line in lines) text.AppendLine(line);
            var bar = page.ApplicationBar;
            if (bar != null && bar.IsVisible)
            {
                if (bar.Buttons.Count > 0) text.AppendLine("appbar: " + string.Join(" ", bar.Buttons.Cast<IApplicationBarMenuItem>().Select(b => "[" + b.Text + "]" + Off(b.IsEnabled))));
                if (bar.MenuItems.Count > 0) text.AppendLine("menu: " + string.Join(" | ", bar.MenuItems.Cast<IApplicationBarMenuItem>().Select(m => m.Text)) + Off(bar.IsMenuEnabled));
            }
            return text.ToString();
        }

        // Launches the app, or with a journal brings it back after the phone dropped it.
        void Start(List<JournalEntry> journal)
        {
            // A new process: the app's statics start empty.
            foreach (var type in app.GetTypes().Where(t => !t.ContainsGenericParameters))
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsInitOnly && !f.IsLiteral))
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            // Timers started before the restart do not carry over, as they ended with the old
            // process.
            DispatcherTimer.Running.Clear();
            IsolatedStorageSettings.Reload();
            Run(() =>
            {
                new WalletAccountant.App();
                frame = PhoneApplicationFrame.Created;
                if (journal == null)
                {
                    PhoneApplicationService.Current.RaiseLaunching();
                    var manifest = XDocument.Load(app.GetManifestResourceStream("Properties/WMAppManifest.xml"));
                    var task = manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask");
                    frame.Navigate(new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative));
                }
                else
                {
                    frame.Journal.AddRange(journal);
                    // The false argument marks the instance as not preserved, as a real phone
                    // reports after a tombstone, when the process and its pages are gone.
                    PhoneApplicationService.Current.RaiseActivated(false);
                    frame.Arrive(NavigationMode.Back);
                }
            });
        }

        // Leaves the app and comes back after the phone dropped it (tombstone).
        void Leave()
        {
            Run(() => frame.Leave(NavigationMode.New, null, new Uri("app://external/")));
            Run(() => PhoneApplicationService.Current.RaiseDeactivated());
            var journal = frame.Journal.ToList();
            // Pages are dropped from the journal so that coming back builds them anew, as a real
            // phone must after it has ended the process.
            foreach (var entry in journal) entry.Page = null;
            Start(journal);
        }

        void Quit()
        {
            Run(() => PhoneApplicationService.Current.RaiseClosing());
            Closed = true;
        }

        void Back()
        {
            var args = new CancelEventArgs();
            ((PhoneApplicationPage)frame.Content).BackKeyPress(args);
            if (args.Cancel) return;
            if (frame.CanGoBack) frame.GoBack();
            else Quit();
        }

        void Tap(string key)
        {
            var shown = Shown();
            var button = shown.OfType<ButtonBase>().FirstOrDefault(b => b.Name == key || Label(b) == key)
                ?? shown.OfType<ButtonBase>().FirstOrDefault(b => Label(b).Contains(key));
            if (button != null)
            {
                // A tap on a disabled button is reported as off here, where a real phone shows no
                // reaction.
                if (button.IsEnabled) button.OnClick();
                else events.AppendLine(key + " is off");
                return;
            }
            var bar = ((PhoneApplicationPage)frame.Content).ApplicationBar;
            var item = bar == null || !bar.IsVisible ? null
                : bar.Buttons.Cast<ApplicationBarMenuItem>().FirstOrDefault(b => b.Text == key)
                  ?? bar.MenuItems.Cast<ApplicationBarMenuItem>().FirstOrDefault(m => m.Text == key && bar.IsMenuEnabled);
            if (item == null) events.AppendLine("nothing to tap: " + key);
            else if (!item.IsEnabled) events.AppendLine(key + " is off");
            else item.RaiseClick();
        }

        void Type(string input)
        {
            string[] words = input.Split(new[] { ' ' }, 2);
            string text = words.Length > 1 ? words[1] : string.Empty;
            var box = Find(words[0]);
            if (box is TextBox) ((TextBox)box).Text = text;
            else if (box is PasswordBox) ((PasswordBox)box).Password = text;
            else events.AppendLine("no text box: " + words[0]);
        }

        void Pick(string input)
        {
            string[] words = input.Split(' ');
            var picker = Find(words[0]) as DatePicker;
            DateTime date;
            if (picker == null || words.Length < 2 || !DateTime.TryParseExact(words[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                events.AppendLine("pick <date picker> <yyyy-MM-dd>");
            else picker.Value = date;
        }

        void Select(string input)
        {
            string[] words = input.Split(' ');
            var list = Find(words[0]) as Selector;
            int index;
            if (list == null || words.Length < 2 || !int.TryParse(words[1], out index) || index < -1 || index >= list.Items.Count)
                events.AppendLine("select <list or pivot> <index>");
            else list.SelectedIndex = index;
        }

        FrameworkElement Find(string name)
        {
            return Shown().FirstOrDefault(e => e.Name == name);
        }

        List<FrameworkElement> Shown()
        {
            var shown = new List<FrameworkElement>();
            Walk(frame.Content as FrameworkElement, null, shown);
            return shown;
        }

        static bool Hidden(FrameworkElement element)
        {
            return element.Visibility == Visibility.Collapsed || Canvas.GetTop(element) < 0 || Canvas.GetLeft(element) < 0;
        }

        // Collects what is shown, in drawing order, with the lines that it shows where lines is given;
        // a shape over the whole screen covers what lies under it.
        void Walk(FrameworkElement element, List<string> lines, List<FrameworkElement> shown)
        {
            if (element == null || Hidden(element)) return;
            if (element is Rectangle && element.Width >= 480 && element.Height >= 800)
            {
                if (lines != null) lines.Clear();
                shown.Clear();
                return;
            }
            shown.Add(element);
            string text = Text(element);
            if (text == null && element is StackPanel && ((StackPanel)element).Orientation == Orientation.Horizontal) text = Inline(element);
            if (text != null)
            {
                if (lines != null && text.Length > 0) lines.Add(text);
                lines = null;
            }
            var pivot = element as Pivot;
            var list = element as ListBox;
            var children = VisualTreeHelper.Children(element).Cast<FrameworkElement>().ToList();
            if (pivot != null)
            {
                if (lines != null) lines.Add("pivot: " + string.Join(" | ", pivot.Items.Cast<PivotItem>().Select((p, i) => i == pivot.SelectedIndex ? "*" + p.Header + "*" : p.Header)));
                children = new List<FrameworkElement> { pivot.SelectedItem as FrameworkElement };
            }
            for (int i = 0; i < children.Count; i++)
            {
                if (list != null && lines != null && !Hidden(children[i]))
                {
                    lines.Add((i == list.SelectedIndex ? "> " : "- ") + Inline(children[i]));
                    Walk(children[i], null, shown);
                }
                else Walk(children[i], lines, shown);
            }
        }

        // What an element shows on one line; null for a panel, whose children show.
        static string Text(FrameworkElement element)
        {
            if (element is TextBlock) return ((TextBlock)element).Text;
            var toggle = element as ToggleButton;
            if (toggle != null) return (toggle is RadioButton ? (toggle.IsChecked == true ? "(o) " : "( ) ") : toggle.IsChecked == true ? "[x] " : "[ ] ") + Label(toggle) + Off(toggle.IsEnabled);
            if (element is ButtonBase) return "[" + Label((ButtonBase)element) + "]" + Off(((ButtonBase)element).IsEnabled);
            if (element is TextBox) return element.Name + ": «" + ((TextBox)element).Text + "»";
            if (element is PasswordBox) return element.Name + ": «" + new string('*', ((PasswordBox)element).Password.Length) + "»";
            var picker = element as DatePicker;
            if (picker != null) return element.Name + ": «" + (picker.Value.HasValue ? picker.Value.Value.ToString("yyyy-MM-dd") : string.Empty) + "»";
            if (element is Image) return Picture((Image)element);
            if (element is Rectangle) return double.IsNaN(element.Height) ? string.Empty : element.Name + ": bar " + element.Height.ToString("0.#");
            return null;
        }

        static string Inline(object content)
        {
            var element = content as FrameworkElement;
            if (element == null) return Convert.ToString(content);
            if (Hidden(element)) return string.Empty;
            return Text(element) ?? string.Join(" ", VisualTreeHelper.Children(element).Select(Inline).Where(s => s.Length > 0));
        }

        // A button's text, or the name of the image that it shows.
        static string Label(ButtonBase button)
        {
            if (button.Content != null) return Inline(button.Content);
            var image = button.GetType().GetProperties().Where(p => p.PropertyType == typeof(ImageSource)).Select(p => p.GetValue(button)).OfType<BitmapImage>().FirstOrDefault();
            return image == null ? string.Empty : System.IO.Path.GetFileNameWithoutExtension(image.UriSource.OriginalString);
        }

        // A drawn picture, told by the share of each colour among its painted pixels.
        static string Picture(Image image)
        {
            var bitmap = image.Source as WriteableBitmap;
            if (bitmap == null) return string.Empty;
            var painted = bitmap.Pixels.Where(p => p != 0).ToList();
            var names = typeof(Colors).GetProperties().ToDictionary(p => { var c = (Color)p.GetValue(null); return c.A << 24 | c.R << 16 | c.G << 8 | c.B; }, p => p.Name);
            return image.Name + ": " + (painted.Count == 0 ? "blank" : string.Join(", ", painted.GroupBy(p => p).OrderByDescending(g => g.Count())
                .Select(g => (names.ContainsKey(g.Key) ? names[g.Key] : g.Key.ToString("X8")) + " " + (100.0 * g.Count() / painted.Count).ToString("0.0") + "%")));
        }

        static string Off(bool enabled)
        {
            return enabled ? string.Empty : " (off)";
        }

        MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            // The answer comes from the queue of earlier ok and cancel inputs, or is OK when the
            // queue is empty, and Show returns at once; a real phone's MessageBox.Show waits for
            // the user's tap. An OK-only box reports OK and still uses up a queued answer.
            var answer = answers.Count > 0 ? answers.Dequeue() : MessageBoxResult.OK;
            if (button == MessageBoxButton.OK) answer = MessageBoxResult.OK;
            events.AppendLine("message: " + (string.IsNullOrEmpty(caption) ? string.Empty : caption + " ") + text
                + (button == MessageBoxButton.OKCancel ? " -> " + answer.ToString().ToLowerInvariant() : string.Empty));
            return answer;
        }

        // Runs the app's code as the phone does: an exception that it throws goes to
        // Application.UnhandledException, and one that the app leaves unhandled closes it.
        void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                bool handled = false;
                try
                {
                    handled = Application.Current != null && Application.Current.RaiseUnhandledException(ex);
                }
                catch (Exception)
                {
                }
                if (!handled)
                {
                    Closed = true;
                    events.AppendLine("the app closed: " + ex.Message);
                }
            }
        }
    }
}
