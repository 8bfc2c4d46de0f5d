using System;

namespace Lantevan.WinNcc.EventHandling.Common
{
   /// <summary>
   ///   Базовые аргументы для события с вложенными данными.
   /// </summary>
   [Serializable]
   public abstract class BaseRequestEventArgs : EventArgs
   {
      /// <summary>
      ///   Конструктор для EventArgs.
      /// </summary>
      /// <param name="sessionId"> Идентификатор сессии. </param>
      /// <param name="requestId"> Идентификатор запроса. </param>
      /// <param name="eventData"> Данные события. </param>
      protected BaseRequestEventArgs(Guid sessionId, Guid requestId, BaseEventData eventData)
         : this(sessionId, requestId, eventData.Message, eventData.MessageSentDateTime)
      {
      }

      /// <summary>
      ///   Конструктор для EventArgs.
      /// </summary>
      /// <param name="sessionId"> Идентификатор сессии. </param>
      /// <param name="requestId"> Идентификатор запроса. </param>
      /// <param name="message"> Сообщение, относящееся к событию. </param>
      /// <param name="messageSentDateTime"> Дата отправки сообщения. </param>
      protected BaseRequestEventArgs(Guid sessionId, Guid requestId, string message, DateTime messageSentDateTime)
         : this(sessionId, requestId, messageSentDateTime)
      {
         // Only this overload sets Message, so arguments built through the timestamp-only
         // constructor keep a null Message unless a subclass overrides it.
         Message = message;
      }

      /// <summary>
      ///   Конструктор для EventArgs.
      /// </summary>
      /// <param name="sessionId"> Идентификатор сессии. </param>
      /// <param name="requestId"> Идентификатор запроса. </param>
      /// <param name="messageSentDateTime"> Дата и время экземпляра аргументов. </param>
      protected BaseRequestEventArgs(Guid sessionId, Guid requestId, DateTime messageSentDateTime)
      {
         // Session and request ids are copied without checks, so Guid.Empty is accepted.
         RequestId = requestId;
         SessionId = sessionId;
         MessageSentDateTime = messageSentDateTime;
      }

      /// <summary>
      /// Virtual so that progress arguments can derive the text from their details instead of a
      /// stored value.
      /// </summary>
      public virtual string Message { get; private set; }

      /// <summary>
      ///   Время отправки сообщения.
      /// </summary>
      public DateTime MessageSentDateTime { get; private set; }

      /// <summary>
      ///   Уникальный идентификатор запроса на изменения доменной модели.
      /// </summary>
      public Guid RequestId { get; private set; }

      /// <summary>
      ///   Уникальный идентификатор сессии, в которой производятся изменения.
      /// </summary>
      public Guid SessionId { get; private set; }

      /// <summary>
      ///   @copydoc Object::ToString()
      /// </summary>
      public override string ToString()
      {
         // Message may be null here and then formats as an empty string.
         return string.Format("Message='{0}',RequestId={1},SessionId={2}", Message, RequestId, SessionId);
      }
   }
}
