/*
 * Builds WPF input bindings that pair a keyboard or mouse gesture with a command, always as an
 * ExtendedInputBinding. The command parameter is either a fixed value or comes through a one-way
 * data binding on ExtendedInputBinding.KeyCommandParameterProperty, so the command gets the
 * source's current value when the gesture fires. The generic overloads create the command
 * themselves with new T(), so each call gets its own command instance.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Extensions;

namespace Lantevan.WinNcc.UICommon.Actions
{
    public static class ActionManager
    {
        /// <summary>
        /// Binds the gesture to the command with a fixed parameter (null by default), as used for the
        /// OK command of a dialog page.
        /// </summary>
        public static InputBinding CreateAction(InputGesture gesture, ICommand command, object commandParameter = null)
        {
            return new ExtendedInputBinding
            {
                Gesture = gesture,
                Command = command,
                CommandParameter = commandParameter
            };
        }

        /// <summary>
        /// Binds the parameter to parameterPath on parameterSource. With an empty path, as every
        /// *Actions class here passes, WPF binds to the source object itself, so the command gets
        /// the view model.
        /// </summary>
        public static InputBinding CreateAction(InputGesture gesture, ICommand command, object parameterSource, string parameterPath)
        {
            var binding = new ExtendedInputBinding
            {
                Gesture = gesture,
                Command = command,
            };

            var parameterBinding = new Binding(parameterPath)
            {
                Source = parameterSource,
                Mode = BindingMode.OneWay
            };

            // The binding can only be attached once the object exists, so it is set after the
            // initializer rather than inside it.
            BindingOperations.SetBinding(binding, ExtendedInputBinding.KeyCommandParameterProperty, parameterBinding);
            return binding;
        }

        /// <summary>
        /// The caller builds the parameter binding, so its source, path and mode are the caller's
        /// to choose.
        /// </summary>
        public static InputBinding CreateAction<T>(InputGesture gesture, Binding parameterBinding) where T: class, ICommandBase, new()
        {
            var binding = new ExtendedInputBinding
            {
                Gesture = gesture,
                Command = new T(),
            };

            BindingOperations.SetBinding(binding, ExtendedInputBinding.KeyCommandParameterProperty, parameterBinding);
            return binding;
        }

        public static InputBinding CreateAction<T>(InputGesture gesture, object parameterSource, string parameterPath) where T: class, ICommandBase, new()
        {
            var binding = new ExtendedInputBinding
            {
                Gesture = gesture,
                Command = new T(),
            };

            var parameterBinding = new Binding(parameterPath)
            {
                Source = parameterSource,
                Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(binding, ExtendedInputBinding.KeyCommandParameterProperty, parameterBinding);
            return binding;
        }
    }
}
