namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Базовый класс для построения элементов буфера для ассоциаций.
    /// </summary>
    abstract class AssociationBufferItemsBuilder : BaseBufferItemsBuilder
    {
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="association">Ассоциация для которой создаются элементы.</param>
        protected AssociationBufferItemsBuilder(AssociationInfo association)
        {
            // Subclasses build their buffer items from this association alone; the constructor
            // does no validation of it.
            Association = association;
        }

        /// <summary>
        /// Ассоциация для которой создаются элементы.
        /// </summary>
        protected AssociationInfo Association { get; private set; }
    }
}
