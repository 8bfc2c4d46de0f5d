using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Интерфейс конфигуратора сервисов.
    /// </summary>
    public interface IServiceConfigurator
    {
        /// <summary>
        /// Получает поведения сервисов.
        /// </summary>
        IDictionary<string, ServiceMetadataBehavior> Behaviors { get; }

        /// <summary>
        /// Получает типы подключения для WCF-сервисов.
        /// </summary>
        IDictionary<string, Binding> Bindings { get; }

        /// <summary>
        /// Флаг, указывающий, включена ли аутентификация.
        /// </summary>
        bool UseAuthenthication { get; }

        /// <summary>
        /// Получает адрес по ключу.
        /// </summary>
        string GetAdress(string key);
    }
}
