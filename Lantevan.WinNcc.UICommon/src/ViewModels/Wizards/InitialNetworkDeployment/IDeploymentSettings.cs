using System.ComponentModel;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    /// <summary>
    /// Интерфейс настроек развертывания InitialNetworkDeployment.
    /// </summary>
    public interface IDeploymentSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Контекст развертывания initial network.
        /// </summary>
        InitialNetworkDeploymentContext DeploymentContext { get; }

        /// <summary>
        /// Обновление вычисляемых значений.
        /// </summary>
        void UpdateComputedValues();
    }
}
