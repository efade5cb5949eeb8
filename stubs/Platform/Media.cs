// Stand-in for the phone platform: Silverlight's System.Windows.Media, its imaging and animation parts.
using System.Collections.Generic;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    /// <summary>
    /// Only nine of Silverlight's named colours are defined; Brown, Cyan, Magenta, Transparent and
    /// others are missing.
    /// </summary>
    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color Orange { get { return Color.FromArgb(255, 255, 165, 0); } }
        public static Color Purple { get { return Color.FromArgb(255, 128, 0, 128); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
    }

    public abstract class ImageSource : DependencyObject { }

    public abstract class Brush : DependencyObject { }

    public class ImageBrush : Brush { }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference) { return Children(reference).Count; }
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return Children(reference)[childIndex]; }

        internal static IList<DependencyObject> Children(DependencyObject reference)
        {
            var element = reference as FrameworkElement;
            return element == null ? new DependencyObject[0] : element.VisualChildren;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource { }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }

    /// <summary>Pixels as ARGB ints, row by row.</summary>
    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            Pixels = new int[pixelWidth * pixelHeight];
        }

        public int[] Pixels { get; private set; }
        /// <summary>
        /// Does nothing here because Pixels are read directly, while Silverlight needs Invalidate
        /// to redraw the bitmap.
        /// </summary>
        public void Invalidate() { }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        internal DependencyObject Target;
        internal PropertyPath Property;
        public Duration Duration { get; set; }
        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            if (Completed != null) Completed(this, EventArgs.Empty);
        }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    public sealed class Storyboard : Timeline
    {
        public Storyboard() { Children = new List<Timeline>(); }
        public IList<Timeline> Children { get; private set; }
        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.Target = target; }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.Property = path; }

        /// <summary>Sets each animated property to its end value, then tells Completed, as the phone does when it ends.</summary>
        public void Begin()
        {
            foreach (var timeline in Children)
            {
                var animation = timeline as DoubleAnimation;
                // From is ignored and nested storyboards are not begun; Silverlight would honour
                // both.
                if (animation != null && animation.To.HasValue)
                    animation.Target.SetValue(DependencyProperty.All[animation.Property.Path.Trim('(', ')')], animation.To.Value);
            }
            RaiseCompleted();
        }
    }
}
