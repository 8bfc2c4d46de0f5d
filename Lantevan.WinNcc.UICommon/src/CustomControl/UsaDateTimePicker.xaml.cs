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
    /// Represents control to pic date & time with USA style.
    /// </summary>
    public partial class UsaDateTimePicker
    {
        /// <summary>
        /// Represents ValueProperty field.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", 
            typeof(DateTime), 
            typeof(UsaDateTimePicker), 
            new FrameworkPropertyMetadata(DateTime.Now, OnValueChanged));

        /// <summary>
        /// Handler attached to the hosting window while the control is loaded.
        /// </summary>
        private MouseButtonEventHandler windowMouseDownHandler;

        /// <summary>
        /// Window that currently holds the mouse down handler.
        /// </summary>
        private Window handlerWindow;

        /// <summary>
        /// Initializes a new instance of the <see cref="UsaDateTimePicker"/> class.
        /// </summary>
        public UsaDateTimePicker()
        {
            // The XAML style wires every TextBox in this control to the handlers below, so each
            // handler tells the boxes apart by name.
            this.InitializeComponent();

            // Added with handledEventsToo set to true, so clicks already handled by other
            // elements still reach the popup toggle; the handler is attached to the hosting
            // window while the control is loaded.
            this.windowMouseDownHandler = new MouseButtonEventHandler(this.OnMouseDownEvent);
            this.Loaded += this.OnPickerLoaded;
            this.Unloaded += this.OnPickerUnloaded;
        }

        /// <summary>
        /// Attaches the mouse down handler to the hosting window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void OnPickerLoaded(object sender, RoutedEventArgs e)
        {
            this.OnPickerUnloaded(sender, e);
            this.handlerWindow = Window.GetWindow(this);
            if (this.handlerWindow != null)
            {
                this.handlerWindow.AddHandler(UIElement.MouseDownEvent, this.windowMouseDownHandler, true);
            }
        }

        /// <summary>
        /// Detaches the mouse down handler from the hosting window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void OnPickerUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.handlerWindow != null)
            {
                this.handlerWindow.RemoveHandler(UIElement.MouseDownEvent, this.windowMouseDownHandler);
                this.handlerWindow = null;
            }
        }

        /// <summary>
        /// Gets or sets Value Property.
        /// </summary>
        public DateTime Value
        {
            get { return (DateTime)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Called when [value changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A DateTime value is boxed, so the reference comparison with the old value is always
            // unequal and never causes an early return.
            UsaDateTimePicker sender = d as UsaDateTimePicker;
            if (sender == null || e.NewValue == null || e.NewValue == e.OldValue)
            {
                return;
            }

            DateTime dateTimeValue;
            // The value round-trips through ToString and TryParse in the current culture, which
            // drops fractional seconds.
            if (DateTime.TryParse(e.NewValue.ToString(), out dateTimeValue))
            {
                sender.YearsValue.Text = dateTimeValue.Year.ToString("D4");
                sender.MonthsValue.Text = dateTimeValue.Month.ToString("D");
                sender.DaysValue.Text = dateTimeValue.Day.ToString("D");

                // Maps 24-hour to 12-hour: 13..23 become 1..11, 0 becomes 12, and 12 stays 12
                // (noon, PM).
                if (dateTimeValue.Hour > 12)
                {
                    sender.HoursValue.Text = (dateTimeValue.Hour - 12).ToString("D");
                }
                else if (dateTimeValue.Hour == 0)
                {
                    sender.HoursValue.Text = "12";
                }
                else
                {
                    sender.HoursValue.Text = dateTimeValue.Hour.ToString("D");
                }

                sender.MinutesValue.Text = dateTimeValue.Minute.ToString("D2");
                // The "tt" designator is taken from the invariant culture, so it is AM or PM.
                sender.TTValue.Text = dateTimeValue.ToString("tt", System.Globalization.CultureInfo.InvariantCulture);

                // Setting SelectedDate raises SelectedDatesChanged, which writes Value back with
                // seconds set to zero.
                sender.calendar.SelectedDate = dateTimeValue;
                sender.calendar.DisplayDate = dateTimeValue;
            }
        }

        /// <summary>
        /// Corrects the day value.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <param name="month">The month.</param>
        /// <param name="day">The day.</param>
        private void CorrectDayValue(int year, int month, int day)
        {
            // Clamps an overlong day after the year or month changes, e.g. day 31 with month 2 in
            // 2023 becomes 28.
            if (day > DateTime.DaysInMonth(year, month))
            {
                day = DateTime.DaysInMonth(year, month);
                this.UpdateDateValueText(this.DaysValue, day.ToString("D"));
            }
        }

        /// <summary>
        /// Gets the hours.
        /// </summary>
        /// <param name="hours">The hours.</param>
        /// <param name="tt">The tt.</param>
        /// <returns>Hour value.</returns>
        private int GetHours(string hours, string tt)
        {
            // Parses text such as "12:01 AM" just to get the 24-hour hour (0 here); throws
            // FormatException on bad input, which the lost-focus handler catches.
            return DateTime.Parse(String.Format("{0}:01 {1}", hours, tt), System.Globalization.CultureInfo.InvariantCulture).Hour;
        }
        
        /// <summary>
        /// Called when [calendar selected dates changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnCalendarSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            Calendar calendarControl = sender as Calendar;
            if (calendarControl == null || e.AddedItems.Count == 0)
            {
                return;
            }

            // Only the first added date is used; the time of day and minute are kept from the
            // current Value.
            DateTime newDates = (DateTime)e.AddedItems[0];
            DateTime currentValue = this.Value;
            this.Value = new DateTime(newDates.Year, newDates.Month, newDates.Day, currentValue.Hour, currentValue.Minute, 0);
            this.popUp.IsOpen = false;
        }

        /// <summary>
        /// Called when [mouse down event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnMouseDownEvent(object sender, MouseButtonEventArgs e)
        {
            // The calendar icon toggles the popup; any other click whose position misses the
            // calendar closes it.
            if (e.OriginalSource == this.calendarImage)
            {
                this.popUp.IsOpen = !this.popUp.IsOpen;
            }
            else
            {
                UIElement source = e.OriginalSource as UIElement;
                if (source != null)
                {
                    Point point = e.GetPosition(calendar);
                    // The point is relative to the calendar it is hit-tested against.
                    HitTestResult result = VisualTreeHelper.HitTest(calendar, point);

                    if (result == null)
                    {
                        this.popUp.IsOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Called when [pop up closed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnPopUpClosed(object sender, EventArgs e)
        {
            // Releases the capture taken when the popup opened, but only if the popup still holds
            // it.
            if (Mouse.Captured == this.popUp)
            {
                Mouse.Capture(this.calendar, CaptureMode.None);
            }
        }

        /// <summary>
        /// Called when [pop up opened].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnPopUpOpened(object sender, EventArgs e)
        {
            // SubTree capture keeps mouse input routed to the calendar and its children while the
            // popup is open.
            Mouse.Capture(this.calendar, CaptureMode.SubTree);
        }

        /// <summary>
        /// Called when [preview text box key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void OnPreviewTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            int caretIndex = textBox.CaretIndex;

            if (e.Key == Key.Right)
            {
                // Right arrow at the end of any box except the AM/PM box jumps to the next box.
                if (textBox.Name != this.TTValue.Name &&
                    caretIndex >= textBox.Text.Length)
                {
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Left)
            {
                // Left arrow at the start of any box but the month box, or in an empty box, jumps
                // to the previous box.
                if ((textBox.Name != this.MonthsValue.Name && caretIndex == 0) ||
                    textBox.Text.Length == 0)
                {
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Space)
            {
                // Spaces are blocked here because PreviewTextInput does not reliably catch them.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when [preview text input].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (object.Equals(sender as TextBox, this.TTValue))
            {
                // Unanchored, so any input containing a, m or p passes; lost focus later
                // normalizes the text to AM or PM.
                e.Handled = !Regex.IsMatch(e.Text, "[amp]", RegexOptions.IgnoreCase);
            }
            else
            {
                // Other boxes accept digits only.
                e.Handled = !Regex.IsMatch(e.Text, "^\\d+$");
            }
        }

        /// <summary>
        /// Called when [text box got focus].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            textBox.SelectAll();
        }

        /// <summary>
        /// Called when [text box lost focus].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any text not starting with "a" becomes PM, including an empty box.
                this.TTValue.Text = this.TTValue.Text.StartsWith("a", StringComparison.OrdinalIgnoreCase) ? "AM" : "PM";

                // Any parse failure, or an invalid date or hour, falls back to the current time in
                // the catch block.
                this.Value =
                    new DateTime(
                        int.Parse(this.YearsValue.Text),
                        int.Parse(this.MonthsValue.Text),
                        int.Parse(this.DaysValue.Text),
                        this.GetHours(this.HoursValue.Text, this.TTValue.Text),
                        int.Parse(this.MinutesValue.Text),
                        0);
            }
            catch (Exception)
            {
                this.Value = DateTime.Now;
            }
        }

        /// <summary>
        /// Called when [text box preview executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnTextBoxPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command != ApplicationCommands.Paste)
            {
                return;
            }

            TextBox textBox = sender as TextBox;
            // Only pastes of 1 to MaxLength digits are allowed; this applies to the AM/PM box too,
            // which rejects pasted letters.
            e.Handled = textBox == null || !Regex.IsMatch(Clipboard.GetText(), @"^\d{1," + textBox.MaxLength + "}$");
        }

        /// <summary>
        /// Called when [text changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Validation runs only once a box is full, e.g. after two month digits or four year
            // digits.
            if (textBox == null || textBox.Text.Length < textBox.MaxLength)
            {
                return;
            }

            int minuteValue, hoursValue, daysValue, monthValue, yearValue;

            // Fields not being edited are taken from the committed Value, not from the other text
            // boxes.
            minuteValue = this.Value.Minute;
            hoursValue = this.Value.Hour;
            daysValue = this.Value.Day;
            monthValue = this.Value.Month;
            yearValue = this.Value.Year;

            if (textBox.Name == this.YearsValue.Name && int.TryParse(textBox.Text, out yearValue))
            {
                // The lower bound 1753 matches the minimum year of the SQL Server datetime type.
                if (yearValue < 1753)
                {
                    yearValue = 1753;
                    this.UpdateDateValueText(textBox, yearValue.ToString("D4"));
                }
                else if (yearValue > 9999)
                {
                    // A year above 9999 cannot be typed into a 4-character box, so this branch is
                    // reached only if MaxLength changes.
                    yearValue = DateTime.Now.Year;
                    this.UpdateDateValueText(textBox, yearValue.ToString("D4"));
                }

                this.CorrectDayValue(yearValue, monthValue, daysValue);
            }

            if (textBox.Name == this.MonthsValue.Name && int.TryParse(textBox.Text, out monthValue))
            {
                if (monthValue > 12)
                {
                    monthValue = 12;
                    this.UpdateDateValueText(textBox, monthValue.ToString("D"));
                }
                
                if (monthValue < 1)
                {
                    monthValue = 1;
                    this.UpdateDateValueText(textBox, monthValue.ToString("D"));
                }

                this.CorrectDayValue(yearValue, monthValue, daysValue);
            }

            if (textBox.Name == this.DaysValue.Name && int.TryParse(textBox.Text, out daysValue))
            {
                if (daysValue > DateTime.DaysInMonth(yearValue, monthValue))
                {
                    daysValue = DateTime.DaysInMonth(yearValue, monthValue);
                    this.UpdateDateValueText(textBox, daysValue.ToString("D"));
                }

                if (daysValue < 1)
                {
                    daysValue = 1;
                    this.UpdateDateValueText(textBox, daysValue.ToString("D"));
                }
            }

            if (textBox.Name == this.HoursValue.Name && int.TryParse(textBox.Text, out hoursValue))
            {
                // Hours outside 1..12, including 0, reset to 12.
                if (hoursValue > 12 || hoursValue <= 0)
                {
                    hoursValue = 12;
                    this.UpdateDateValueText(textBox, hoursValue.ToString("D"));
                }
            }

            if (textBox.Name == this.MinutesValue.Name && int.TryParse(textBox.Text, out minuteValue))
            {
                if (minuteValue > 59 || minuteValue < 0)
                {
                    minuteValue = 59;
                    this.UpdateDateValueText(textBox, minuteValue.ToString("D2"));
                }
            }
        }

        /// <summary>
        /// Updates the date value text.
        /// </summary>
        /// <param name="textBox">The date text box.</param>
        /// <param name="defaultValue">The default value.</param>
        private void UpdateDateValueText(TextBox textBox, string defaultValue)
        {
            // Skipping an unchanged value avoids re-raising TextChanged and losing the caret
            // position.
            if (textBox.Text == defaultValue)
            {
                return;
            }

            textBox.Text = defaultValue;
            // Pushes a corrected value to any binding on Text, which a programmatic set would not
            // do in LostFocus update mode.
            BindingExpression expression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
            if (expression != null)
            {
                expression.UpdateSource();
            }

            textBox.SelectAll();
        }
    }
}
