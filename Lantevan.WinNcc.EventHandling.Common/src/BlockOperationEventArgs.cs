using System;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.EventHandling.Common
{
   /// <summary>
   ///   Аргументы события оповещения о блокировке доступа к форме мастера.
   /// </summary>
   public class BlockOperationEventArgs : BaseRequestEventArgs
   {
      /// <summary>
      ///   Конструктор.
      /// </summary>
      /// <param name="sessionId"> Идентификатор сессии. </param>
      /// <param name="requestId"> Идентификатор запроса. </param>
      /// <param name="eventData"> Данные события. </param>
      public BlockOperationEventArgs(Guid sessionId, Guid requestId, BlockOperationEventData eventData)
         : base(sessionId, requestId, eventData.MessageSentDateTime)
      {
         // Only the timestamp is passed to the base, so the payload's message text does not reach
         // these arguments and Message stays null.
         BlockOperationType = eventData.BlockOperationType;
      }

      /// <summary>
      /// Тип блокировки.
      /// </summary>
      public BlockOperationType BlockOperationType { get; set; }
   }
}
