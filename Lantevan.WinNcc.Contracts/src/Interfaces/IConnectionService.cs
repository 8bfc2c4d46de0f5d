using System;
using System.ServiceModel;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Интерфейс контракта подключения к службе.
    /// </summary>
    [ServiceContract(Namespace = "http://winncc.lantevan.ru")]
    public interface IConnectionService
    {
        /// <summary>
        /// Получает код культуры на сервере.
        /// </summary>
        /// <returns>Код культуры.</returns>
        [OperationContract]
        int GetCultureLCID();

        /// <summary>
        /// Получить версию сборки на сервере.
        /// </summary>
        /// <returns>Версия сборки сервера.</returns>
        [OperationContract]
        Version GetServerAssemblyVersion();
    }
}
