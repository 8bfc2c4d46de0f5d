/*
 * Edits a DateTime through five digit-only text boxes (year, month, day, hour, minute) and a
 * calendar shown in a popup. Value is the single source of truth: OnValueChanged writes it out to
 * the boxes and the calendar. The boxes write back only when one loses focus, which rebuilds Value
 * from all five texts. Before that, OnTextChanged clamps a box once it is full, and the key,
 * text-input and paste handlers keep its text to digits and move focus between boxes. A mouse-down
 * handler on the host window, attached on Loaded and removed on Unloaded, toggles or closes the
 * popup.
 */
namespace Lantevan.WinNcc.UICommon.CustomControl
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    ///     Логика взаимодействия для DateTimePicker.xaml
    /// </summary>
    public partial class DateTimePicker
    {
        /// <summary>
        /// The default is the DateTime.Now captured once, when the type initializes, and every
        /// instance that never sets Value shares it; no box shows seconds.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof (DateTime), typeof (DateTimePicker),
                new FrameworkPropertyMetadata(DateTime.Now,
                                              new PropertyChangedCallback(OnValueChanged)));

        /// <summary>
        /// The window that currently holds the mouse-down handler, kept so that the same window can
        /// be detached later.
        /// </summary>
        private Window _hostWindow;

        public DateTimePicker()
        {
            InitializeComponent();
            // Listens to mouse-down on the hosting Window while loaded, including events already marked
            // handled, so a click anywhere can toggle or close the calendar popup.
            Loaded += (s, e) =>
            {
                // Loaded can fire again after Unloaded or after a move to another window, and
                // detaching first keeps one handler per window. Removal matches by target and
                // method, so a freshly created delegate still removes the earlier one.
                _hostWindow?.RemoveHandler(MouseDownEvent, new MouseButtonEventHandler(OnMouseDownEvent));
                _hostWindow = Window.GetWindow(this);
                _hostWindow?.AddHandler(MouseDownEvent, new MouseButtonEventHandler(OnMouseDownEvent), true);
            };
            Unloaded += (s, e) =>
            {
                _hostWindow?.RemoveHandler(MouseDownEvent, new MouseButtonEventHandler(OnMouseDownEvent));
                _hostWindow = null;
            };
        }

        public DateTime Value
        {
            get => (DateTime) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateTimePicker = d as DateTimePicker;
            if (dateTimePicker == null || e.NewValue == null || e.NewValue == e.OldValue)
            {
                return;
            }
            // Each box gets a zero-padded field, e.g. year 987 becomes "0987" and month 3 becomes
            // "03". The calendar both selects and scrolls to the same value.
            if (DateTime.TryParse(e.NewValue.ToString(), out var val))
            {
                dateTimePicker.YearsValue.Text = val.Year.ToString("D4");
                dateTimePicker.MonthsValue.Text = val.Month.ToString("D2");
                dateTimePicker.DaysValue.Text = val.Day.ToString("D2");
                dateTimePicker.HoursValue.Text = val.Hour.ToString("D2");
                dateTimePicker.MinutesValue.Text = val.Minute.ToString("D2");
                dateTimePicker.calendar.SelectedDate = val;
                dateTimePicker.calendar.DisplayDate = val;
            }
        }

        /// <summary>
        /// Lowers the day box to the month's last day when the day no longer fits, e.g. day 31 with
        /// month 4 becomes "30"; a day that fits is left untouched. Value itself is not changed
        /// here.
        /// </summary>
        private void CorrectDayValue(int year, int month, int day)
        {
            if (day > DateTime.DaysInMonth(year, month))
            {
                day = DateTime.DaysInMonth(year, month);
                UpdateDateValueText(DaysValue, day.ToString("D2"));
            }
        }

        private void OnCalendarSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is Calendar calendar) || e.AddedItems.Count == 0)
            {
                return;
            }
            // Only the date part comes from the calendar. Hour and minute are kept from the
            // current Value, seconds reset to 0, and setting Value refreshes the boxes through
            // OnValueChanged.
            DateTime selectedDate = (DateTime) e.AddedItems[0];
            DateTime val = Value;
            Value = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, val.Hour, val.Minute, 0);
            popUp.IsOpen = false;
        }

        private void OnMouseDownEvent(object sender, MouseButtonEventArgs e)
        {
            // A click on the calendar icon toggles the popup and skips the outside-click test
            // below.
            if (e.OriginalSource == calendarImage)
            {
                popUp.IsOpen = !popUp.IsOpen;
                return;
            }
            var control = e.OriginalSource as UIElement;
            if (control != null)
            {
                // The point is taken relative to the calendar and tested against it; no hit
                // means the click was outside, so the popup closes.
                Point mousePosition = e.GetPosition(calendar);
                HitTestResult target = VisualTreeHelper.HitTest(calendar, mousePosition);
                if (target == null)
                {
                    popUp.IsOpen = false;
                }
            }
        }

        private void OnPopUpClosed(object sender, EventArgs e)
        {
            // Passing CaptureMode.None releases capture. It is done only while the popup holds
            // capture, so capture owned by another element is left alone.
            if (Mouse.Captured == popUp)
            {
                Mouse.Capture(calendar, CaptureMode.None);
            }
        }

        private void OnPopUpOpened(object sender, EventArgs e)
        {
            // SubTree capture routes mouse input to the calendar and its descendants while the
            // popup is open, so clicks inside it still reach its parts.
            Mouse.Capture(calendar, CaptureMode.SubTree);
        }

        private void OnPreviewTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox textBox))
            {
                return;
            }
            var caretIndex = textBox.CaretIndex;
            // Right at the end of a box moves to the next box, except from the minutes box. Left
            // at position 0 moves back, except from the days box, and Left in an empty box moves
            // back from any box. Space is swallowed.
            switch (e.Key)
            {
                case Key.Right when textBox.Name != MinutesValue.Name && caretIndex >= textBox.Text.Length:
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                    return;
                case Key.Left when (textBox.Name != DaysValue.Name && caretIndex == 0) ||
                                   textBox.Text.Length == 0:
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    return;
                case Key.Space:
                    e.Handled = true;
                    return;
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text passes only when every character is a digit; anything else is marked
            // handled and never reaches the box.
            e.Handled = !new Regex("^[\\d]+$")
                .IsMatch(e.Text.ToString());
        }

        private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBox textBox))
            {
                return;
            }
            // Selecting all lets the next typed digits replace the field instead of being appended
            // to it.
            textBox.SelectAll();
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Pads the box to its MaxLength with leading zeros, e.g. "7" in a two-character
                // box becomes "07".
                UpdateDateValueText(textBox, textBox.Text.PadLeft(textBox.MaxLength, '0'));
            }

            // Value is rebuilt from all five boxes, not just the one that lost focus. Any parse
            // failure or impossible combination makes the constructor throw, and Value then falls
            // back to DateTime.Now.
            try
            {
                Value = new DateTime(int.Parse(YearsValue.Text), int.Parse(MonthsValue.Text), int.Parse(DaysValue.Text),
                                     int.Parse(HoursValue.Text), int.Parse(MinutesValue.Text), 0);
            }
            catch (Exception)
            {
                Value = DateTime.Now;
            }
        }

        private void OnTextBoxPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only Paste is filtered; other commands such as Copy or Cut pass through.
            if (e.Command != ApplicationCommands.Paste)
            {
                return;
            }
            if (!(sender is TextBox textBox))
            {
                e.Handled = true;
                return;
            }
            // Paste goes through only when the clipboard text is 1 to MaxLength digits, e.g. with
            // MaxLength 2, "45" is accepted while "456" and "4a" are blocked.
            e.Handled = !new Regex("^\\d{1," + textBox.MaxLength + "}$").IsMatch(Clipboard.GetText());
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Clamping waits until the box is full, so partial input such as "1" in the month box
            // is not corrected while typing.
            if (!(sender is TextBox textBox) || textBox.Text.Length < textBox.MaxLength)
            {
                return;
            }
            // The other fields start from Value, not from the other boxes' text, so every range
            // check uses the year and month last committed to Value.
            var minute = Value.Minute;
            var hour = Value.Hour;
            var day = Value.Day;
            var month = Value.Month;
            var year = Value.Year;
            if (textBox.Name == YearsValue.Name && int.TryParse(textBox.Text, out year))
            {
                // Years below 1753 are raised to 1753, and a year above 9999 is replaced by the
                // current year.
                if (year < 1753)
                {
                    year = 1753;
                    UpdateDateValueText(textBox, year.ToString("D4"));
                }
                else if (year > 9999)
                {
                    year = DateTime.Now.Year;
                    UpdateDateValueText(textBox, year.ToString("D4"));
                }

                // A year change can change February's length, so the day box is checked again
                // against the new year.
                CorrectDayValue(year, month, day);
            }

            if (textBox.Name == MonthsValue.Name && int.TryParse(textBox.Text, out month))
            {
                // Month is kept within 1..12, e.g. "13" becomes "12" and "00" becomes "01", before
                // the day is checked against it. DateTime.DaysInMonth would throw outside that
                // range.
                if (month > 12)
                {
                    month = 12;
                    UpdateDateValueText(textBox, month.ToString("D2"));
                }

                if (month < 1)
                {
                    month = 1;
                    UpdateDateValueText(textBox, month.ToString("D2"));
                }

                CorrectDayValue(year, month, day);
            }

            if (textBox.Name == DaysValue.Name && int.TryParse(textBox.Text, out day))
            {
                // The day is kept between 1 and the month's length, e.g. "32" with month 1 becomes
                // "31" and "00" becomes "01".
                if (day > DateTime.DaysInMonth(year, month))
                {
                    day = DateTime.DaysInMonth(year, month);
                    UpdateDateValueText(textBox, day.ToString("D2"));
                }

                if (day < 1)
                {
                    day = 1;
                    UpdateDateValueText(textBox, day.ToString("D2"));
                }
            }

            if (textBox.Name == HoursValue.Name && int.TryParse(textBox.Text, out hour))
            {
                // An hour outside 0..23 is replaced by 23 rather than wrapped, e.g. "24" becomes
                // "23".
                if (hour > 23 || hour < 0)
                {
                    hour = 23;
                    UpdateDateValueText(textBox, hour.ToString("D2"));
                }
            }

            if (textBox.Name == MinutesValue.Name && int.TryParse(textBox.Text, out minute))
            {
                // Likewise, a minute outside 0..59 becomes 59, e.g. "75" becomes "59".
                if (minute > 59 || minute < 0)
                {
                    minute = 59;
                    UpdateDateValueText(textBox, minute.ToString("D2"));
                }
            }
        }

        /// <summary>
        /// Returns early when the text already matches, so nothing is rewritten or reselected.
        /// Otherwise, assigning Text raises TextChanged again, where the value is now in range. Any
        /// binding source is then updated at once, and the text is selected so the next digits
        /// overwrite it.
        /// </summary>
        private void UpdateDateValueText(TextBox textBox, string defaultValue)
        {
            if (textBox.Text == defaultValue)
            {
                return;
            }
            textBox.Text = defaultValue;
            BindingExpression bindingExpression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
            bindingExpression?.UpdateSource();

            textBox.SelectAll();
        }
    }
}
