namespace Lantevan.WinNcc
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Стратегия зависимостей.
    /// </summary>
    public static class DependencyStrategy
    {
        /// <summary>
        /// Ключ пути к каталогам. Относительный путь от корневой папки приложения.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Проверка аргументов в открытых методах", MessageId = "3", Justification = "Используется конструктором типа")]
        public const string DirectoriesPath = "DirectoriesPath";

        /// <summary>
        /// Ключ сетевого номера текущего устройства.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Проверка аргументов в открытых методах",
            MessageId = "3",
            Justification = "Используется конструктором типа")]
        public const string OwnNetworkNumber = "OwnNetworkNumber";
    }
}
