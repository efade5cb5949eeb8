// Stand-in for the phone platform: Microsoft.Phone's pages, frame, shell and the toolkit's DatePicker.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        public PhoneApplicationPage() { State = new Dictionary<string, object>(); }
        public IDictionary<string, object> State { get; internal set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public IApplicationBar ApplicationBar { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void BackKeyPress(CancelEventArgs e) { OnBackKeyPress(e); }
    }

    internal class JournalEntry
    {
        internal Uri Uri;
        internal IDictionary<string, object> State = new Dictionary<string, object>();
        internal PhoneApplicationPage Page;
    }

    /// <summary>Shows one page at a time and keeps the pages behind it, with their State, for Back.</summary>
    public class PhoneApplicationFrame : ContentControl
    {
        // The frame that the running app made, which the device shows.
        internal static PhoneApplicationFrame Created;
        internal readonly List<JournalEntry> Journal = new List<JournalEntry>();

        public PhoneApplicationFrame() { Created = this; }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public Uri Source
        {
            get { return Journal.Count == 0 ? null : Journal.Last().Uri; }
            set { Navigate(value); }
        }

        public bool CanGoBack { get { return Journal.Count > 1; } }

        /// <summary>
        /// Navigation finishes before this call returns: the old page's OnNavigatedFrom, the
        /// Navigated event, the new page's OnNavigatedTo and its Loaded event all run inside it. In
        /// Silverlight, Navigate returns at once and the page arrives later. A page that fails to
        /// load throws out of this call, and NavigationFailed is never raised.
        /// </summary>
        public bool Navigate(Uri source)
        {
            var entry = new JournalEntry { Uri = source };
            Create(entry);
            Leave(NavigationMode.New, entry.Page, source);
            Journal.Add(entry);
            Arrive(NavigationMode.New);
            return true;
        }

        /// <summary>
        /// CanGoBack is not checked here, so with fewer than two pages in the journal the index
        /// lookup throws ArgumentOutOfRangeException. The phone's frame throws
        /// InvalidOperationException when there is no page to go back to.
        /// </summary>
        public void GoBack()
        {
            Leave(NavigationMode.Back, null, Journal[Journal.Count - 2].Uri);
            Journal.RemoveAt(Journal.Count - 1);
            Arrive(NavigationMode.Back);
        }

        internal void Leave(NavigationMode mode, object content, Uri uri)
        {
            var page = Content as PhoneApplicationPage;
            if (page != null) page.NavigatedFrom(new NavigationEventArgs(content, uri) { NavigationMode = mode });
        }

        /// <summary>Shows the journal's last page, made anew with its State where the app was dropped.</summary>
        internal void Arrive(NavigationMode mode)
        {
            var entry = Journal.Last();
            if (entry.Page == null) Create(entry);
            Content = entry.Page;
            var args = new NavigationEventArgs(entry.Page, entry.Uri) { NavigationMode = mode };
            if (Navigated != null) Navigated(this, args);
            entry.Page.NavigatedTo(args);
            entry.Page.RaiseLoaded();
        }

        void Create(JournalEntry entry)
        {
            string[] parts = entry.Uri.OriginalString.Split('?');
            var xaml = XamlLoader.Read(new Uri(parts[0], UriKind.Relative));
            var type = Application.Current.GetType().Assembly.GetType((string)xaml.Root.Attribute(XamlLoader.X + "Class"));
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.State = entry.State;
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(parts.Length > 1 ? parts[1] : string.Empty);
            entry.Page = page;
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Pivot : Selector
    {
        internal override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (SelectedIndex < 0 && Items.Count > 0) SelectQuietly(0);
        }
    }

    /// <summary>The toolkit's date picker: today until a date is picked.</summary>
    public class DatePicker : Control
    {
        public DatePicker() { Value = DateTime.Today; }
        public DateTime? Value { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs
    {
        public bool IsApplicationInstancePreserved { get; internal set; }
    }

    public class PhoneApplicationService
    {
        // Kept by the phone while the app is dropped; a new launch starts it empty.
        internal static readonly Dictionary<string, object> SavedState = new Dictionary<string, object>();

        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }
        public IDictionary<string, object> State { get { return SavedState; } }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        internal void RaiseActivated(bool preserved) { if (Activated != null) Activated(this, new ActivatedEventArgs { IsApplicationInstancePreserved = preserved }); }
        internal void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        internal void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }

    public interface IApplicationBarMenuItem
    {
        bool IsEnabled { get; set; }
        string Text { get; set; }
        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { IsEnabled = true; }
        public bool IsEnabled { get; set; }
        public string Text { get; set; }
        public event EventHandler Click;

        internal void RaiseClick() { if (Click != null) Click(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
    }

    public class ApplicationBar : IApplicationBar, IAddChild
    {
        public ApplicationBar()
        {
            IsVisible = IsMenuEnabled = true;
            Buttons = new ArrayList();
            MenuItems = new ArrayList();
        }

        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
        void IAddChild.AddChild(object child) { Buttons.Add(child); }
    }

    public class ProgressIndicator : DependencyObject
    {
        public bool IsVisible { get; set; }
        public string Text { get; set; }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.RegisterAttached("Opacity", typeof(double), typeof(SystemTray), new PropertyMetadata(1.0));
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.RegisterAttached("BackgroundColor", typeof(System.Windows.Media.Color), typeof(SystemTray), null);
        public static readonly DependencyProperty ForegroundColorProperty = DependencyProperty.RegisterAttached("ForegroundColor", typeof(System.Windows.Media.Color), typeof(SystemTray), null);
        public static readonly DependencyProperty ProgressIndicatorProperty = DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);
        public static bool GetIsVisible(DependencyObject element) { return (bool)element.GetValue(IsVisibleProperty); }
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
        public static ProgressIndicator GetProgressIndicator(DependencyObject element) { return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty); }
    }
}

namespace System.Windows.Navigation
{
    using Microsoft.Phone.Controls;

    public enum NavigationMode { New, Back }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; internal set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationService
    {
        readonly PhoneApplicationFrame frame;
        internal NavigationService(PhoneApplicationFrame frame) { this.frame = frame; }
        /// <summary>
        /// Navigate is the only member offered, and it hands straight to the frame; the phone's
        /// NavigationService also has GoBack and CanGoBack.
        /// </summary>
        public bool Navigate(Uri source) { return frame.Navigate(source); }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(string query)
        {
            QueryString = query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty);
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }
}
