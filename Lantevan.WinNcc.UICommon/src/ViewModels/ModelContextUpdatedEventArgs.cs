using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling;
using Lantevan.WinNcc.EventHandling.Client;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Аргументы события "Модель контекста изменилась"
    /// </summary>
    public class ModelContextUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// SessionId is optional; null means the change is not tied to a command session.
        /// </summary>
        public ModelContextUpdatedEventArgs(int objectId, DomainModel objectType,
                                            Guid? sessionId = null)
        {
            ObjectId = objectId;
            ObjectType = objectType;
            SessionId = sessionId;
        }

        /// <summary>
        /// Id изменившегося объекта
        /// </summary>
        public int ObjectId { get; private set; }

        /// <summary>
        /// Тип изменившегося объекта
        /// </summary>
        public DomainModel ObjectType { get; private set; }

        /// <summary>
        /// Идентификатор сессии команд, вызвавших изменения объекта
        /// </summary>
        public Guid? SessionId { get; private set; }
    }
}
