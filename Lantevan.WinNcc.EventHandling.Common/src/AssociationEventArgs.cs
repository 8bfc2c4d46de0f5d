using System;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.EventHandling.Common
{
   /// <summary>
   /// Аргументы для событий, относящихся к связям объектов доменной модели.
   /// </summary>
   [Serializable]
   public class AssociationEventArgs : DomainEventArgs
   {
      /// <summary>
      /// Конструктор для объекта связи.
      /// </summary>
      /// <param name="sessionId">Идентификатор сессии.</param>
      /// <param name="requestId">Идентификатор запроса.</param>
      /// <param name="eventData">Данные события.</param>
      public AssociationEventArgs(Guid sessionId, Guid requestId, AssociationEventData eventData)
         : base(sessionId, requestId, eventData)
      {
         // LinkedEntityType is never assigned in this class, so it keeps the default enum value.
         AssociationType = eventData.AssociationType;
      }

      /// <summary>
      /// Тип связи, по которой возникло событие.
      /// </summary>
      public AssociationType AssociationType { get; private set; }

      /// <summary>
      /// Тип сущности, связанной с объектом, для которого создано событие.
      /// </summary>
      public DomainModel LinkedEntityType { get; private set; }

      /// <summary>
      /// @copydoc Object::ToString()
      /// </summary>
      public override string ToString()
      {
         // LinkedEntityType prints its default value because nothing sets it.
         return base.ToString() + "," + string.Format("LinkedEntityType={0},AssociationType={1}", LinkedEntityType, AssociationType);
      }
   }
}
