using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.EF;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Класс для хранения информации о доменном объекте, необходимой для формирования его события
    /// </summary>
    abstract class EventBufferItem
    {
        #region Methods

        /// <summary>
        /// Преобразует данные события в объект, нужного формата
        /// </summary>
        /// <returns>Объект <see cref="BaseEventData"/></returns>
        public abstract BaseEventData ToEventData2();

        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="EventBufferItem"/> 
        /// <para> с указанием объекта по его идентификатору, типом доменной модели и типом события доменного объекта</para>
        /// </summary>
        /// <param name="obj">Доменный объект</param>
        /// <param name="eventType">Тип события доменного объекта</param>
        /// <param name="objectProperties">Дополнительные свойства </param>
        protected EventBufferItem(INccEntity2 obj, DomainEventType eventType, IEnumerable<AdditionalEventProperties> objectProperties = null)
        {
            // obj must not be null, because its real type is resolved right away.
            this.ObjectProperties = objectProperties;
            // The domain model is fixed at construction. If the type name does not map, it stays
            // at the enum default.
            this.EntityType = DomainModelMapper2.GetDomainModel(obj.GetRealType());
            this.EventType = eventType;
            this.EntityKeyObject = obj;
            this.EntityObject = obj as INccEntity;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Объект, с указанием объекта по его типу доменной модели и идентификатору
        /// </summary>
        public INccEntity2 EntityKeyObject { get; set; }

        /// <summary>
        /// Объект, с указанием объекта по его типу доменной модели и идентификатору
        /// </summary>
        public INccEntity EntityObject { get; private set; }
        
        /// <summary>
        /// Тип доменной модели объекта
        /// </summary>
        public DomainModel EntityType { get; private set; }

        /// <summary>
        /// Свойство объекта
        /// </summary>
        public int? ObjectId
        {
            get
            {
                // A null object gives a null id rather than 0.
                return EntityObject == null ? default (int?) : EntityObject.Id;
            }
        }

        /// <summary>
        /// Свойство объекта
        /// </summary>
        public IEnumerable<AdditionalEventProperties> ObjectProperties { get; private set; }

        /// <summary>
        /// Тип события доменного объекта
        /// </summary>
        protected DomainEventType EventType { get; set; }

        #endregion
    }
}
