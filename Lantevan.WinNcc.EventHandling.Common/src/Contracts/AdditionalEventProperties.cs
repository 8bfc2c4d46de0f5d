using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.EventHandling.Common.Contracts
{
   /// <summary>
   /// Pairs an object id and domain type with the properties reported for that object; the sequence
   /// is stored as given, not copied, and may be null.
   /// </summary>
   public class AdditionalEventProperties
   {
      /// <summary>
      ///   Конструктор.
      /// </summary>
      /// <param name="objectId"> Id объекта, для которого оповещение. </param>
      /// <param name="objectType"> Тип объекта, для которого совершенно событие. </param>
      /// <param name="additionalProperties"> Дополнительные свойства. </param>
      public AdditionalEventProperties(int objectId, DomainModel objectType, IEnumerable<PropertyWrapper> additionalProperties)
      {
         ObjectId = objectId;
         ObjectType = objectType;
         AdditionalProperties = additionalProperties;
      }

      /// <summary>
      ///   Дополнительные свойства.
      /// </summary>
      public IEnumerable<PropertyWrapper> AdditionalProperties { get; private set; }

      /// <summary>
      ///   Id.
      /// </summary>
      public int ObjectId { get; private set; }

      /// <summary>
      ///   Тип объекта.
      /// </summary>
      public DomainModel ObjectType { get; private set; }
   }
}
