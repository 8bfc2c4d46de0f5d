using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common.Properties;

namespace Lantevan.WinNcc.EventHandling.Common
{
   /// <summary>
   /// Нагрузка для событий типа <see cref="DomainEventType.AssociationChanged"/>,
   /// описывающих изменения в связях между двумя сущностями доменной модели.
   /// </summary>
   [DataContract(Namespace = "http://eventhandling.example")]
   public class AssociationEventData : DomainEventData
   {
      /// <summary>
      /// Параметр для аргумента <see cref="associationType"/> при исключении.
      /// </summary>
      private const string ValueParameterName = "value";

      /// <summary>
      /// Тип связи, по которой произошло событие.
      /// </summary>
      private AssociationType associationType;

      /// <summary>
      /// Конструктор события изменения свойства объекта доменной модели.
      /// </summary>
      /// <param name="objectId">Идентификатор объекта, связанного с событием.</param>
      /// <param name="entityType">Тип объекта, связанного с событием.</param>
      /// <param name="eventType">Тип события.</param>
      /// <param name="message">Описание события.</param>
      /// <param name="associationType">Тип связи, по которой произошло событие.</param>
      public AssociationEventData(int objectId, DomainModel entityType, DomainEventType eventType, AssociationType associationType, string message)
         : base(objectId, entityType, eventType, message)
      {
         // The setter rejects AssociationType.None, after the base constructor has already
         // validated the id and type.
         AssociationType = associationType;
      }

      /// <summary>
      /// Конструктор события изменения свойства объекта доменной модели.
      /// </summary>
      /// <param name="objectId">Идентификатор объекта, связанного с событием.</param>
      /// <param name="entityType">Тип объекта, связанного с событием.</param>
      /// <param name="eventType">Тип события.</param>
      /// <param name="associationType">Тип связи, по которой произошло событие.</param>
      public AssociationEventData(int objectId, DomainModel entityType, DomainEventType eventType, AssociationType associationType)
         : this(objectId, entityType, eventType, associationType, null)
      {
      }

      /// <summary>
      /// Тип связи, по которой произошло событие.
      /// </summary>
      [DataMember]
      public AssociationType AssociationType
      {
         get
         {
            return associationType;
         }
         private set
         {
            if (value == AssociationType.None)
            {
               // It reuses the entity-type error text.
               throw new ArgumentException(Resources.WrongEntityTypeMessage, ValueParameterName);
            }
            associationType = value;
         }
      }

      /// <summary>
      /// Получить описание события
      /// </summary>
      protected override string GetEventDescription()
      {
         // For example: "Association X from Y with Id = 5 was changed".
         return string.Format("Association {0} from {1} with Id = {2} was changed", AssociationType, EntityType, ObjectId);
      }

      /// <summary>
      ///   @copydoc <see cref="BaseEventData.IsEqualsTo()" />
      /// </summary>
      protected override bool IsEqualsTo(object obj)
      {
         if (!base.IsEqualsTo(obj))
         {
            return false;
         }

         // Throws InvalidCastException if obj is another DomainEventData subclass with the same
         // message, type and id.
         var associationEventData = (AssociationEventData)obj;
         if (AssociationType != associationEventData.AssociationType)
         {
            return false;
         }

         return true;
      }
   }
}
