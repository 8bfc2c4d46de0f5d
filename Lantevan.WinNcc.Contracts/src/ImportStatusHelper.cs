using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Проверка переходов состояния импорта по атрибутам <see cref="ImportStatusChangeAttribute"/>.
    /// </summary>
    public static class ImportStatusHelper
    {
        private static readonly StateMachineValidator<ImportStatus, ImportStatusChangeAttribute> Validator =
            new StateMachineValidator<ImportStatus, ImportStatusChangeAttribute>();

        /// <summary>
        /// Переход от состояния oldState к состоянию newState
        /// </summary>
        /// <param name="oldState">Исходное состояние</param>
        /// <param name="newState">Целевое состояние</param>
        public static bool ValidateChange(ImportStatus oldState, ImportStatus newState)
        {
            return Validator.ValidateChange(oldState, newState);
        }
    }
}
