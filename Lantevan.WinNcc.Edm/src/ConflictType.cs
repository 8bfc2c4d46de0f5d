using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Тип конфликта.
    /// </summary>
    public class ConflictType : EntityKeyObject
    {
        /// <summary>
        /// Severity is stored as an int and exposed as the ConflictSeverity enum.
        /// </summary>
        private int conflictSeverity;

        /// <summary>
        /// Конструктор для создания прокси.
        /// </summary>
        protected ConflictType()
        {
        }

        /// <summary>
        /// Серьезность конфликта.
        /// </summary>
        public virtual ConflictSeverity ConflictSeverity
        {
            get
            {
                return (ConflictSeverity)this.conflictSeverity;
            }
            protected set
            {
                this.conflictSeverity = (int)value;
            }
        }

        /// <summary>
        /// Является ли конфликт общекорпоративным.
        /// </summary>
        public virtual bool IsForAllNetwork { get; protected set; }

        /// <summary>
        /// Название конфликта.
        /// </summary>
        public virtual string Name { get; protected set; }

        /// <summary>
        /// Конфликты.
        /// </summary>
        public virtual IEnumerable<Conflict> Conflicts { get; set; }
    }
}
