using System;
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
    /// Класс для хранения информации о доступке(действие присоединения вложенного объекта к родительскому объекту).
    /// </summary>
    class AssociationBufferItem : EventBufferItem
    {
        #region Fields

        /// <summary>
        /// This describes the attached object's kind and is passed through unchanged to the event.
        /// </summary>
        private readonly AssociationType associationType;

        #endregion

        #region Methods

        /// <summary>
        /// Преобразует данные события в объект, нужного формата
        /// </summary>
        /// <returns>Объект <see cref="BaseEventData"/></returns>
        public override BaseEventData ToEventData2()
        {
            // An event cannot be built without the root object, since its Id becomes the event's
            // object id.
            if (this.EntityKeyObject == null)
            {
                throw new InvalidOperationException(string.Format(Resources.TransformationOfObjectCannotBeMade, typeof(BaseEventData), EntityObject == null ? null : EntityObject.EntityKey));
            }
            // The id is read now, not at construction, so a key assigned after saving is used.
            var result = new AssociationEventData(EntityKeyObject.Id, this.EntityType, this.EventType, this.associationType); 
            // Additional properties may be null, as the constructor default allows.
            result.SetAdditionalProperties(this.ObjectProperties);
            return result;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AssociationBufferItem"/> с указанием объекта по его типу доменной модели и идентификатору
        /// </summary>
        /// <param name="root">Доменный объект, с указанием объекта по его типу доменной модели, появившийся на пути DomainEventType</param>
        /// <param name="eventType">Тип события доменного объекта, относящийся к объекту root</param>
        /// <param name="associationType">Тип связанного(присоединяемого) объекта</param>
        /// <param name="additionalEventProperties">Дополнительные свойства </param>
        public AssociationBufferItem(INccEntity2 root, DomainEventType eventType, AssociationType associationType, IEnumerable<AdditionalEventProperties> additionalEventProperties = null)
            : base(root, eventType, additionalEventProperties)
        {
            this.associationType = associationType;
        }
        #endregion
    }
}
