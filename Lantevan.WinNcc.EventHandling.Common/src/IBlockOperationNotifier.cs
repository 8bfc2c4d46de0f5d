namespace Lantevan.WinNcc.EventHandling.Common
{
    using System;
    using Lantevan.WinNcc.Contracts.Enumerations;

    /// <summary>
    /// Интерфейс уведомления о блокировке объектов.
    /// </summary>
    public interface IBlockOperationNotifier
    {
        /// <summary>
        /// Уведомляет о блокировке объектов.
        /// </summary>
        /// <param name="operationType">Вид блокировки.</param>
        /// <param name="updateDateTime">Блокируемые объекты (по дате обновления).</param>
        void NotifyAboutBlockOperation(BlockOperationType operationType, DateTime? updateDateTime = null);
    }
}
