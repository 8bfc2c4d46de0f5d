using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Вспомогательный атрибут для указания типа объекта и режима операции для обработчика операции.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    internal class OperationExecutorAttribute : Attribute
    {
        /// <summary>
        /// Тип объекта операции.
        /// </summary>
        public DomainModel ObjectType { get; set; }

        /// <summary>
        /// Режим работы операции.
        /// </summary>
        public OperationMode OperationMode { get; set; }

        /// <summary>
        /// Область действия операции.
        /// </summary>
        public string Tag { get; set; }
    }
}
