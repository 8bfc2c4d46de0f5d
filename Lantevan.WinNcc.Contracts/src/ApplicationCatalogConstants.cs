using System;
using System.IO;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Описывает пути до каталогов с данными приложений.
    /// </summary>
    public static class ApplicationCatalogConstants
    {
        #region Public properties

        /// <summary>
        /// Каталог для хранения данных клиентского приложения.
        /// </summary>
        public static string ClientDataCatalog
        {
            get
            {
                // Each access recomputes the path, so it follows the CommonApplicationData folder
                // of the running machine; nothing is cached or created here.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LanteVan\ViPNet Administrator\NCC\Client");
            }
        }

        /// <summary>
        /// Каталог для хранения данных конвертера.
        /// </summary>
        public static string ConverterDataCatalog
        {
            get
            {
                // Sits beside the client and server folders under the same NCC root, so all three
                // share one parent directory.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LanteVan\ViPNet Administrator\NCC\Converter");
            }
        }

        /// <summary>
        /// Каталог по умолчанию для выгрузки данных.
        /// </summary>
        public static string DefaultExportFolder
        {
            get
            {
                // Derived from ClientDataCatalog, so changing the client path also moves the
                // default export folder.
                return Path.Combine(ClientDataCatalog, "Export");
            }
        }

        /// <summary>
        /// Каталог для хранения данных серверного приложения.
        /// </summary>
        public static string ServerDataCatalog
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LanteVan\ViPNet Administrator\NCC\Server");
            }
        }

        /// <summary>
        /// Каталог для хранения данных обновлений ПО.
        /// </summary>
        public static string SoftwareUpdateCatalog
        {
            get
            {
                // Lies inside the server data folder, so anything that cleans or moves
                // ServerDataCatalog also affects update data.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LanteVan\ViPNet Administrator\NCC\Server\SoftwareUpdate");
            }
        }

        #endregion
    }
}
