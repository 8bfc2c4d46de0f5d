using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    /// <summary>
    /// Progress bar that shows an endlessly moving glow element while an operation is running.
    /// </summary>
    [TemplatePart(Name = "PART_GlowRect", Type = typeof (FrameworkElement))]
    [TemplatePart(Name = "PART_Track", Type = typeof (FrameworkElement))]
    [TemplatePart(Name = "PART_Indicator", Type = typeof (FrameworkElement))]
    public class ProgressBarBusyIndicator : RangeBase
    {
        /// <summary>
        /// Registers the default style key, a Maximum of 100, and a Foreground callback so the glow
        /// brush follows the foreground colour.
        /// </summary>
        static ProgressBarBusyIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ProgressBarBusyIndicator), new FrameworkPropertyMetadata(typeof (ProgressBarBusyIndicator)));
            MaximumProperty.OverrideMetadata(typeof (ProgressBarBusyIndicator), new FrameworkPropertyMetadata((double) 100));
            // Without this callback a new Foreground would leave the glow filled with the old
            // colour.
            ForegroundProperty.OverrideMetadata(typeof (ProgressBarBusyIndicator), new FrameworkPropertyMetadata(OnForegroundChanged));
        }

        public ProgressBarBusyIndicator()
        {
            // The sweep distance depends on the control's size, so any resize rebuilds the
            // animation.
            SizeChanged += (s, e) => UpdateAnimation();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooks the old track first, so a reapplied template does not leave handlers on
            // elements that are no longer shown.
            if (track != null)
                track.SizeChanged -= OnTrackSizeChanged;

            track = GetTemplateChild("PART_Track") as FrameworkElement;
            indicator = GetTemplateChild("PART_Indicator") as FrameworkElement;
            glow = GetTemplateChild("PART_GlowRect") as FrameworkElement;

            if (track != null)
                track.SizeChanged += OnTrackSizeChanged;

            // Applied here because the glow part only exists once the template is applied.
            SetProgressBarGlowElementBrush();
        }

        /// <summary>
        /// The actual value is used to calculate if two doubles are equal to each other.
        /// We have to use an actual value since the calculation results can be a little bit different.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        private static bool AreClose(double value1, double value2)
        {
            // Exact equality also covers equal infinities, where the subtraction below would give
            // NaN.
            if (value1 == value2)
                return true;

            // Tolerance is double epsilon scaled by the operands' size, plus 10 so values near
            // zero still get a margin. For two values near 1 it is about 12 * 2.22e-16.
            var eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 2.220446049250313E-16;
            var difference = value1 - value2;

            return -eps < difference && eps > difference;
        }

        /// <summary>
        /// Calculates if "value1" is greater than "value2".
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        private static bool GreaterThan(double value1, double value2)
        {
            // True only when value1 is larger by more than rounding noise.
            return value1 > value2 && !AreClose(value1, value2);
        }

        /// <summary>
        /// Calculates if "value1" is less than "value2".
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        private static bool LessThan(double value1, double value2)
        {
            // True only when value1 is smaller by more than rounding noise.
            return value1 < value2 && !AreClose(value1, value2);
        }

        private static void OnForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressBarBusyIndicator) d).SetProgressBarGlowElementBrush();
        }

        /// <summary>
        /// The indicator width is copied from the track, so it has to be recomputed whenever the
        /// track resizes.
        /// </summary>
        private void OnTrackSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetProgressBarIndicatorLength();
        }

        private void SetProgressBarGlowElementBrush()
        {
            if (glow != null)
            {
                // Clears any locally set values before a new fill is set.
                glow.InvalidateProperty(OpacityMaskProperty);
                glow.InvalidateProperty(Shape.FillProperty);

                // Only a solid foreground yields a glow. Other brush types leave the template's
                // own fill in place.
                if (Foreground is SolidColorBrush)
                {
                    var foregroundColor = ((SolidColorBrush) Foreground).Color;
                    // Horizontal fade from transparent to the foreground colour and back, solid
                    // between 30% and 70% of the width.
                    var brush = new LinearGradientBrush();
                    brush.StartPoint = new Point(0.0, 0.0);
                    brush.EndPoint = new Point(1.0, 0.0);
                    brush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.0));
                    brush.GradientStops.Add(new GradientStop(foregroundColor, 0.3));
                    brush.GradientStops.Add(new GradientStop(foregroundColor, 0.7));
                    brush.GradientStops.Add(new GradientStop(Colors.Transparent, 1.0));

                    // SetCurrentValue keeps any template or style binding on Fill instead of
                    // replacing it with a local value.
                    glow.SetCurrentValue(Shape.FillProperty, brush);
                }
            }
        }

        private void SetProgressBarIndicatorLength()
        {
            if (track != null && indicator != null)
            {
                indicator.Width = track.ActualWidth;
                UpdateAnimation();
            }
        }

        private void UpdateAnimation()
        {
            if (glow != null)
            {
                // A zero width or a hidden control would give a zero-length or pointless sweep, so
                // the animation is removed instead.
                if (IsVisible && glow.Width > 0.0 && indicator.Width > 0.0)
                {
                    // The glow travels from -glow.Width (just off the left edge) to
                    // indicator.Width + glow.Width, at 850 units per second. For an indicator of
                    // 400 and a glow of 100 it runs from -100 to 500, and (int)600 / 850 is about
                    // 0.706 s per pass.
                    var indicatorWithGlowWith = indicator.Width + glow.Width;
                    var minusGlowWith = -1.0 * glow.Width;

                    //PATTERN => -Glow
                    //  ==> -Glow + [ Width + Glow ] + [ Width + Glow] + [..] =>
                    //  until 
                    //  ==> -Glow + [ Width + Glow ] => => -Glow + Width + Glow

                    var timeUntilRepeatSpan = TimeSpan.FromSeconds((int) (indicatorWithGlowWith - minusGlowWith) / 850d);
                    var endRepeatSpan = TimeSpan.FromMilliseconds(0);

                    // If the glow is already partway across, a negative BeginTime resumes the
                    // sweep from its current position instead of jumping back to the start. With
                    // the margin at 150 and a glow of 100, this is -(150 + 100) / 850, about
                    // -0.294 s.
                    var startRepeatSpan = GreaterThan(glow.Margin.Left, minusGlowWith) &&
                                          LessThan(glow.Margin.Left, indicatorWithGlowWith - 1.0)
                        ? TimeSpan.FromSeconds(-1.0 * (glow.Margin.Left - minusGlowWith) / 850d)
                        : TimeSpan.Zero;


                    //Now create the animation
                    var animation = new ThicknessAnimationUsingKeyFrames {BeginTime = startRepeatSpan, Duration = new Duration(timeUntilRepeatSpan + endRepeatSpan), RepeatBehavior = RepeatBehavior.Forever};
                    animation.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(minusGlowWith, 0, 0, 0), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0d))));
                    animation.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(indicatorWithGlowWith, 0, 0, 0), KeyTime.FromTimeSpan(timeUntilRepeatSpan)));

                    // Replaces any running margin animation, so repeated resizes never stack
                    // animations.
                    glow.BeginAnimation(MarginProperty, animation);
                }
                else
                    glow.BeginAnimation(MarginProperty, null);
            }
        }

        private FrameworkElement glow;
        private FrameworkElement indicator;
        private FrameworkElement track;

        
    }

    /// <summary>
    /// <see cref="TextBox"/> для введения текста для поиска. Все ключи нажатий добавляют текст в строку поиска.
    /// При нажатии Esc очищает строку.
    /// </summary>
    public class SearchTextBox : TextBox
    {
        #region Constructors (1) 

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="SearchTextBox"/>
        /// </summary>
        static SearchTextBox()
        {
            // Defaults to an empty string, not null.
            OverflowTextProperty = DependencyProperty.Register("OverflowText", typeof (string), typeof (SearchTextBox), new UIPropertyMetadata(string.Empty));

            DefaultStyleKeyProperty.OverrideMetadata(typeof (SearchTextBox), new FrameworkPropertyMetadata(typeof (SearchTextBox)));
        }

        public SearchTextBox()
        {
            // The command only empties Text. Escape with no modifiers is bound to it.
            ClearFilterCommand = new Commands.DelegateCommand()
            {
                ExecuteDelegate = o => { Text = string.Empty; }
            };
            InputBindings.Add(new KeyBinding(ClearFilterCommand, System.Windows.Input.Key.Escape, ModifierKeys.None));
        }

        #endregion Constructors 

        #region Properties (2) 

        /// <summary>
        /// Команда отчистки поискового запроса
        /// </summary>
        /// <value>Команда отчистки поискового запроса.</value>
        public ICommand ClearFilterCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Поиск InputBox по xaml с помощью Text Переменная для очистки поиска
        /// </summary>
        public static readonly DependencyProperty OverflowTextProperty;

        /// <summary>
        /// Возвращает или задает текст для очистки поиска. 
        /// Свойство зависимостей
        /// </summary>
        /// <value>Текст для очистки</value>
        public string OverflowText
        {
            get { return (string)GetValue(OverflowTextProperty); }
            set { SetValue(OverflowTextProperty, value); }
        }

        #endregion Properties 

        #region Methods (1) 

        // Protected Methods (1) 

        /// <summary>
        /// Событие происходит на во время Text
        /// </summary>
        /// <param name="e">Событие.</param>
        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            // With an empty search string there is nothing for Escape to clear, so the key
            // bindings are removed.
            if (string.IsNullOrEmpty(Text))
            {
                InputBindings.Clear();
            }
            else
            {
                ClearFilterCommand = new Commands.DelegateCommand()
                {
                    ExecuteDelegate = o => { Text = string.Empty; }
                };
                InputBindings.Add(new KeyBinding(ClearFilterCommand, System.Windows.Input.Key.Escape, ModifierKeys.None));
            }
            // Base is called after the bindings are updated, so TextChanged handlers see the new
            // Escape state.
            base.OnTextChanged(e);
        }

        #endregion Methods 
    }
}
