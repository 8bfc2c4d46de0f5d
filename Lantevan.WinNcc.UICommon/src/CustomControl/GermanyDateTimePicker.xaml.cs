using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    /// <summary>
    /// Элемент управления для представления даты и времени в международном формате. 
    /// </summary>
    public partial class GermanyDateTimePicker
    {
        /// <summary>
        /// Модель данных для выбранной даты и времени. 
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof (DateTime),
            typeof (GermanyDateTimePicker), new FrameworkPropertyMetadata(DateTime.Now, OnValueChanged));

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="GermanyDateTimePicker"/>.
        /// </summary>
        public GermanyDateTimePicker()
        {
            InitializeComponent();
            
            // Registered with handledEventsToo set to true, so clicks already handled by other
            // elements still arrive. The handler is attached to the host window while loaded.
            var mouseDownHandler = new MouseButtonEventHandler(this.OnMouseDownEvent);
            Window hostWindow = null;
            this.Loaded += (s, a) =>
            {
                if (hostWindow != null)
                {
                    hostWindow.RemoveHandler(MouseDownEvent, mouseDownHandler);
                }
                hostWindow = Window.GetWindow(this);
                if (hostWindow != null)
                {
                    hostWindow.AddHandler(MouseDownEvent, mouseDownHandler, true);
                }
            };
            this.Unloaded += (s, a) =>
            {
                if (hostWindow != null)
                {
                    hostWindow.RemoveHandler(MouseDownEvent, mouseDownHandler);
                    hostWindow = null;
                }
            };
        }

        /// <summary>
        /// Выбранная дата и время. 
        /// </summary>
        public DateTime Value
        {
            get { return (DateTime) this.GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Скорректировать значение дня по количеству дней в месяце. 
        /// </summary>
        /// <param name="year">Год. </param>
        /// <param name="month">Месяц. </param>
        /// <param name="day">День. </param>
        private void CorrectDayValue(int year, int month, int day)
        {
            // A day past the end of the month is clamped to the last day, for example 31 in April
            // becomes 30.
            if (day > DateTime.DaysInMonth(year, month))
            {
                day = DateTime.DaysInMonth(year, month);
                this.UpdateDateValueText(this.DaysValue, day.ToString("D"));
            }
        }

        /// <summary>
        /// Получить корректное значение часа. 
        /// </summary>
        /// <param name="hours">Значение часа. </param>
        /// <param name="tt">Флаг дня/вечера. </param>
        private int GetHours(string hours, string tt)
        {
            // Parsing a time text turns a 12-hour value and its designator into a 0–23 hour. For
            // example, "12:01 AM" gives 0 and "1:01 PM" gives 13.
            return DateTime.Parse(string.Format("{0}:01 {1}", hours, tt), CultureInfo.InvariantCulture).Hour;
        }

        /// <summary>
        /// Обработчик события изменения значения свойства <see cref="Value"/>. 
        /// </summary>
        /// <param name="d">Элемент управления. </param>
        /// <param name="e">Параметры для обработки события. </param>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as GermanyDateTimePicker;
            if (control == null || e.NewValue == null || e.NewValue == e.OldValue)
            {
                return;
            }

            DateTime date;
            if (DateTime.TryParse(e.NewValue.ToString(), out date))
            {
                control.YearsValue.Text = date.Year.ToString("D4");
                control.MonthsValue.Text = date.Month.ToString("D");
                control.DaysValue.Text = date.Day.ToString("D");

                // Hours are shown in 12-hour form: 13 shows as 1, 0 as 12, and 12 stays 12.
                if (date.Hour > 12)
                {
                    control.HoursValue.Text = (date.Hour - 12).ToString("D");
                }
                else if (date.Hour == 0)
                {
                    control.HoursValue.Text = "12";
                }
                else
                {
                    control.HoursValue.Text = date.Hour.ToString("D");
                }

                control.MinutesValue.Text = date.Minute.ToString("D2");
                control.TTValue.Text = date.ToString("tt", CultureInfo.InvariantCulture);

                // Keeps the drop-down calendar showing the same date as the fields.
                control.calendar.SelectedDate = date;
                control.calendar.DisplayDate = date;
            }
        }

        /// <summary>
        /// Обработчик события изменения выбранной даты в календаре. 
        /// </summary>
        /// <param name="sender">Календарь. </param>
        /// <param name="e">Параметры обработки события. </param>
        private void OnCalendarSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            var calendar = sender as System.Windows.Controls.Calendar;
            if (calendar == null || e.AddedItems.Count == 0)
            {
                return;
            }

            // Only the first added date is used. The time of day is kept from the current Value
            // and the seconds are set to zero.
            var date = (DateTime) e.AddedItems[0];
            DateTime oldDate = this.Value;
            this.Value = new DateTime(date.Year, date.Month, date.Day, oldDate.Hour, oldDate.Minute, 0);

            this.popUp.IsOpen = false;
        }

        /// <summary>
        /// Обработчик события нажатия кнопки мыши. 
        /// </summary>
        /// <param name="sender">Окно. </param>
        /// <param name="e">Параметры обработки события. </param>
        private void OnMouseDownEvent(object sender, MouseButtonEventArgs e)
        {
            // Clicking the icon toggles the drop-down. Any other click whose position, taken
            // relative to the calendar, misses the calendar closes it.
            if (e.OriginalSource == calendarImage)
            {
                popUp.IsOpen = !popUp.IsOpen;
            }
            else
            {
                var relativeTo = e.OriginalSource as UIElement;
                if (relativeTo != null)
                {
                    Point point = e.GetPosition(this.calendar);
                    HitTestResult result = VisualTreeHelper.HitTest(this.calendar, point);
                    if (result == null)
                    {
                        popUp.IsOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Обработчик события закрытия выпадающего календаря. 
        /// </summary>
        /// <param name="sender">Календарь. </param>
        /// <param name="e">Параметры обработки события. </param>
        private void OnPopUpClosed(object sender, EventArgs e)
        {
            // Capture is released only while the popup still holds it.
            if (Mouse.Captured == popUp)
            {
                Mouse.Capture(this.calendar, CaptureMode.None);
            }
        }

        /// <summary>
        /// Обработчик события открытия выпадающего календаря. 
        /// </summary>
        /// <param name="sender">Календарь. </param>
        /// <param name="e">Параметры обработки события. </param>
        private void OnPopUpOpened(object sender, EventArgs e)
        {
            // SubTree capture sends mouse input to the calendar and its children while the
            // drop-down is open.
            Mouse.Capture(this.calendar, CaptureMode.SubTree);
        }        

        /// <summary>
        /// Обработчик события нажатия клавиши навигации.
        /// </summary>
        /// <param name="sender">Текстовый блок. </param>
        /// <param name="e">Параметры обработки события. </param>
        private void OnPreviewTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            int caretIndex = textBox.CaretIndex;
            // Right arrow at the end of the text moves to the next field, except in the last
            // field, TTValue.
            if (e.Key == Key.Right)
            {
                if (textBox.Name != TTValue.Name && caretIndex >= 
                                                    textBox.Text.Length)
                {
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Left)
            {
                if (textBox.Name != MonthsValue.Name && caretIndex == 0 
                                                     || textBox.Text.Length == 0)
                {
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Space)
            {
                // Space is blocked, so no blank can enter the fields.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Обработчик события изменения содержимого текстового блока. 
        /// </summary>
        /// <param name="sender">Текстовый блок. </param>
        /// <param name="e">Параметры обработки события. </param>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (Equals(sender as TextBox, this.TTValue))
            {
                // The designator field accepts only the letters a, m and p, in either case.
                e.Handled = !Regex.IsMatch(e.Text, "[amp]", RegexOptions.IgnoreCase);
            }
            else 
            {
                // All other fields accept digits only.
                e.Handled = !Regex.IsMatch(e.Text, "^\\d+$");
            }
        }

        /// <summary>
        /// Обработчик события фокуса на текстовом блоке. 
        /// </summary>
        /// <param name="sender">Текстовый блок. </param>
        /// <param name="e">Параметры обработки события. </param>
        private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            // Selecting everything on focus lets the first keystroke replace the whole field.
            textBox.SelectAll();
        }

        /// <summary>
        /// Обработчик события потери фокуса на текстовом блоке. 
        /// </summary>
        /// <param name="sender">Текстовый блок. </param>
        /// <param name="e">Параметры обработки события. </param>
        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The designator is normalised: text starting with "a" becomes AM, and anything
                // else, including empty text, becomes PM.
                this.TTValue.Text = this.TTValue.Text.StartsWith("a", StringComparison.OrdinalIgnoreCase) ? "AM" : "PM";
                // Every time a field loses focus, Value is rebuilt from all fields. Any parse or
                // range failure resets it to the current time.
                this.Value = new DateTime(int.Parse(this.YearsValue.Text), int.Parse(this.MonthsValue.Text),
                                    int.Parse(this.DaysValue.Text), this.GetHours(this.HoursValue.Text,
                                                                              this.TTValue.Text),
                                    int.Parse(this.MinutesValue.Text), 0);
            }
            catch (Exception)
            {
                this.Value = DateTime.Now;
            }
        }

        /// <summary>
        /// Обработчик события вставки из буфера обмена на текстовом блоке. 
        /// </summary>
        /// <param name="sender">Текстовый блок. </param>
        /// <param name="e">Параметры обработки события. </param>
        private void OnTextBoxPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Paste)
            {
                var textBox = sender as TextBox;
                // Paste is allowed only when the clipboard holds 1 to MaxLength digits, for
                // example ^\d{1,4}$ in the year field. This also blocks pasting letters into
                // TTValue.
                e.Handled = textBox == null ||
                            !Regex.IsMatch(Clipboard.GetText(), "^\\d{1," + textBox.MaxLength + "}$");
            }
        }

        /// <summary>
        /// Обработчик события изменения содержимого текстового блока. 
        /// </summary>
        /// <param name="sender">Текстовый блок. </param>
        /// <param name="e">Параметры обработки события. </param>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Checks run only once a field is full, so partial entries such as "1" are not clamped
            // while the user is still typing.
            if (textBox == null || textBox.Text.Length < textBox.MaxLength)
            {
                return;
            }

            // Fields other than the edited one take their part from the current Value, so the day
            // check uses the committed year and month.
            int minute = this.Value.Minute;
            int hour = this.Value.Hour;
            int day = this.Value.Day;
            int month = this.Value.Month;
            int year = this.Value.Year;

            if (textBox.Name == this.YearsValue.Name && int.TryParse(textBox.Text, out year))
            {
                // Years below 1753 are raised to 1753.
                if (year < 1753)
                {
                    year = 1753;
                    this.UpdateDateValueText(textBox, year.ToString("D4"));
                                }
                else if (year > 9999)
                {
                    year = DateTime.Now.Year;
                    this.UpdateDateValueText(textBox, year.ToString("D4"));
            }

                // A new year or month can shorten the month. For example, day 29 in February
                // becomes 28 when the year changes to 2023.
                this.CorrectDayValue(year, month, day);
            }

            if (textBox.Name == this.MonthsValue.Name && int.TryParse(textBox.Text, out month))
            {
                if (month > 12)
                {
                    month = 12;
                    this.UpdateDateValueText(textBox, month.ToString("D"));
                }

                if (month < 1)
                {
                    month = 1;
                    this.UpdateDateValueText(textBox, month.ToString("D"));
                }

                this.CorrectDayValue(year, month, day);
            }

            if (textBox.Name == this.DaysValue.Name && int.TryParse(textBox.Text, out day))
            {
                if (day > DateTime.DaysInMonth(year, month))
                {
                    day = DateTime.DaysInMonth(year, month);
                    this.UpdateDateValueText(textBox, day.ToString("D"));
                }

                if (day < 1)
                {
                    day = 1;
                    this.UpdateDateValueText(textBox, day.ToString("D"));
                }
            }

            if (textBox.Name == this.HoursValue.Name && int.TryParse(textBox.Text, out hour))
            {
                // An hour outside 1–12 becomes 12, so "00" and "13" both become "12".
                if (hour > 12 || hour <= 0)
                {
                    hour = 12;
                    this.UpdateDateValueText(textBox, hour.ToString("D"));
                }
            }

            if (textBox.Name == this.MinutesValue.Name && int.TryParse(textBox.Text, out minute))
            {
                // Minutes above 59 are clamped, so "75" becomes "59".
                if (minute > 59 || minute < 0)
                {
                    minute = 59;
                    this.UpdateDateValueText(textBox, minute.ToString("D2"));
                }
            }
        }

        /// <summary>
        /// Обновить содержимое текстового блока на дефолтное значение. 
        /// </summary>
        /// <param name="textBox">Текстовый блок. </param>
        /// <param name="defaultValue">Дефолтное значение. </param>
        private void UpdateDateValueText(TextBox textBox, string defaultValue)
        {
            // When the text already matches, nothing is reassigned, selected or pushed to the
            // source.
            if (textBox.Text == defaultValue)
            {
                return;
            }

            textBox.Text = defaultValue;
            // Pushes the corrected text to the binding source on Text right away, instead of
            // waiting for the binding's own trigger.
            BindingExpression bindingExpression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
            if (bindingExpression != null)
            {
                bindingExpression.UpdateSource();
            }

            textBox.SelectAll();
        }
    }
}
