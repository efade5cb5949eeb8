// Stand-in for the phone platform: Silverlight's controls, panels and shapes that src/ and its XAML use.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>What takes the child elements written inside it in XAML.</summary>
    internal interface IAddChild
    {
        void AddChild(object child);
    }

    public enum Orientation { Vertical, Horizontal }

    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;
        internal UIElementCollection(FrameworkElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }
    }

    public class Panel : FrameworkElement, IAddChild
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        internal override IList<DependencyObject> VisualChildren { get { return Children.ToArray(); } }
        void IAddChild.AddChild(object child) { Children.Add((UIElement)child); }
    }

    public class Grid : Panel { }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        public static double GetTop(UIElement element) { return (double)element.GetValue(TopProperty); }
        public static void SetTop(UIElement element, double length) { element.SetValue(TopProperty, length); }
        public static double GetLeft(UIElement element) { return (double)element.GetValue(LeftProperty); }
        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
    }

    public class Border : FrameworkElement, IAddChild
    {
        UIElement child;

        public UIElement Child
        {
            get { return child; }
            set { child = value; Adopt(value); }
        }

        internal override IList<DependencyObject> VisualChildren { get { return child == null ? base.VisualChildren : new DependencyObject[] { child }; } }
        void IAddChild.AddChild(object child) { Child = (UIElement)child; }
    }

    public class Control : FrameworkElement
    {
        public Control() { IsEnabled = true; }
        /// <summary>
        /// IsEnabled is a plain flag here: disabling a parent leaves its children enabled, unlike
        /// Silverlight, where the children of a disabled control are disabled too.
        /// </summary>
        public bool IsEnabled { get; set; }
        protected object DefaultStyleKey { get; set; }
        /// <summary>
        /// Nothing raises KeyDown in this stub; Silverlight raises it for key presses on the
        /// focused control.
        /// </summary>
        public event KeyEventHandler KeyDown;
        /// <summary>
        /// Focus moves no focus here and reports only IsEnabled, unlike Silverlight, which also
        /// returns false for controls that are hidden or cannot take focus.
        /// </summary>
        public bool Focus() { return IsEnabled; }
    }

    public class ContentControl : Control, IAddChild
    {
        object content;

        public object Content
        {
            get { return content; }
            set { content = value; Adopt(value); }
        }

        internal override IList<DependencyObject> VisualChildren { get { return content is UIElement ? new[] { (DependencyObject)content } : base.VisualChildren; } }
        void IAddChild.AddChild(object child) { Content = child; }
    }

    public class Button : ButtonBase { }

    public class HyperlinkButton : ButtonBase { }

    public class CheckBox : ToggleButton { }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        internal override void OnClick()
        {
            // A tap checks a radio button; only another one of its group unchecks it.
            if (IsChecked != true) IsChecked = true;
            RaiseClick();
        }

        internal override void OnChecked()
        {
            DependencyObject root = this;
            while (root is FrameworkElement && ((FrameworkElement)root).Parent != null) root = ((FrameworkElement)root).Parent;
            Uncheck(root);
        }

        void Uncheck(DependencyObject element)
        {
            var radio = element as RadioButton;
            // Grouping spans the whole tree by GroupName, so all radio buttons with no GroupName
            // share one group, unlike Silverlight, which groups those by their parent panel.
            if (radio != null && radio != this && radio.GroupName == GroupName && radio.IsChecked == true) radio.IsChecked = false;
            foreach (var child in VisualTreeHelper.Children(element)) Uncheck(child);
        }
    }

    public class TextBlock : FrameworkElement
    {
        public TextBlock() { Text = string.Empty; }
        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        public TextBox() { Text = string.Empty; }
        public string Text { get; set; }
        /// <summary>
        /// Selects nothing in this stub, unlike Silverlight, which selects all of the text.
        /// </summary>
        public void SelectAll() { }
    }

    public class PasswordBox : Control
    {
        public PasswordBox() { Password = string.Empty; }
        public string Password { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class DataTemplate : DependencyObject
    {
        internal Func<DependencyObject> Create;
        public DependencyObject LoadContent() { return Create(); }
    }

    /// <summary>
    /// These args carry no AddedItems or RemovedItems, unlike Silverlight's.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ItemCollection : Collection<object> { }

    /// <summary>
    /// Makes one element from ItemTemplate for each item of ItemsSource, in step with its changes;
    /// items written inside it in XAML stand for themselves.
    /// </summary>
    public class ItemsControl : Control, IAddChild
    {
        readonly List<DependencyObject> containers = new List<DependencyObject>();
        IEnumerable itemsSource;
        DataTemplate itemTemplate;

        public ItemsControl() { Items = new ItemCollection(); }
        public ItemCollection Items { get; private set; }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set { itemTemplate = value; SourceChanged(null, null); }
        }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource is INotifyCollectionChanged) ((INotifyCollectionChanged)itemsSource).CollectionChanged -= SourceChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged) ((INotifyCollectionChanged)value).CollectionChanged += SourceChanged;
                SourceChanged(null, null);
            }
        }

        internal override IList<DependencyObject> VisualChildren { get { return containers.ToArray(); } }

        void IAddChild.AddChild(object child)
        {
            Items.Add(child);
            SourceChanged(null, null);
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (itemsSource != null)
            {
                Items.Clear();
                foreach (var item in itemsSource) Items.Add(item);
            }
            var action = e == null ? NotifyCollectionChangedAction.Reset : e.Action;
            if (action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1)
                containers.Insert(e.NewStartingIndex, Container(e.NewItems[0]));
            else if (action == NotifyCollectionChangedAction.Remove && e.OldItems.Count == 1)
                containers.RemoveAt(e.OldStartingIndex);
            else if (action == NotifyCollectionChangedAction.Replace && e.NewItems.Count == 1)
                containers[e.NewStartingIndex] = Container(e.NewItems[0]);
            else
            {
                containers.Clear();
                foreach (var item in Items) containers.Add(Container(item));
            }
            OnItemsChanged();
        }

        DependencyObject Container(object item)
        {
            var element = item as FrameworkElement;
            if (element == null)
            {
                // No ListBoxItem wraps the item here; Silverlight's ListBox wraps every item in
                // one.
                element = itemTemplate != null ? (FrameworkElement)itemTemplate.LoadContent() : new TextBlock { Text = Convert.ToString(item) };
                element.DataContext = item;
            }
            Adopt(element);
            return element;
        }

        internal virtual void OnItemsChanged() { }
    }

    public class ListBox : Selector { }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>A tap on the button.</summary>
        internal virtual void OnClick() { RaiseClick(); }

        internal void RaiseClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class ToggleButton : ButtonBase
    {
        bool? isChecked = false;
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                if (value == true) OnChecked();
                // A null IsChecked raises Unchecked here, where Silverlight raises Indeterminate.
                var handler = value == true ? Checked : Unchecked;
                if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        internal override void OnClick()
        {
            IsChecked = IsChecked != true;
            RaiseClick();
        }

        internal virtual void OnChecked() { }
    }

    /// <summary>Keeps the selected item selected as the items change; removing it clears the selection.</summary>
    public class Selector : ItemsControl
    {
        int selectedIndex = -1;
        object selectedItem;
        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex) return;
                selectedIndex = value;
                selectedItem = value < 0 ? null : Items[value];
                if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs { OriginalSource = this });
            }
        }

        /// <summary>
        /// SelectedItem is read-only here; in Silverlight it can also be set.
        /// </summary>
        public object SelectedItem { get { return selectedItem; } }

        internal void SelectQuietly(int index)
        {
            selectedIndex = index;
            selectedItem = Items[index];
        }

        internal override void OnItemsChanged()
        {
            if (selectedItem == null) return;
            int index = Items.IndexOf(selectedItem);
            if (index < 0) SelectedIndex = -1;
            else selectedIndex = index;
        }
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement { }
}
