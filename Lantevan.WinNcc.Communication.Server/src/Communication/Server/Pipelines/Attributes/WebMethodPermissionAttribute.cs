using System;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.Attributes
{
    /// <summary>
    /// Указывает тип доступа, который требует метод сервиса.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class WebMethodPermissionAttribute : Attribute
    {
        /// <summary>
        /// Создает атрибут с указанным типом доступа.
        /// </summary>
        /// <param name="accessOperationType">Тип доступа.</param>
        public WebMethodPermissionAttribute(AccessOperationType accessOperationType)
        {
            this.AccessOperationType = accessOperationType;
        }

        /// <summary>
        /// Тип доступа, который требует метод.
        /// </summary>
        public AccessOperationType AccessOperationType { get; private set; }
    }
}
