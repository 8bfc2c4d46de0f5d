/*
 * Lets an input binding get its command and parameter through the dependency properties KeyCommand
 * and KeyCommandParameter. Their change callbacks copy each new value into the inherited Command
 * and CommandParameter, so binding or styling those two properties drives the gesture. DisplayName
 * is only stored.
 */
namespace Lantevan.WinNcc.UICommon.Extensions
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Расширенный InputBinding с поддержкой динамического Command
    /// </summary>
    public class ExtendedInputBinding : InputBinding
    {
        /// <summary>
        /// Отображаемое имя.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(ExtendedInputBinding), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Команда клавишей.
        /// </summary>
        public static readonly DependencyProperty KeyCommandProperty =
            DependencyProperty.Register("KeyCommand", typeof(ICommand), typeof(ExtendedInputBinding), new UIPropertyMetadata(null, OnCommandChanged));

        /// <summary>
        /// Параметр команды.
        /// </summary>
        public static readonly DependencyProperty KeyCommandParameterProperty =
            DependencyProperty.Register("KeyCommandParameter", typeof(object), typeof(ExtendedInputBinding), new UIPropertyMetadata(null, OnParameterChanged));

        /// <summary>
        /// Получение или задание отображаемого имени.
        /// </summary>
        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }

            set { SetValue(DisplayNameProperty, value); }
        }

        /// <summary>
        /// Команда клавиши.
        /// </summary>
        public ICommand KeyCommand
        {
            get { return (ICommand)GetValue(KeyCommandProperty); }

            set { SetValue(KeyCommandProperty, value); }
        }

        /// <summary>
        /// Параметр команды.
        /// </summary>
        public object KeyCommandParameter
        {
            get { return GetValue(KeyCommandParameterProperty); }

            set { SetValue(KeyCommandParameterProperty, value); }
        }

        /// <summary>
        /// A value that is not an ICommand, or a cleared one, sets Command to null. The callback
        /// runs only on a change, so a Command assigned directly stays until KeyCommand next
        /// changes.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ExtendedInputBinding).Command = e.NewValue as ICommand;
        }

        /// <summary>
        /// The parameter is passed on as is, null included, and likewise only when it changes.
        /// </summary>
        private static void OnParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ExtendedInputBinding).CommandParameter = e.NewValue;
        }
    }
}
