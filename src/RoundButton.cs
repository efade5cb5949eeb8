/*
 * Button subclass with three image dependency properties for styling. DefaultStyleKey makes it
 * pick up the default style declared for RoundButton instead of Button's. Each property is
 * registered with null metadata, so it has no default value and no change callback. The CLR
 * wrappers only call GetValue and SetValue, so values set from XAML, styles or bindings go through
 * the same store.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WalletAccountant
{
    public class RoundButton:Button
    {
        public ImageBrush PressedImageBrush
        {
            get
            {
                 return (ImageBrush)GetValue(PressedImageBrushProperty) ;
            }
            set
            {
                SetValue(PressedImageBrushProperty, value);
            }
        }

        public RoundButton()
        {
            DefaultStyleKey = typeof(RoundButton);
        }

        /// <summary>
        /// The registered name must match the wrapper property name for XAML and bindings to
        /// resolve it.
        /// </summary>
        public static readonly DependencyProperty PressedImageBrushProperty =
           DependencyProperty.Register("PressedImageBrush",typeof(ImageBrush),typeof(RoundButton),null);

        #region DP
         public ImageSource Image
         {
             get { return (ImageSource)GetValue(ImageProperty); }
             set { SetValue(ImageProperty, value); }
         }

         public ImageSource PressedImage
         {
             get { return (ImageSource)GetValue(PressedImageProperty); }
             set { SetValue(PressedImageProperty, value); }
         }

         public static readonly DependencyProperty ImageProperty= DependencyProperty.Register("Image",typeof(ImageSource),typeof(RoundButton),null);
         public static readonly DependencyProperty PressedImageProperty = DependencyProperty.Register("PressedImage", typeof(ImageSource), typeof(RoundButton), null);
        #endregion

    }
}
