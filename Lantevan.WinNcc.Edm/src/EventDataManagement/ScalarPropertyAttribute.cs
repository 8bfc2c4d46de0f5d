using System;
using System.Data.Entity;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Атрибут, содержащий информацию для формирования событий изменения объектов.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    class ScalarPropertyAttribute : Attribute
    {
        /// <summary>
        /// Новый экземпляр класса.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="state">The state.</param>
        public ScalarPropertyAttribute(string entityType, EntityState state)
        {
            // Defaults apply unless the attribute sets them: no property names and every mode. A
            // rule with an empty list still counts as present for ContainsEntityModificationRule.
            EntityType = entityType;
            State = state;
            ListOfProperties = new string[0];
            // All is split into single flags by the rules class, giving one rule per flag.
            Mode = StateManagerMode.All;
        }
        
        /// <summary>
        /// Название типа объекта.
        /// </summary>
        public string EntityType { get; set; }
        
        /// <summary>
        /// Перечень наименований свойств доменных объектов.
        /// </summary>
        public string[] ListOfProperties { get; set; }
        
        /// <summary>
        /// Режим контроля состояния объекта.
        /// </summary>
        public StateManagerMode Mode { get; set; }
        
        /// <summary>
        /// Значение перечня <see cref="EntityState"/>.
        /// </summary>
        public EntityState State { get; set; }
    }
}
