using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using System.ComponentModel;

namespace Lantevan.WinNcc.ModelContracts.Enumerations
{
    /// <summary>
    /// Sort state of a list column. The Description text is what the UI shows, so changing it
    /// changes the visible label.
    /// </summary>
    public enum ColumnSortDirection
    {
        [Description("Нет")]
        None,

        [Description("По возрастанию")]
        Ascending,

        [Description("По убыванию")]
        Descending
    }
}

namespace Lantevan.WinNcc.ModelContracts
{
    /// <summary>
    /// Cтатус этапа взаимодействия с сетями 
    /// </summary>
    public enum NetworkInteractionStatus
    {
        /// <summary>
        /// Базовое состояние
        /// </summary>
        None,

        /// <summary>
        /// По загрузоному файлу были созданы объекты в доверенной сети
        /// </summary>
        HasImport,

        /// <summary>
        /// По доверенной сети созарн файл выгрузки
        /// </summary>
        HasExport,

        /// <summary>
        /// По доверенной сети файла выгрузки нет, но мы можем его создать
        /// </summary>
        HasToCreateExport
    }
}
