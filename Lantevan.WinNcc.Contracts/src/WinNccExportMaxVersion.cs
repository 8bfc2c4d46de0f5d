namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Содержит номер максимальной версии схемы с учетом моделей экспорта конфигурации
    /// </summary>
    public static class WinNccExportMaxVersion
    {
        /// <summary>
        /// Максимальная версия схемы
        /// </summary>
        public const int ExportMaxVersion = 2;
    }
}
