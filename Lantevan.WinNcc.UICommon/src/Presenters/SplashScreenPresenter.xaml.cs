/*
 * Splash screen view with a bindable SplashImage. It marks Alt+F4 key-up events as handled while
 * it has focus.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    public partial class SplashScreenPresenter
    {
        public SplashScreenPresenter()
        {
            InitializeComponent();
            PreviewKeyUp += (sender, args) =>
                                {
                                    // Only Alt alone counts, because Modifiers must equal Alt
                                    // exactly.
                                    if ((args.Key == Key.F4) && (Keyboard.Modifiers == ModifierKeys.Alt))
                                    {
                                        args.Handled = true;
                                    }
                                };
        }

        /// <summary>
        /// Defaults to null, so no image is shown until one is bound or set.
        /// </summary>
        public static readonly DependencyProperty SplashImageProperty =
            DependencyProperty.Register("SplashImage", typeof(ImageSource), typeof(SplashScreenPresenter),
                                        new UIPropertyMetadata(null));

        public ImageSource SplashImage
        {
            get
            {
                return (ImageSource)GetValue(SplashImageProperty);
            }
            set
            {
                SetValue(SplashImageProperty, value);
            }
        }
    }
}
