using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.EventHandling.Common
{
	/// <summary>Аргументы для события изменения прогресса выполнения операции.</summary>
	[Serializable]
	public class WorkProgressChangedEventArgs : BaseRequestEventArgs
	{
		/// <summary>
		///    Конструктор для события изменения прогресса выполнения операции.
		/// </summary>
		/// <param name="sessionId">Идентификатор сессии.</param>
		/// <param name="requestId">Идентификатор запроса.</param>
		/// <param name="eventData">Данные события.</param>
		public WorkProgressChangedEventArgs(Guid sessionId, Guid requestId, ProgressChangedEventData eventData)
			: base(sessionId, requestId, eventData.MessageSentDateTime)
		{
			// Only the timestamp goes to the base; the message is derived from Details instead.
			Percentage = eventData.Percentage;
			WorkState = eventData.WorkState;
			TotalCount = eventData.TotalCount;
			CurrentIndex = eventData.CurrentIndex;
			OperationType = eventData.OperationType;
			ErrorsCount=eventData.ErrorsCount;
			Details = eventData.Details;
		}

		/// <summary>
		///Текущий элемент  прогресса.
		/// </summary>
		public uint CurrentIndex { get; private set; }

		/// <summary>
		///Детали прогресса.
		/// </summary>
		public IEnumerable<Tuple<DetailType, string>> Details { get; private set; }

		/// <summary>
		///Ошибки обработки
		/// </summary>
		public uint ErrorsCount { get; private set; }

		/// <summary>
		/// Причина изменения состояния.
		/// </summary>
		public override string Message
		{
			get
			{
				// A Message detail takes priority over a CompletedStep detail, and null means
				// neither is present. A null Details throws here.
				var messageTuple = Details.FirstOrDefault(item => item.Item1 == DetailType.Message) ??
								   Details.FirstOrDefault(item => item.Item1 == DetailType.CompletedStep);
				return messageTuple != null ? messageTuple.Item2 : null;
			}
		}

		/// <summary>
		/// Тип обработки.
		/// </summary>
		public LongRunningOperationType OperationType { get; private set; }

		/// <summary>
		///Прогресс в процентах.
		/// </summary>
		public byte? Percentage { get; private set; }

		/// <summary>
		///Всего элементов.
		/// </summary>
		public uint TotalCount { get; private set; }

		/// <summary>
		/// Состояние обработки.
		/// </summary>
		public WorkState WorkState { get; private set; }
	}
}
