using System;
using System.Globalization;
using System.Reflection;
using System.ServiceModel;

using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.EventHandling.Server;

namespace Lantevan.WinNcc.Server
{
    /// <summary>
    /// WCF служба подключения: сообщает клиенту до входа в систему культуру и версию сервера.
    /// </summary>
    [ServiceBehavior(ConfigurationName = "ConnectionService", InstanceContextMode = InstanceContextMode.PerCall)]
    [ServiceErrorBehavior]
    public class ConnectionService : IConnectionService
    {
        /// <summary>
        /// Получает код культуры на сервере.
        /// </summary>
        /// <returns>Код культуры.</returns>
        public int GetCultureLCID()
        {
            // Культура по умолчанию задается при запуске сервера по данным БД.
            return (CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture).LCID;
        }

        /// <summary>
        /// Получить версию сборки на сервере.
        /// </summary>
        /// <returns>Версия сборки сервера.</returns>
        public Version GetServerAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
