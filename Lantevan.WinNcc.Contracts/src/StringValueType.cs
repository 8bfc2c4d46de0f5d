namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Тип строкового значения.
    /// </summary>
    public enum StringValueType
    {
        /// <summary>
        /// Обычная строка.
        /// </summary>
        String,

        /// <summary>
        /// Строка с целым числом.
        /// </summary>
        Integer,

        /// <summary>
        /// Строка с датой и временем.
        /// </summary>
        DateTime,

        /// <summary>
        /// Строка с элементом массива целых чисел.
        /// </summary>
        ArrayIntegerItem,

        /// <summary>
        /// Строка с nullable числом.
        /// </summary>
        NullableInteger,
    }
}
