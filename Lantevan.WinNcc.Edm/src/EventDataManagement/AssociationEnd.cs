using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Класс для хранения информации о конце связи
    /// </summary>
    class AssociationEnd
    {
        /// <summary>
        /// Запись о состоянии объекта на конце связи.
        /// </summary>
        public ObjectStateEntry StateEntry { get; private set; }
        /// <summary>
        /// Only Many counts as multiple. One and ZeroOrOne both report false.
        /// </summary>
        private readonly RelationshipMultiplicity multiplicity;

        /// <summary>
        /// Признак - мультиплицирован ли конец связи
        /// </summary>
        public bool IsMultiple
        {
            get
            {
                return multiplicity == RelationshipMultiplicity.Many;
            }
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AssociationEnd"/>
        /// </summary>
        /// <param name="stateEntry">Хранит состояния объекта через состояние перечня <see cref="ObjectStateEntry"/></param>
        /// <param name="multiplicity">Кратность конца связи</param>
        public AssociationEnd(ObjectStateEntry stateEntry, RelationshipMultiplicity multiplicity)
        {
            this.multiplicity = multiplicity;
            this.StateEntry = stateEntry;
        }
    }
}
