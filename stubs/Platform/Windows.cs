// Stand-in for the phone platform: the core of Silverlight's System.Windows that src/ calls.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Media;

namespace System.Windows
{
    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public object DefaultValue { get; private set; }
    }

    public class DependencyProperty
    {
        // Keyed "Owner.Name", as a PropertyPath such as "(Canvas.Top)" names it.
        internal static readonly Dictionary<string, DependencyProperty> All = new Dictionary<string, DependencyProperty>();
        internal object Default;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var dp = new DependencyProperty
            {
                Default = typeMetadata != null ? typeMetadata.DefaultValue
                    : propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null
            };
            All[ownerType.Name + "." + name] = dp;
            return dp;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : dp.Default;
        }

        /// <summary>
        /// The value is stored as given: there is no type check and no change callback. Silverlight
        /// throws ArgumentException for a value of the wrong type and runs the property's changed
        /// callback.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value) { values[dp] = value; }
    }

    public enum Visibility { Visible, Collapsed }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ResourceDictionary : Dictionary<object, object> { }

    public class FrameworkElement : UIElement
    {
        static readonly DependencyObject[] none = new DependencyObject[0];
        object dataContext;
        bool hasDataContext;
        ResourceDictionary resources;
        internal List<Data.Binding> Bindings;
        internal Dictionary<string, object> NameScope;

        public FrameworkElement()
        {
            Width = Height = double.NaN;
        }

        public string Name { get; set; }
        public DependencyObject Parent { get; private set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public event RoutedEventHandler Loaded;

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        /// <summary>Inherited from the parent unless set here; setting it updates the bindings below.</summary>
        public object DataContext
        {
            get { return hasDataContext ? dataContext : Parent is FrameworkElement ? ((FrameworkElement)Parent).DataContext : null; }
            set
            {
                dataContext = value;
                hasDataContext = true;
                Refresh(this);
            }
        }

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent as FrameworkElement)
                if (e.NameScope != null)
                {
                    object found;
                    return e.NameScope.TryGetValue(name, out found) ? found : null;
                }
            return null;
        }

        internal virtual IList<DependencyObject> VisualChildren { get { return none; } }

        internal void RaiseLoaded()
        {
            if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal void Adopt(object child)
        {
            var element = child as FrameworkElement;
            if (element == null) return;
            element.Parent = this;
            Refresh(element);
        }

        internal static void Refresh(DependencyObject element)
        {
            var fe = element as FrameworkElement;
            if (fe == null) return;
            if (fe.Bindings != null)
                foreach (var binding in fe.Bindings) binding.Update();
            foreach (var child in fe.VisualChildren) Refresh(child);
        }
    }

    public class PropertyPath
    {
        public PropertyPath(string path, params object[] pathParameters) { Path = path; }
        public string Path { get; private set; }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) : this() { TimeSpan = timeSpan; }
        public TimeSpan TimeSpan { get; private set; }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { OK, Cancel }

    public static class MessageBox
    {
        // The device shows the box and answers it; without a device every box answers OK.
        internal static Func<string, string, MessageBoxButton, MessageBoxResult> Shown;

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Shown == null ? MessageBoxResult.OK : Shown(messageBoxText, caption, button);
        }
    }

    public static class Clipboard
    {
        static string text;
        public static void SetText(string text) { Clipboard.text = text; }
        public static string GetText() { return text ?? string.Empty; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            ApplicationLifetimeObjects = new List<object>();
            Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public SilverlightHost Host { get; private set; }
        public UIElement RootVisual { get; set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Markup.XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>Passes an exception that nothing caught to the app; true where the app handled it.</summary>
        internal bool RaiseUnhandledException(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (UnhandledException != null) UnhandledException(this, args);
            return args.Handled;
        }
    }
}

namespace System.Windows.Interop
{
    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        public SilverlightHost() { Settings = new Settings(); }
        public Settings Settings { get; private set; }
    }
}

namespace System.Windows.Input
{
    public class KeyEventArgs : RoutedEventArgs { }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}

namespace System.Windows.Data
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>A {Binding} of a property against the element's inherited DataContext.</summary>
    internal class Binding
    {
        readonly FrameworkElement target;
        readonly PropertyInfo property;
        readonly string path, format;
        readonly IValueConverter converter;
        object source;

        internal Binding(FrameworkElement target, PropertyInfo property, string path, IValueConverter converter, string format)
        {
            this.target = target;
            this.property = property;
            this.path = path;
            this.converter = converter;
            this.format = format;
        }

        /// <summary>
        /// Values flow only from the source to the target; there is no TwoWay mode, so ConvertBack
        /// is never called and edits to the target never reach the source.
        /// </summary>
        internal void Update()
        {
            object context = target.DataContext;
            if (!ReferenceEquals(context, source))
            {
                if (source is INotifyPropertyChanged) ((INotifyPropertyChanged)source).PropertyChanged -= SourceChanged;
                source = context;
                if (source is INotifyPropertyChanged) ((INotifyPropertyChanged)source).PropertyChanged += SourceChanged;
            }
            if (source == null) return;
            // The path names a single public property of the source. A dotted path such as
            // Silverlight follows finds no property here, so GetValue is called on null and
            // throws.
            object value = path == null ? source : source.GetType().GetProperty(path).GetValue(source);
            if (converter != null) value = converter.Convert(value, property.PropertyType, null, CultureInfo.CurrentCulture);
            if (format != null) value = string.Format(CultureInfo.CurrentCulture, "{0:" + format + "}", value);
            if (property.PropertyType == typeof(string) && value != null) value = System.Convert.ToString(value, CultureInfo.CurrentCulture);
            property.SetValue(target, value);
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == path) Update();
        }
    }
}

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        // The timers that run; the device moves their time on with each input.
        internal static readonly List<DispatcherTimer> Running = new List<DispatcherTimer>();
        TimeSpan elapsed;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            elapsed = TimeSpan.Zero;
            if (!Running.Contains(this)) Running.Add(this);
        }

        public void Stop() { Running.Remove(this); }

        internal static void Advance(TimeSpan time)
        {
            foreach (var timer in Running.ToArray())
            {
                timer.elapsed += time;
                while (timer.elapsed >= timer.Interval && Running.Contains(timer))
                {
                    timer.elapsed -= timer.Interval;
                    if (timer.Tick != null) timer.Tick(timer, EventArgs.Empty);
                }
            }
        }
    }
}

namespace System.Windows.Documents
{
    internal sealed class Run { }
}

namespace System.Windows.Ink
{
    internal sealed class Stroke { }
}
