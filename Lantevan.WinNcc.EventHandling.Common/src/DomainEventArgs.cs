using System;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.EventHandling.Common
{
   /// <summary>
   /// Аргументы для событий доменной модели.
   /// </summary>
   [Serializable]
   public abstract class DomainEventArgs : BaseRequestEventArgs
   {
      /// <summary>
      /// Параметр для аргумента <see cref="EntityType"/> при исключении.
      /// </summary>
      private const string EntityNameParam = "entityName";

      /// <summary>
      /// Конструктор для объекта связи.
      /// </summary>
      /// <param name="sessionId">Идентификатор сессии.</param>
      /// <param name="requestId">Идентификатор запроса.</param>
      /// <param name="eventData">Данные события.</param>
      protected DomainEventArgs(Guid sessionId, Guid requestId, DomainEventData eventData)
         : base(sessionId, requestId, eventData)
      {
         // The payload's setters have already rejected NccBaseDomain and non-positive ids, so
         // these values meet those rules.
         EntityType = eventData.EntityType;
         ObjectId = eventData.ObjectId;
      }

      /// <summary>
      /// Тип сущности, для объекта которой создано событие в библиотеке событий.
      /// </summary>
      public DomainModel EntityType { get; private set; }

      /// <summary>
      /// Идентификатор сущности, для которой создано событие в библиотеке событий.
      /// </summary>
      public int ObjectId { get; private set; }

      /// <summary>
      /// @copydoc Object::ToString()
      /// </summary>
      public override string ToString()
      {
         // Extends the base text, for example
         // "Message='x',RequestId=…,SessionId=…,ObjectId=5,EntityType=…".
         return base.ToString() + "," + string.Format("ObjectId={0},EntityType={1}", ObjectId, EntityType);
      }
   }
}
