using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Exceptions;
using System;

namespace Lantevan.WinNcc.Contracts.Exceptions
{
    /// <summary>
    /// Исключение, выбрасываемое при запрете переходов состояний
    /// </summary>
    [Serializable]
    public class InvalidStateTrasitionException : WinNccException
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        public InvalidStateTrasitionException(object oldState, object newState) : this(String.Format(exceptionMessageTemplate, oldState, newState)) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        public InvalidStateTrasitionException(object state) : this(String.Format(invalidStateMessageTemplate, state)) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="message">Сообщение</param>
        public InvalidStateTrasitionException(string message) : base(message) { }

        /// <summary>
        /// Шаблон сообщения об ошибке при невозможности перехода из одного состояния в другое
        /// </summary>
        private static readonly string exceptionMessageTemplate = Resources.StateTransitionDenied;

        /// <summary>
        /// Шаблон сообщения об ошибке при установке невалидного состояния(State = null)
        /// </summary>
        private static readonly string invalidStateMessageTemplate = Resources.StateCannotBeSet;

    }
}
