/*
 * Text box with an Icon image property for its template to show, styled by a default style of its
 * own instead of the TextBox one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    /// <summary>
    /// Текстовое поле с иконкой.
    /// </summary>
    public class TextBoxWithImage : TextBox
    {
        /// <summary>
        /// Иконка.
        /// </summary>
        public static readonly DependencyProperty IconProperty;

        /// <summary>
        /// Инициализация класса <see cref="TextBoxWithImage"/>.
        /// </summary>
        static TextBoxWithImage()
        {
            // The Icon property has no change callback; it only carries the image for the
            // template.
            IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(TextBoxWithImage), new UIPropertyMetadata(null));
            // WPF looks up the default style keyed by this type, so the control relies on a style
            // defined for TextBoxWithImage.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxWithImage), new FrameworkPropertyMetadata(typeof(TextBoxWithImage)));
        }

        /// <summary>
        /// Иконка.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
