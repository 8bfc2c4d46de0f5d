/*
 * Edits an IPv4-style address as four text boxes kept in step with the string dependency property
 * Value. A new Value is split on dots and written into the boxes with their TextChanged handlers
 * detached. Any edit in a box rebuilds Value by joining the four texts with dots. Separators,
 * arrow keys and Backspace move focus between boxes, and leaving a box clamps its number into
 * 0–255.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    /// <summary>
    /// Interaction logic for IPAddressControl.xaml
    /// </summary>
    public partial class IPAddressControl : UserControl
    {
        /// <summary>
        /// Two-way by default, so a plain binding receives the text rebuilt from the boxes.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(IPAddressControl),
                                        new FrameworkPropertyMetadata(string.Empty,
                                                                      FrameworkPropertyMetadataOptions
                                                                          .BindsTwoWayByDefault,
                                                                      OnValueChanged));

        public IPAddressControl()
        {
            InitializeComponent();
            Loaded += IPAddressControl_Loaded;
            Unloaded += IPAddressControl_Unloaded;
        }

        public string Value
        {
            get { return (string) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }


        private static void OnValueChanged(DependencyObject d,
                                           DependencyPropertyChangedEventArgs e)
        {
            // Both values are typed object, so this is a reference comparison.
            if (e.NewValue == e.OldValue) return;
            if (e.NewValue == null)
            {
                SetValues(d, string.Empty, string.Empty, string.Empty, string.Empty);
                return;
            }

            // Missing parts are padded with empty strings and parts past the fourth are ignored,
            // so "10.0" fills the boxes with "10", "0", "" and "".
            var parts = e.NewValue.ToString().Split('.').ToList();
            for (var i = parts.Count; i < 4; i++)
                parts.Add(string.Empty);
            SetValues(d, parts[0], parts[1], parts[2], parts[3]);
        }


        private static void SetValues(DependencyObject d, string first, string second, string third, string fourth)
        {
            var control = d as IPAddressControl;
            if (control == null) return;
            // Detaching first stops these Text writes from raising BoxTextChanged, which would
            // call UpdateValue and set Value again while it is being applied.
            UnsubscribeChanged(control);
            control.boxPart_1.Text = first;
            control.boxPart_2.Text = second;
            control.boxPart_3.Text = third;
            control.boxPart_4.Text = fourth;
            // This also attaches the handlers when Value is set before the control has loaded.
            SubscribeChanged(control);
        }


        private static void SubscribeChanged(IPAddressControl control)
        {
            control.boxPart_1.TextChanged += control.BoxTextChanged;
            control.boxPart_2.TextChanged += control.BoxTextChanged;
            control.boxPart_3.TextChanged += control.BoxTextChanged;
            control.boxPart_4.TextChanged += control.BoxTextChanged;
        }


        /// <summary>
        /// Removing a handler that is not attached does nothing, so calling this before
        /// SubscribeChanged leaves at most one handler per box.
        /// </summary>
        private static void UnsubscribeChanged(IPAddressControl control)
        {
            control.boxPart_1.TextChanged -= control.BoxTextChanged;
            control.boxPart_2.TextChanged -= control.BoxTextChanged;
            control.boxPart_3.TextChanged -= control.BoxTextChanged;
            control.boxPart_4.TextChanged -= control.BoxTextChanged;
        }

        private void AddressPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            OnPreviewTextInput(e);
        }

        private void BoxGotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as PatternTextBox;
            // Selecting the whole number lets the next keystroke replace it.
            if (!string.IsNullOrEmpty(textBox.Text)) textBox.SelectAll();
        }

        /// <summary>
        /// Разделитель бокса нажат
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoxKeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as PatternTextBox;

            var caretIndex = box.CaretIndex;

            //переход на следующий бокс
            if (e.Key == Key.Space || e.Key == Key.Decimal)
            {
                // Space and the keypad Decimal key act as separators: an empty box becomes "0",
                // focus moves on, and Handled keeps the key from being typed.
                if (string.IsNullOrEmpty(box.Text)) box.Text = "0";
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }

            if (e.Key == Key.Right && caretIndex >= box.Text.Length)
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            // MoveFocus runs only when the caret is at the start or the box is empty, and the body
            // runs only if the move succeeded.
            if (e.Key == Key.Left && (caretIndex == 0 || box.Text.Length == 0) &&
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous)))
            {
                // Puts the caret at the end of the box that just gained focus.
                var focused = Keyboard.FocusedElement as TextBox;
                if (focused != null) focused.CaretIndex = focused.Text.Length;
                e.Handled = true;
            }

            //переход на предыдущий бокс
            if (e.Key == Key.Back && caretIndex == 0)
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
        }

        /// <summary>
        /// Устраняет лишние символы '0' в начале строки
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoxLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (!string.IsNullOrEmpty(textBox.Text))
            {
                // "007" becomes "7"; "000" trims to empty and is written back as "0".
                var result = textBox.Text.TrimStart('0');
                textBox.Text = string.IsNullOrEmpty(result) ? "0" : result;
                int part;
                // Numbers over 255 are clamped, so "300" becomes "255", and unparsable text
                // becomes "0"; an empty box is left empty.
                if (int.TryParse(textBox.Text, out part))
                {
                    if (part > 255)
                        textBox.Text = "255";
                    if (part < 0)
                    {
                        textBox.Text = "0";
                    }
                }

                else
                    textBox.Text = "0";
            }
        }

        private void BoxPreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = false;
            if (e.Command == ApplicationCommands.Paste)
            {
                // A numeric clipboard value from 1 to 254 marks the event handled and allows the
                // paste. Non-numeric clipboard text disables the paste.
                var str = Clipboard.GetText();
                int number;
                if (int.TryParse(str, out number))
                {
                    // Numbers outside 1 to 254, such as 0 or 300, leave the event unhandled, so
                    // the box's own paste handling decides.
                    if (number > 0 && number < 255)
                    {
                        e.CanExecute = true;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.CanExecute = false;
                    e.Handled = true;
                }
            }
        }

        private void BoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var box = sender as PatternTextBox;
            // A box that reaches its MaxLength hands focus on, so with a MaxLength of 3, typing
            // "192" jumps to the next box.
            if (box != null)
                if (box.Text.Length == box.MaxLength)
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            UpdateValue();
        }

        private void IPAddressControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsFocused)
            {
                boxPart_1.Focus();
            }

            // Unsubscribing first avoids a second set of handlers when Loaded fires again or
            // SetValues already attached them.
            UnsubscribeChanged(this);
            SubscribeChanged(this);
        }

        private void IPAddressControl_Unloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeChanged(this);
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void UpdateValue()
        {
            // Each part gets a trailing dot and all trailing dots are then trimmed, so "192",
            // "168", "", "" gives "192.168.." and then "192.168"; empty middle parts stay, as in
            // "10...1".
            var res = new[]
                {
                    boxPart_1.Text, boxPart_2.Text, boxPart_3.Text, boxPart_4.Text
                }.Aggregate(string.Empty, (current, part) => current + (part + "."));
            // Runs OnValueChanged, which writes the split parts back into the boxes with handlers
            // detached.
            Value = res.TrimEnd('.');
        }
    }
}
