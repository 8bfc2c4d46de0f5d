using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Интерфейс конфигуратора клиентов служб.
    /// </summary>
    public interface IClientConfigurator
    {
        /// <summary>
        /// Требуется ли использоватьаутентификацию при работе с сервером.
        /// </summary>
        bool UseAuthenthication { get; }

        /// <summary>
        /// Загрузить параметры привязки.
        /// </summary>
        IDictionary<string, Binding> Bindings { get; }

        /// <summary>
        /// Получить адрес сервера.
        /// </summary>
        /// <param name="key">Ключ, в соответствии с которым будет задаваться DNS подставляемого сервиса.</param>
        /// <param name="isCreateDnsIdentity">Признак, указывающий надо ли вообще подставлять DNS имя при работе с сервисом.</param>
        /// <returns>Адрес сервера.</returns>
        EndpointAddress GetEndpoint(string key, bool isCreateDnsIdentity = true);
    }
}
