using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Lantevan.WinNcc.UICommon.Converters;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    /// <summary>
    /// Checkbox для отображения в ячейке таблицы журнала событий со значениями boolean и int.
    /// </summary>
    public class BooleanCellContent : CheckBox
    {
        /// <summary>
        /// Свойство определяющие строку привязки для ячейки.
        /// </summary>
        public static readonly DependencyProperty BindingPathProperty =
            DependencyProperty.Register("BindingPath", typeof(String), typeof(BooleanCellContent), new PropertyMetadata(null, OnBindingPathChanged));

        /// <summary>
        /// Свойство определяющее режим привязки для ячейки.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(BindingMode), typeof(BooleanCellContent));

        /// <summary>
        /// Путь привязки данных для ячейки.
        /// </summary>
        public String BindingPath
        {
            get { return (String)this.GetValue(BindingPathProperty); }
            set { this.SetValue(BindingPathProperty, value); }
        }

        /// <summary>
        /// Режим привязки для ячейки.
        /// </summary>
        public BindingMode Mode
        {
            get { return (BindingMode)this.GetValue(ModeProperty); }
            set { this.SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Обработчик изменения свойства строки привязки для ячейки.
        /// </summary>
        /// <param name="d">Зависимый объект, свойство которого было изменено.</param>
        /// <param name="e">Параметры свойства, которое было изменено.</param>
        private static void OnBindingPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The binding is built only when the path is set. Mode and DataContext are read at
            // that moment, so Mode has to be set first, and later changes to either have no effect
            // on the binding.
            if (e.NewValue == e.OldValue || e.NewValue == null)
                return;

            var booleanCellContent = d as BooleanCellContent;
            if (booleanCellContent == null)
                return;
            
            var bindingString = e.NewValue.ToString();
            var converter = new IntToBooleanConverter();

            // PropertyChanged writes to the source on every toggle, and data errors and exceptions
            // are reported as validation errors.
            booleanCellContent.SetBinding(ToggleButton.IsCheckedProperty, new Binding(bindingString)
            {
                Mode = booleanCellContent.Mode,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                ValidatesOnDataErrors = true,
                ValidatesOnExceptions = true,
                Converter = converter,
                ConverterParameter = new Tuple<String, Object>(bindingString, booleanCellContent.DataContext)
            });
        }
    }
}
