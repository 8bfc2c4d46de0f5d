using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Common.EventData;

namespace Lantevan.WinNcc.EventHandling.Common
{
   /// <summary>
   ///   Базовый класс для передачи нагрузки в событие библиотеки событий.
   /// </summary>
   [DataContract(Namespace = "http://eventhandling.example")]
	[KnownType(typeof(InformationData))]
	[KnownType(typeof(ServiceStopedEventData))]
	[KnownType(typeof(DnsOrWinsWasServerAddedFromTrustedNetwork))]
	[KnownType(typeof(ProgressChangedEventData))]
	[KnownType(typeof(AssociationEventData)), KnownType(typeof(ObjectEventData)), KnownType(typeof(DomainEventData))]
   [KnownType(typeof(CompositeAssociationEventData))]
   [KnownType(typeof(BlockOperationEventData))]
   [KnownType(typeof(EnvelopeNameEventData))]
   [KnownType(typeof(CompositeObjectEventData))]
   [KnownType(typeof(SummaryKeyInfoStateEventData))]
   public abstract class BaseEventData
   {
      /// <summary>
      ///   Конструктор.
      /// </summary>
      /// <param name="message"> Сообщение. </param>
      public BaseEventData(string message)
         : this()
      {
         // Null is stored as empty, although derived classes may override Message.
         Message = message ?? string.Empty;
      }

      /// <summary>
      ///   Конструктор.
      /// </summary>
      protected BaseEventData()
      {
         // Local time, set at construction; the private setter is still usable by DataContract
         // deserialization.
         MessageSentDateTime = DateTime.Now;
      }

      /// <summary>
      ///   Дополнительные свойства, значения которых изменились.
      /// </summary>
      public IEnumerable<AdditionalEventProperties> AdditionalProperties { get; private set; }

      /// <summary>
      ///   Сообщение.
      /// </summary>
      public virtual string Message { get; set; }

      /// <summary>
      ///   Дата и время отправки сообщения.
      /// </summary>
      [DataMember]
      public DateTime MessageSentDateTime { get; private set; }

      /// <summary>
      ///   @copydoc Object.Equals()
      /// </summary>
      public override bool Equals(object obj)
      {
         return IsEqualsTo(obj);
      }

      /// <summary>
      ///   @copydoc Object.GetHashCode()
      /// </summary>
      public override int GetHashCode()
      {
         // Blank messages all hash to 0. This stays consistent with equality because equal
         // messages give equal hashes, even though derived classes compare more fields.
         return string.IsNullOrWhiteSpace(Message) ? 0 : Message.GetHashCode();
      }

      /// <summary>
      ///   Инициализировать список идентификаторов и типов измененных объектов.
      /// </summary>
      /// <param name="properties"> Список пар идентификатор-тип объекта. </param>
      public void SetAdditionalProperties(IEnumerable<AdditionalEventProperties> properties)
      {
         AdditionalProperties = properties;
      }

      /// <summary>
      ///   @copydoc Object.ToString()
      /// </summary>
      public override string ToString()
      {
         return Message;
      }

      /// <summary>
      ///   Сравнить данные с другим объектом.
      /// </summary>
      /// <param name="obj"> Объект для сравнения. </param>
      /// <returns> <see langword="true" /> - объекты равны. </returns>
      protected virtual bool IsEqualsTo(object obj)
      {
         var eventData = obj as BaseEventData;
         // An ordinal, case-sensitive comparison of Message; derived Message getters may generate
         // the text on the fly.
         return eventData != null && string.CompareOrdinal(eventData.Message, Message) == 0;
      }
   }
}
