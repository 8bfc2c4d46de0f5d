using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Thin static front over one shared validator, so every caller checks export status changes
    /// against the same rules.
    /// </summary>
    public static class ExportStatusHelper
    {
        /// <summary>
        /// Created once per process and shared by all callers of ValidateChange and AllStates.
        /// </summary>
        private static readonly StateMachineValidator<ExportStatus, ExportStatusChangeAttribute> Validator =
            new StateMachineValidator<ExportStatus, ExportStatusChangeAttribute>();

        /// <summary>
        /// Переход от состояния oldState к состоянию newState
        /// </summary>
        /// <param name="oldState">Исходное состояние</param>
        /// <param name="newState">Целевое состояние</param>
        public static bool ValidateChange(ExportStatus oldState, ExportStatus newState)
        {
            return Validator.ValidateChange(oldState, newState);
        }

        /// <summary>
        /// Получает все возможные состояния ExportStatus
        /// </summary>
        public static IEnumerable<ExportStatus> AllStates
        {
            get
            {
                return Validator.AllStates;
            }
        }
    }
}
