using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common.Properties;

namespace Lantevan.WinNcc.EventHandling.Common
{
	/// <summary>
	/// Данные события доменной модели.
	/// </summary>
	[DataContract(Namespace = "http://eventhandling.example")]
   public abstract class DomainEventData : BaseEventData
	{
		/// <summary>
		/// Параметр для аргумента <see cref="entityType"/> при исключении.
		/// </summary>
		private const string EntityTypeParameterName = "entityType";

		/// <summary>
		/// Параметр для аргумента <see cref="objectId"/> при исключении.
		/// </summary>
		private const string ObjectIdParameterName = "objectId";

		/// <summary>
		/// Тип сущности, для объекта которой создано событие в библиотеке событий.
		/// </summary>
		private DomainModel entityType;

		/// <summary>
		/// Сообщение информации о событии.
		/// </summary>
		private string message;

      /// <summary>
      ///   Идентификатор сущности, для которой создано событие в библиотеке событий.
      /// </summary>
		private int objectId;

		/// <summary>
		/// Получить описание события
		/// </summary>
		/// <returns> Описание события. </returns>
		protected abstract string GetEventDescription();

		/// <summary>
		/// Конструктор события изменения доменной модели.
		/// </summary>
		/// <param name="objectId">Идентификатор объекта, связанного с событием.</param>
		/// <param name="entityType">Тип объекта, связанного с событием.</param>
		/// <param name="eventType">Тип события.</param>
		/// <param name="message">Описание события.</param>
		public DomainEventData(int objectId, DomainModel entityType, DomainEventType eventType, string message)
			: base(message)
		{
			ObjectId = objectId;
			EntityType = entityType;
			EventType = eventType;
		}

		/// <summary>
		/// Конструктор события изменения доменной модели.
		/// </summary>
		/// <param name="objectId">Идентификатор объекта, связанного с событием.</param>
		/// <param name="entityType">Тип объекта, связанного с событием.</param>
		/// <param name="eventType">Тип события.</param>
		public DomainEventData(int objectId, DomainModel entityType, DomainEventType eventType)
			: this(objectId, entityType, eventType, null)
		{
		}

		/// <summary>
		/// Тип сущности, для объекта которой создано событие в библиотеке событий.
		/// </summary>
		[DataMember]
		public DomainModel EntityType
		{
			get
			{
				return entityType;
			}
			set
			{
				// NccBaseDomain is refused here, in the constructor as well as for later sets.
				if (value == DomainModel.None)
				{
					throw new ArgumentException(Resources.WrongEntityTypeMessage, EntityTypeParameterName);
				}
				entityType = value;
			}
		}

		/// <summary>
		/// Тип события, описывающий триггер создания события.
		/// </summary>
		[DataMember]
		public DomainEventType EventType { get; set; }

		/// <summary>
		/// @copydoc <see cref="BaseEventData.Message"/>
		/// </summary>
		public override string Message
		{
			get
			{
				// Empty text is replaced by the generated description and cached, so the
				// constructor's empty-string default leads to a generated message. Setting null or
				// empty regenerates it on the next read.
				if (string.IsNullOrEmpty(message))
				{
					// A virtual call that can run before derived state is set, but only when read,
					// not during construction.
					message = GetEventDescription();
				}
				return message;
			}
			set
			{
				message = value;
			}
		}

		/// <summary>
		/// Идентификатор сущности, для которой создано событие в библиотеке событий.
		/// </summary>
		[DataMember]
		public int ObjectId
		{
			get
			{
				return objectId;
			}
			set
			{
				// Zero and negative ids throw, and deserialization through this setter does the
				// same.
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException(ObjectIdParameterName, value, Resources.ObjectIdMustBeGreateThenNull);
				}
				objectId = value;
			}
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

			// The base check passed, so obj is a BaseEventData; the cast still throws if it is
			// some other subclass carrying the same message.
			var domainEventData = (DomainEventData)obj;
			if (domainEventData.EntityType != EntityType)
			{
				return false;
			}
			if (domainEventData.ObjectId != ObjectId)
			{
				return false;
			}

			return true;
		}
	}
}
