namespace Lantevan.WinNcc.UICommon.CustomControl
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    ///     Кастомные контролы для UI шаблонов таблицы. Для использования в UI шаблонах.
    ///     Контрол для ячейки таблицы для редактирования.
    /// </summary>
    public class DefaultCellEditingContent : TextBox
    {
        /// <summary>
        ///     Определяет результирующая контрола редактируемой строки. DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty BindingPathProperty =
            DependencyProperty.Register("BindingPath", typeof (string), typeof (DefaultCellEditingContent),
                                        new PropertyMetadata(null, OnBindingPathChanged));

        /// <summary>
        ///     Получает или задает результирующая контрола редактируемой строки.
        /// </summary>
        public string BindingPath
        {
            get => (string) GetValue(BindingPathProperty);
            set => SetValue(BindingPathProperty, value);
        }

        /// <summary>
        ///     Обработчик изменения результирующей контрола редактируемой строки. Производит байндинг нужного представления.
        /// </summary>
        /// <param name="d">Контрол.</param>
        /// <param name="e">Аргументы события.</param>
        private static void OnBindingPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast cannot fail because this callback is registered only for
            // DefaultCellEditingContent.
            if (e.NewValue != e.OldValue && e.NewValue != null)
            {
                ((DefaultCellEditingContent) d).SetBinding(TextProperty,
                                                           new Binding(e.NewValue.ToString())
                                                           {
                                                               Mode = BindingMode.TwoWay,
                                                               UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                               ValidatesOnDataErrors = true,
                                                               ValidatesOnExceptions = true
                                                           });
            }
        }
    }
}
