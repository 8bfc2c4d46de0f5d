using System.ComponentModel;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    /// <summary>
    /// Интерфейс с настройками развертывания initial network для сетевых узлов.
    /// </summary>
    public interface INetworkNodesDeploymentSettings : IDeploymentSettings, IDataErrorInfo
    {
        /// <summary>
        /// Каркас имени объекта.
        /// </summary>
        string FormatOfNameText { get; }

        /// <summary>
        /// Максимальная длина внутренней части имени.
        /// </summary>
        int MaxLengthOfInnerText { get; }

        /// <summary>
        /// Максимальное количество объектов.
        /// </summary>
        int MaxQuantity { get; }

        /// <summary>
        /// Постфикс объекта.
        /// </summary>
        string PostfixText { get; set; }

        /// <summary>
        /// Префикс объекта.
        /// </summary>
        string PrefixText { get; set; }

        /// <summary>
        /// Количество объектов.
        /// </summary>
        int Quantity { get; set; }

        /// <summary>
        /// Разделитель внутри имени между числом и префиксом/постфиксом.
        /// </summary>
        string SeparatorText { get; }
    }
}
