namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Параметр (аргумент) комманды
    /// </summary>
    public enum CommandParameterType
    {
        /// <summary>
        /// Коллекция
        /// </summary>
        Collection,

        /// <summary>
        /// Выделенный элемент коллекции
        /// </summary>
        CollectionSelectedItem,

        /// <summary>
        /// Одиночное значение
        /// </summary>
        SingleValue,

        /// <summary>
        /// Нет параметра
        /// </summary>
        None
    }
}
