namespace Lantevan.WinNcc.Journals.AuditLogging
{
    using System;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;

    /// <summary>
    /// Атрибут содержит информацию об изменяемом свойстве и события, которое свойству соответствует
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal class ModifyAuditDataAttribute : Attribute
    {
        #region Constructors and Destructors

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ModifyAuditDataAttribute"/>.
        /// </summary>
        /// <param name="entityType">Тип сущности, для которой ищется свойство.</param>
        /// <param name="changedProperty">Имя свойства, по которому ищется событие журнала.</param>
        /// <param name="returnType">Возвращаемый тип события.</param>
        public ModifyAuditDataAttribute(DomainModel entityType, string changedProperty, AuditEventType returnType)
        {
            // One attribute instance is one mapping row: an entity type plus a changed property
            // name gives one journal event type.
            this.EntityType = entityType;
            // The property name and the "С" in СhangedProperty must stay as written, because
            // ModifyAuditEventsHandler reads this exact member when building its lookup.
            this.СhangedProperty = changedProperty;
            this.ReturnType = returnType;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets тип сущности, для которой ищется свойство.
        /// </summary>
        public DomainModel EntityType { get; private set; }

        /// <summary>
        /// Gets возвращаемый тип события.
        /// </summary>
        public AuditEventType ReturnType { get; private set; }

        /// <summary>
        /// Gets имя свойства, по которому ищется событие журнала.
        /// </summary>
        public string СhangedProperty { get; private set; }

        #endregion
    }
}
