namespace Lantevan.WinNcc.UICommon.CustomControl
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Converters;
    using Factories;
    using Unity;
    using ModelContracts;

    /// <summary>
    ///     Кастомные контролы для UI шаблонов таблицы. Для использования в UI шаблонах.
    ///     Контрол для ячейки таблицы для отображения.
    /// </summary>
    public class DefaultCellContent : TextBlock
    {
        /// <summary>
        ///     Определяет результирующая контрола отображаемой строки. DependencyProperty
        /// </summary>
        public static readonly DependencyProperty BindingPathProperty =
            DependencyProperty.Register("BindingPath", typeof (string), typeof (DefaultCellContent),
                                        new PropertyMetadata(null, OnBindingPathChanged));

        /// <summary>
        ///     Определяет режим для биндинга контента. DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof (BindingMode), typeof (DefaultCellContent));

        /// <summary>
        ///     Получает или задает результирующая контрола отображаемой строки.
        /// </summary>
        public string BindingPath
        {
            get => (string) GetValue(BindingPathProperty);
            set => SetValue(BindingPathProperty, value);
        }

        /// <summary>
        ///     Получает или задает режим для биндинга контента.
        /// </summary>
        public BindingMode Mode
        {
            get => (BindingMode) GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        /// <summary>
        ///     Обработчик изменения результирующей контрола отображаемой строки. Производит байндинг нужного представления.
        /// </summary>
        /// <param name="d">Контрол.</param>
        /// <param name="e">Аргументы события.</param>
        private static void OnBindingPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // An empty string still passes this check and binds to the data context itself.
            if (e.NewValue == e.OldValue || e.NewValue == null)
            {
                return;
            }

            if (!(d is DefaultCellContent textBlock))
            {
                return;
            }

            // Mode is read only at this moment, so it must be set before BindingPath; left unset
            // it is default(BindingMode), which is TwoWay.
            var bindingValue = e.NewValue.ToString();
            var converter = new CellContentToStringConverter();
            // The client service is resolved on every path change, and its own network number is
            // handed to the converter.
            var clientService = ModelsFactory.Container.Resolve<IClientService>();
            converter.NetworkNumber = clientService.GetOwnNetwork().Number;
            textBlock.SetBinding(TextProperty,
                                 new Binding(bindingValue)
                                 {
                                     Mode = textBlock.Mode,
                                     UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                     ValidatesOnDataErrors = true,
                                     ValidatesOnExceptions = true,
                                     Converter = converter,
                                     ConverterParameter = new Tuple<string, object>(bindingValue, textBlock.DataContext)
                                 });
        }
    }
}
