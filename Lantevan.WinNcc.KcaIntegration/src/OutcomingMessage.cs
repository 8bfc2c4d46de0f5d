/*
 * An Entity Framework entity for one message to be sent to КСА, tied to an object by ObjectId and
 * to a moment by ActionDateTime. The stored columns for entity type, action type, message text and
 * processing state are private properties. Public wrappers convert them to the DomainModel and
 * KcaDomainEventType enums and to an XmlDocument. Every mapped setter wraps the assignment in
 * ReportPropertyChanging and ReportPropertyChanged so the owning context's change tracking records
 * the edit. The enum getters throw when a stored number has no matching member, so rows holding
 * unknown codes fail when read rather than when loaded.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.KcaIntegration
{
    /// <summary>
    /// Объект сущности OutcomingMessage
    /// </summary>
    [Serializable]
    [EdmEntityType(NamespaceName = "KcaInteraction", Name = "OutcomingMessage")]
    [DataContract(IsReference = true)]
    public class OutcomingMessage : EntityObject
    {
        /// <summary>
        /// Создайте новый объект OutcomingMessage.
        /// </summary>
        /// <param name="id">Начальное значение свойства Id.</param>
        /// <param name="objectId">Начальное значение свойства ObjectId.</param>
        /// <param name="actionDateTime">Начальное значение свойства ActionDateTime.</param>
        public static OutcomingMessage CreateOutcomingMessage(int id, int objectId, DateTime actionDateTime)
        {
            // Sets only the three properties the factory takes; action type, entity type and
            // message keep their defaults (0, 0 and null) until they are assigned.
            return new OutcomingMessage { Id = id, ObjectId = objectId, ActionDateTime = actionDateTime };
        }

        #region Свойства примитивных типов

        /// <summary>
        /// Задаёт значение уникального номера сообщения в БД
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Id is the entity key, so this setter skips the change notifications when the
                // value is unchanged, while the other setters report even identical assignments.
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private int _Id;

        /// <summary>
        /// Задает значение типа сущности
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        private Int64 entityTypeId
        {
            get
            {
                return _entityTypeId;
            }
            set
            {
                ReportPropertyChanging("entityTypeId");
                _entityTypeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("entityTypeId");
            }
        }
        private Int64 _entityTypeId;

        /// <summary>
        /// Задает id объекта, с которым связано сообщение
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int ObjectId
        {
            get
            {
                return _ObjectId;
            }
            set
            {
                ReportPropertyChanging("ObjectId");
                _ObjectId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ObjectId");
            }
        }
        private int _ObjectId;

        /// <summary>
        /// Задает id действия, по которой должно быть отправлено сообщение
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        private Int32 actionTypeId
        {
            get
            {
                return _actionTypeId;
            }
            set
            {
                ReportPropertyChanging("actionTypeId");
                _actionTypeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("actionTypeId");
            }
        }
        private Int32 _actionTypeId;

        /// <summary>
        /// Текст сообщения, которое должно быть отправлено в КСА
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        private global::System.String message
        {
            get
            {
                return _message;
            }
            set
            {
                ReportPropertyChanging("message");
                // The true argument permits null, matching IsNullable = true on this column; the
                // Message setter relies on this to clear the text.
                _message = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("message");
            }
        }
        private global::System.String _message;

        /// <summary>
        /// Состояние обработки сообщения
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        private global::System.Nullable<Int32> processingStateId
        {
            get
            {
                return _processingStateId;
            }
            set
            {
                ReportPropertyChanging("processingStateId");
                _processingStateId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("processingStateId");
            }
        }
        private global::System.Nullable<Int32> _processingStateId;

        /// <summary>
        /// Дата/время события
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public DateTime ActionDateTime
        {
            get
            {
                return _ActionDateTime;
            }
            set
            {
                ReportPropertyChanging("ActionDateTime");
                _ActionDateTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ActionDateTime");
            }
        }
        private DateTime _ActionDateTime;

        #endregion

        #region Неотображаемые свойства
        /// <summary>
        /// KcaDomainEventType тип события
        /// </summary>
        public KcaDomainEventType ActionType
        {
            get
            {
                // The value is checked before casting because a plain cast accepts any integer;
                // for example, a stored 999 with no matching member throws here instead of
                // yielding an unnamed enum value.
                if (!Enum.IsDefined(typeof (KcaDomainEventType), actionTypeId))
                {
                    throw new ArgumentOutOfRangeException("actionType", actionTypeId, "В типе KcaDomainEventType отсутствует соответстующий элемент.");
                }
                return (KcaDomainEventType)actionTypeId;
            }
            set
            {
                // No check is done here, so any enum value, including an out-of-range number cast
                // to the enum, is stored as is and rejected only when read back.
                actionTypeId = (int)value;
            }
        }

        public DomainModel EntityType
        {
            get
            {
                if (!Enum.IsDefined(typeof (DomainModel), entityTypeId))
                {
                    throw new ArgumentOutOfRangeException("entityTypeId", entityTypeId, "В типе DomainModel отсутствует соответстующий элемент.");
                }
                return (DomainModel) entityTypeId;
            }
            set
            {
                // Widened to Int64 to match the type of the entityTypeId column.
                entityTypeId = (long) value;
            }
        }

        /// <summary>
        /// Xml документ с сообщением, которое должно быть отправлено в КСА
        /// </summary>
        public XmlDocument Message {
            get
            {
                // Null or empty text maps to a null document rather than an empty one, so callers
                // must handle null.
                if (String.IsNullOrEmpty(message)) return null;
                var doc = new XmlDocument();
                // Disabling the resolver stops LoadXml from fetching external DTDs or entities
                // referenced by the stored text.
                doc.XmlResolver = null;
                // A new document is parsed on every read, so edits to a returned XmlDocument are
                // not stored unless it is assigned back through the setter; malformed text throws
                // XmlException here.
                doc.LoadXml(message);
                return doc;
            }
            set
            {
                // Stores the serialized markup of the whole document, and a null value clears the
                // column.
                message = value == null ? null : value.OuterXml;
            }
        }
        #endregion

        public override string ToString()
        {
            // Reads EntityType and ActionType, so formatting an entity with an undefined code
            // throws ArgumentOutOfRangeException instead of producing text.
            return string.Format("{0} with Id {1} {2}", EntityType, ObjectId, ActionType);
        }
    }
}
