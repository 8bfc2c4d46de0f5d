namespace Lantevan.WinNcc.Edm
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Пара (используется для работы с Иерархическими данными)
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class IntegerPair
    {
        /// <summary>
        /// Первое значение пары
        /// </summary>
        public int FirstValue { get; set; }

        /// <summary>
        /// Второе значение пары
        /// </summary>
        public int SecondValue { get; set; }
    }
}
