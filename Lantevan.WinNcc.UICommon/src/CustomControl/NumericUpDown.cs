/*
 * A spin-box control keeps an optional decimal Value inside Minimum and Maximum, rounded to
 * DecimalPlaces. Up and Down keys and the increase and decrease commands step Value by Change.
 * Typing goes through the template's "TextBox" part, whose text is checked in OnTextChanged and
 * pulled back into range when out of bounds. Coerce callbacks keep Change, Minimum, Maximum and
 * Value consistent, and the property-changed callbacks re-run them whenever a property they depend
 * on changes. The private isValueChanged flag, set on user edits, together with CheckInitialValue
 * decides whether CoerceValue enforces Maximum.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Lantevan.WinNcc.UICommon.Converters;
using Lantevan.WinNcc.Core;
using System.Windows.Data;


namespace Lantevan.WinNcc.UICommon.CustomControl
{
    /// <summary>
    /// Represents a control that can be used to display a numeric upDown control.
    /// </summary>
    public class NumericUpDown : Control
    {
        /// <summary>
        /// Name of the template part looked up in OnApplyTemplate; a template without a TextBox of
        /// this name gets no digit filter, automation id or text handling.
        /// </summary>
        private const string ElementTextName = "TextBox";

        /// <summary>
        /// When true, ExceedBounds always returns false, so typed text is never rewritten to fit
        /// Minimum and Maximum.
        /// </summary>
        public static readonly DependencyProperty AllowInfiniteProperty =
            DependencyProperty.Register("AllowInfinite", typeof(bool), typeof(NumericUpDown), 
                                       new FrameworkPropertyMetadata(false));

        /// <summary>
        /// When true, a typed value of exactly 1 skips the rewrite to bounds; with Minimum 2,
        /// typing "1" is left as it is.
        /// </summary>
        public static readonly DependencyProperty AllowOneProperty =
            DependencyProperty.Register("AllowOne", typeof(bool), typeof(NumericUpDown), 
                                       new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Setting a non-null path binds Value to that path on the data context; see
        /// OnBindingPathChanged.
        /// </summary>
        public static readonly DependencyProperty BindingPathProperty =
            DependencyProperty.Register("BindingPath", typeof(string), typeof(NumericUpDown), 
                                       new FrameworkPropertyMetadata(null, OnBindingPathChanged));
        
        /// <summary>
        /// Step size for the increase and decrease commands; ValidateChange rejects zero or
        /// negative, and CoerceChange rounds it up to DecimalPlaces.
        /// </summary>
        public static readonly DependencyProperty ChangeProperty =
            DependencyProperty.Register("Change", typeof(decimal), typeof(NumericUpDown), 
                                        new FrameworkPropertyMetadata(DefaultChange, null, CoerceChange), ValidateChange);

        /// <summary>
        /// Defaults to true, which keeps СheckForValueChanged false and so leaves Maximum
        /// unenforced in CoerceValue.
        /// </summary>
        public static readonly DependencyProperty CheckInitialValueProperty =
            DependencyProperty.Register("CheckInitialValue", typeof(bool), typeof(NumericUpDown), 
                                       new FrameworkPropertyMetadata(true, null));
                   
        /// <summary>
        /// Must be zero or more per ValidateDecimalPlaces; a change re-coerces Change, Minimum,
        /// Maximum and Value.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.Register("DecimalPlaces", typeof(int), typeof(NumericUpDown), 
                                        new FrameworkPropertyMetadata(DefaultDecimalPlaces, OnDecimalPlacesChanged), ValidateDecimalPlaces);

        /// <summary>
        /// Coerced to be at least Minimum and rounded to DecimalPlaces; a change re-coerces Value.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(decimal), typeof(NumericUpDown), 
                                        new FrameworkPropertyMetadata(DefaultMaxValue, OnMaximumChanged, CoerceMaximum));
        
        /// <summary>
        /// Rounded to DecimalPlaces only; a change re-coerces Maximum and then Value.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(decimal), typeof(NumericUpDown), 
                                        new FrameworkPropertyMetadata(DefaultMinValue, OnMinimumChanged, CoerceMinimum));
        
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(NumericUpDown), 
                                       new FrameworkPropertyMetadata(System.Windows.TextAlignment.Right));
        
        
        /// <summary>
        /// Bubbling event carrying old and new Value, raised from the Value property-changed
        /// callback.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged",
                                       RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<decimal?>), typeof(NumericUpDown));

        /// <summary>
        /// Nullable so InfiniteCommand can clear it; defaults to 0.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal?), typeof(NumericUpDown), 
                                        new FrameworkPropertyMetadata(DefaultValue, OnValueChanged, CoerceValue));
        
        
        /// <summary>
        /// Occurs when the current ConstraintValue has changed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<decimal?> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
        
        
        private const decimal DefaultChange = 1;
        private const int DefaultDecimalPlaces = 0;
        /// <summary>
        /// Created once in the static constructor and shared by every instance; the class command
        /// bindings route them to the control that receives them.
        /// </summary>
        private static RoutedCommand decreaseCommand;
        private static RoutedCommand increaseCommand;
        private static RoutedCommand infiniteCommand;
        private const decimal DefaultMaxValue = 100;
        private const decimal DefaultMinValue = 0;
        
        private const decimal DefaultValue = 0;
        
        /// <summary>
        /// Gets the command that can be used to decrease the ConstraintValue.
        /// </summary>
        public static RoutedCommand DecreaseCommand
        {
            get { return decreaseCommand; }
        }
        
        /// <summary>
        /// Gets the command that can be used to increase the ConstraintValue.
        /// </summary>
        public static RoutedCommand IncreaseCommand
        {
            get { return increaseCommand; }
        }
        
        /// <summary>
        /// Gets the command that can be used to set null the ConstraintValue.
        /// </summary>
        public static RoutedCommand InfiniteCommand
        {
            get { return infiniteCommand; }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether to allow setting infinite.
        /// </summary>
        public bool AllowInfinite
        {
            get { return (bool)GetValue(AllowInfiniteProperty); }
            set { SetValue(AllowInfiniteProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets a flag indicating whether to allow setting ConstraintValue to one.
        /// </summary>
        public bool AllowOne
        {
            get { return (bool)GetValue(AllowOneProperty); }
            set { SetValue(AllowOneProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets ConstraintValue binding path.
        /// </summary>
        public string BindingPath
        {
            get { return (string)GetValue(BindingPathProperty); }
            set { SetValue(BindingPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Change property.
        /// </summary>
        public decimal Change
        {
            get { return (decimal)GetValue(ChangeProperty); }
            set { SetValue(ChangeProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the CheckInitialValue property.
        /// </summary>
        public bool CheckInitialValue
        {
            get { return (bool)GetValue(CheckInitialValueProperty); }
            set { SetValue(CheckInitialValueProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the DecimalPlaces property.
        /// </summary>
        public int DecimalPlaces
        {
            get { return (int)GetValue(DecimalPlacesProperty); }
            set { SetValue(DecimalPlacesProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the Maximum amount
        /// </summary>
        public decimal Maximum
        {
            get { return (decimal)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the Minimum amount.
        /// </summary>
        public decimal Minimum
        {
            get { return (decimal)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the TextAlignment property.
        /// </summary>
        public string TextAlignment
        {
            get { return ((System.Windows.TextAlignment)GetValue(TextAlignmentProperty)).ToString(); }
            set
            {
                // Enum.Parse with no ignore-case flag, so the name must match a TextAlignment
                // member exactly, e.g. "Right"; any other string throws.
                SetValue(TextAlignmentProperty, (System.Windows.TextAlignment)Enum.Parse(typeof(System.Windows.TextAlignment), value));
            }
        }

        /// <summary>
        /// Gets or sets the Value (between Minimum and Maximum).
        /// </summary>
        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
        
        /// <summary>
        /// Gets CheckInitialValue and isValueChanged properties.
        /// </summary>
        public bool СheckForValueChanged
        {
            // True only when CheckInitialValue is false and the user has changed the value through
            // a command or a text rewrite.
            get { return !CheckInitialValue && isValueChanged; }
        }
        
        /// <summary>
        /// Set by the three command handlers and by the bounds rewrite in OnTextChanged; nothing in
        /// this class resets it.
        /// </summary>
        private bool isValueChanged;

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // add automation id to the text box in the control style
            if (GetTemplateChild(NumericUpDown.ElementTextName) as TextBox is TextBox textBox)
            {
                // The inner text box takes the control's own automation id, so UI automation finds
                // the editable part under the same id.
                AutomationProperties.SetAutomationId(textBox, AutomationProperties.GetAutomationId(this));

                // Every text change, including rewrites made by OnTextChanged itself, goes through
                // range checking.
                textBox.TextChanged += this.OnTextChanged;

                textBox.PreviewTextInput += (sender, args) =>
                {
                    // Marks typed input handled, so it is dropped, when it contains any character
                    // outside 0-9; a minus sign or decimal separator cannot be typed.
                    Regex regex = new Regex("[^0-9]+");
                    args.Handled = regex.IsMatch((args.Text));
                };
            }
        }
        
        /// <summary>
        /// Decreases the current ConstraintValue by the specified amount.
        /// </summary>
        protected virtual void OnDecrease()
        {

            // With no value, a decrease starts at Maximum rather than stepping.
            if (Value == null)
            {
                Value = Maximum;
                return;
            }
            
            decimal newValue = Value.Value - Change;
            // Clamped on both sides: Value 3, Change 5, Minimum 0 gives -2, stored as 0.
            Value = Math.Max(Minimum, Math.Min(Maximum, newValue));
        }
        
        /// <summary>
        /// Increases the current ConstraintValue by the specified amount.
        /// </summary>
        protected virtual void OnIncrease()
        {

            // With no value, an increase also starts at Maximum.
            if (Value == null)
            {
                Value = Maximum;
                return;
            }

            decimal newValue = Value.Value + Change;
            Value = Math.Max(Minimum, Math.Min(Maximum, newValue));
        }
        
        /// <summary>
        /// Called whenever the Value (between Minimum and Maximum) is changed.
        /// </summary>
        /// <param name="args">The event data for the RoutedPropertyChangedEvent routed event.</param>
        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<decimal?> args)
        {
            // Only path that raises ValueChanged; an override must call the base method or the
            // event is lost.
            RaiseEvent(args);
        }

        private static object CoerceChange(DependencyObject element, object value)
        {
            decimal change = (decimal)value;

            NumericUpDown upDown = (NumericUpDown)element;
            // Rounding to DecimalPlaces must not shrink the step below the request; if it rounds
            // down, the step is raised by one unit of the last place. Change 0.4 with 0 places rounds
            // to 0, so 1 is used instead.
            decimal rounded = decimal.Round(change, upDown.DecimalPlaces);
            if (rounded < change)
            {
                rounded += SmallestForDecimalPlaces(upDown.DecimalPlaces);
            }

            return rounded;
        }
        
        /// <summary>
        /// Coerces the maximum value.
        /// </summary>
        /// <returns>The value to set.</returns>
        private static object CoerceMaximum(DependencyObject element, object value)
        {
            NumericUpDown upDown = ((NumericUpDown)element);
            decimal max = (decimal)value;
            // Maximum 5 with Minimum 10 is stored as 10, so Maximum is never below Minimum.
            return decimal.Round(Math.Max(max, upDown.Minimum), upDown.DecimalPlaces);
        }
        
        /// <summary>
        /// Coerces the minimum value.
        /// </summary>
        /// <returns>The value to set.</returns>
        private static object CoerceMinimum(DependencyObject element, object value)
        {
            decimal min = (decimal)value;

            NumericUpDown upDown = (NumericUpDown)element;
            // Maximum is not consulted here; OnMinimumChanged re-coerces Maximum afterwards to
            // restore Minimum <= Maximum.
            return decimal.Round(min, upDown.DecimalPlaces);
        }
        
        ///  <summary>
        ///  Coerces the  value .
        ///  </summary>
        /// <returns>The value to set.</returns>
        private static object CoerceValue(DependencyObject element, object value)
        {
            if (value == null)
            {
                // Null passes through unchanged, so InfiniteCommand and a null binding source keep
                // the value empty.
                return null;
            }
            
            decimal newValue = (decimal)value;
            NumericUpDown upDown = (NumericUpDown)element;

            // The upper bound is Maximum only once СheckForValueChanged is true; otherwise it is
            // Int32.MaxValue. With Minimum 0 and Maximum 100, 150 stays 150 by default but becomes
            // 100 after a user edit when CheckInitialValue is false; -5 always becomes 0.
            newValue = Math.Max(upDown.Minimum, Math.Min(upDown.СheckForValueChanged ? upDown.Maximum : Int32.MaxValue, newValue));
            
            // decimal.Round uses banker's rounding by default: with 0 places 2.5 becomes 2 and 3.5
            // becomes 4.
            var roundrValue = decimal.Round(newValue, upDown.DecimalPlaces);
            newValue = roundrValue;
            
            return newValue;
        }
        
        /// <summary>
        /// Runs once before the first instance is created: it registers the commands, the mouse
        /// handler and the default style key.
        /// </summary>
        static NumericUpDown()
        {
            InitializeCommands();
            // The final true also delivers events already handled by children, so a click on an
            // inner button still reaches OnMouseLeftButtonDown.
            EventManager.RegisterClassHandler(typeof(NumericUpDown), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);

            // Points the default style lookup at this type, so the control's look comes from a
            // theme style keyed by NumericUpDown.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(NumericUpDown),
                new FrameworkPropertyMetadata(typeof(NumericUpDown)));
            
            
        }
        
        private static void InitializeCommands()
        {
            increaseCommand = new RoutedCommand("IncreaseCommand", typeof(NumericUpDown));
            CommandManager.RegisterClassCommandBinding(typeof(NumericUpDown), new CommandBinding(increaseCommand, OnIncreaseCommand));
            // Up and Down arrows work while keyboard focus is inside the control.
            CommandManager.RegisterClassInputBinding(typeof(NumericUpDown), new InputBinding(increaseCommand, new KeyGesture(Key.Up)));

            decreaseCommand = new RoutedCommand("DecreaseCommand", typeof(NumericUpDown));
            CommandManager.RegisterClassCommandBinding(typeof(NumericUpDown), new CommandBinding(decreaseCommand, OnDecreaseCommand));
            CommandManager.RegisterClassInputBinding(typeof(NumericUpDown), new InputBinding(decreaseCommand, new KeyGesture(Key.Down)));

            infiniteCommand = new RoutedCommand("InfiniteCommand", typeof(NumericUpDown));
            // No key gesture; InfiniteCommand runs only when invoked explicitly.
            CommandManager.RegisterClassCommandBinding(typeof(NumericUpDown), new CommandBinding(infiniteCommand, OnInfiniteCommand));
        }

        private static void OnBindingPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a new non-null path creates a binding; setting BindingPath to null leaves the
            // existing binding in place.
            if (e.NewValue != e.OldValue && e.NewValue != null)
            {
                // Two-way with PropertyChanged trigger, so each coerced Value is written straight
                // back to the source through DecimalToIntConverter.
                var myBinding = new Binding(e.NewValue.ToString())
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    ValidatesOnDataErrors = true,
                    ValidatesOnExceptions = true,
                    Converter = new DecimalToIntConverter()
                };
                ((NumericUpDown)d).SetBinding(ValueProperty, myBinding);
            }
        }
        
        private static void OnDecimalPlacesChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            NumericUpDown upDown = (NumericUpDown)element;
            // Change is rounded first, then Minimum before Maximum because CoerceMaximum reads
            // Minimum, and Value last so it is checked against the new bounds.
            upDown.CoerceValue(ChangeProperty);
            upDown.CoerceValue(MinimumProperty);
            upDown.CoerceValue(MaximumProperty);
            upDown.CoerceValue(ValueProperty);
        }

        private static void OnDecreaseCommand(
            object sender, ExecutedRoutedEventArgs e)
        {
            NumericUpDown upDown = sender as NumericUpDown;
            if (upDown != null)
            {
                // The flag is set before Value changes so that CoerceValue already sees
                // СheckForValueChanged and applies Maximum.
                upDown.isValueChanged = true;
                upDown.OnDecrease();
                upDown.Focus();
            }
        }
        
        private static void OnIncreaseCommand(
            object sender, ExecutedRoutedEventArgs e)
        {
            NumericUpDown upDown = sender as NumericUpDown;
            if (upDown != null)
            {
                upDown.isValueChanged = true;
                upDown.OnIncrease();
                upDown.Focus();
            }
        }
        
        private static void OnInfiniteCommand(
            object sender, ExecutedRoutedEventArgs e)
        {
            NumericUpDown upDown = sender as NumericUpDown;
            if (upDown != null)
            {
                upDown.isValueChanged = true;
                // CoerceValue returns null as it is, so the control holds no value until the next
                // step or edit.
                upDown.Value = null;
            }
        }
        
        private static void OnMaximumChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            // Re-coercing Value clamps it to the new Maximum when the upper bound is enforced.
            element.CoerceValue(ValueProperty);
        }

        private static void OnMinimumChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            // Maximum goes first so that Value is then coerced against the already corrected upper
            // bound.
            element.CoerceValue(MaximumProperty);
            element.CoerceValue(ValueProperty);
        }
        
        private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NumericUpDown upDown = (NumericUpDown)sender;
            if (!upDown.IsKeyboardFocusWithin)
            {
                // Only takes focus when it is outside the control; the event is marked handled
                // when focusing succeeds and stays handled if it already was.
                e.Handled = upDown.Focus() || e.Handled;
            }
        }

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericUpDown upDown = (NumericUpDown)obj;
            decimal? oldValue = (decimal?)args.OldValue;
            decimal? newValue = (decimal?)args.NewValue;
            // Wraps the property change as a routed ValueChanged event and passes it to the
            // overridable method.
            RoutedPropertyChangedEventArgs<decimal?> eventArgs =
                new RoutedPropertyChangedEventArgs<decimal?>(oldValue, newValue, ValueChangedEvent);
            upDown.OnValueChanged(eventArgs);
        }

        /// <summary>
        /// Returns one unit of the last decimal place: 0 gives 1, and 2 gives 0.01.
        /// </summary>
        private static decimal SmallestForDecimalPlaces(int decimalPlaces)
        {
            if (decimalPlaces < 0)
            {
                throw new ArgumentException("decimalPlaces");
            }

            decimal value = 1;

            for (int i = 0; i < decimalPlaces; i++)
            {
                value /= 10;
            }
            return value;
        }
        
        private static bool ValidateChange(object value)
        {
            decimal change = (decimal)value;
            // Zero or negative fails validation, so setting such a Change throws.
            return change > 0;
        }
        
        private static bool ValidateDecimalPlaces(object value)
        {
            int decimalPlaces = (int)value;
            // Negative place counts fail validation and are never stored.
            return decimalPlaces >= 0;
        }
        
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                // Unparsable or empty text leaves value at 0, which is then checked like a typed
                // 0.
                decimal.TryParse(textBox.Text, out var value);
                var caretIndex = textBox.CaretIndex;

                // Out-of-range text is rewritten unless AllowOne exempts a 1. Example: Minimum 0,
                // Maximum 100, text "150" becomes "100"; empty text parses to 0, and because its
                // length differs from "0", it becomes "0".
                if (ExceedBounds(value, textBox.Text) && !ShoudIgnoreBoundsForValue(value))
                {
                    var newValue = Math.Max(Minimum, Math.Min(Maximum, value));
                    // Setting Text raises TextChanged again; the rewritten text is then in range
                    // and goes to the else branch.
                    textBox.Text = decimal.Round(newValue, DecimalPlaces).ToString();
                    isValueChanged = true;
                }
                else
                {
                    // Pushes the text to its binding source only if the template binds
                    // TextBox.Text; without a binding nothing is written back.
                    var expression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
                    if (expression != null)
                    {
                        expression.UpdateSource();
                        // UpdateSource can replace the text with the coerced value, so the caret
                        // is put back where the user left it.
                        textBox.CaretIndex = caretIndex;
                    }
                }
            }
        }
        
        private bool ShoudIgnoreBoundsForValue(decimal value)
        {
            return AllowOne && value == 1;
        }
        
        private bool ExceedBounds(decimal value, string stringValue)
        {
            if (AllowInfinite)
            {
                return false;
            }

            // A value equal to a bound but written with a different length also counts: with
            // Maximum 100, "0100" parses to 100 but has length 4, not 3, so the text is rewritten
            // to "100".
            return value > Maximum || value < Minimum
                   || value == Maximum && stringValue.Length != Maximum.ToString().Length
                   || value == Minimum && stringValue.Length != Minimum.ToString().Length;
        }
    }
}
