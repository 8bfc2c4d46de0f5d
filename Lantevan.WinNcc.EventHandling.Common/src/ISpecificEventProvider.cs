namespace Lantevan.WinNcc.EventHandling.Common
{
    using System;

    /// <summary>
    /// Поставщик особенных событий
    /// </summary>
    public interface ISpecificEventProvider : IEventSource
    {
        /// <summary>
        /// Изменилась ассоциация
        /// </summary>
        event EventHandler<AssociationEventArgs> AssociationChanged;

        /// <summary>
        /// Прогресс текущей операции изменился (для блокирующих операций)
        /// </summary>
        event EventHandler<WorkProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Получено сообщение
        /// </summary>
        event EventHandler<MessageRecievedEventArgs> MessageRecieved;

        /// <summary>
        /// Данные об объекте были изменены
        /// </summary>
        event EventHandler<ObjectChangedEventArgs> ObjectChanged;
        
        /// <summary>
        /// Произошла блокировка объектов.
        /// </summary>
        event EventHandler<BlockOperationEventArgs> BlockOperationOccured;
    }
}
