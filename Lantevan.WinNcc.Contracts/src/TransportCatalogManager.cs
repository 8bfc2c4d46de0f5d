/*
 * Locates the transport directory used for exchange files and derives its IN and OUT subfolders.
 * GetTransportCatalogPath reads an installation directory from the registry, first the Monitor
 * value and then the crypto service Path value. For each directory it asks GetDirectoryFromFile
 * for a shared.cfg, and ParseConfigFile reads that file's TransDir line. When no source yields a
 * directory it throws ApplicationException, which the public methods turn into a
 * BusinessRuleException or a false result.
 */
using System;
using System.IO;
using System.Text;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Exceptions;
using Microsoft.Win32;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Предоставляет возможность определить директории транспортного каталога
    /// </summary>
    public class TransportCatalogManager
    {
        private const string ConfigFile = "shared.cfg";

        private const string InputFolder = "IN";

        private const string OutputFolder = "OUT";

        /// <summary>
        /// Проверяет наличие корректно установленного транспортного модуля
        /// </summary>
        public static void CheckTransportCatalogExists()
        {
            // Unlike the other public methods, this catches every exception type, so registry
            // access or file read errors are also reported as a missing transport directory.
            try
            {
                GetTransportCatalogPath();
            }
            catch (Exception exception)
            {
                throw new BusinessRuleException(Properties.Resources.TransportCatalogeIsNotFound, exception);
            }
        }

        /// <summary>
        /// Позволяет получить путь к папке IN в транспортном каталоге пользователя
        /// </summary>
        ///<returns>Путь к папке IN в транспортном каталоге пользователя</returns>
        ///<exception cref="BusinessRuleException">При невозможности определить путь кидается исключение</exception>
        public static string GetInputTransportCatalogPath()
        {
            // Only ApplicationException, the not-found case, is translated; other errors, such as
            // an IOException while reading shared.cfg, pass through unchanged.
            try
            {
                string dataPath = GetTransportCatalogPath();
                return Path.Combine(dataPath, InputFolder);
            }
            catch (ApplicationException exception)
            {
                throw new BusinessRuleException(Properties.Resources.TransportCatalogeIsNotFound, exception);
            }
        }

        /// <summary>
        /// Позволяет получить путь к папке OUT в транспортном каталоге пользователя
        /// </summary>
        /// <returns>Путь к папке OUT в транспортном каталоге пользователя</returns>
        ///<exception cref="BusinessRuleException">При невозможности определить путь кидается исключение</exception>
        public static string GetOutputTransportCatalogPath()
        {
            try
            {
                string dataPath = GetTransportCatalogPath();
                return Path.Combine(dataPath, OutputFolder);
            }
            catch (ApplicationException exception)
            {
                // The same not-found condition is reported with a different resource message than
                // in GetInputTransportCatalogPath.
                throw new BusinessRuleException(Properties.Resources.OnServerViPNetNetworkOperationsCenterIsNotFoundTransportModule, exception);
            }
        }

        public static bool TransportCatalogeExists()
        {
            try
            {
                string dataPath = GetTransportCatalogPath();
                // A found path is never empty, but it may be whitespace, e.g. a line TransDir=
                // followed only by spaces, which counts as no directory here.
                return !string.IsNullOrWhiteSpace(dataPath);
            }
            catch (ApplicationException)
            {
                return false;
            }
        }

        private static string GetDirectoryFromFile(string directory)
        {
            // An empty installation directory returns empty at once, so the config under common
            // application data is consulted only when the registry gave a directory.
            if (string.IsNullOrEmpty(directory)) return string.Empty;
            try
            {
                string environmentConfigFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LanteVan\ViPNet Client", ConfigFile);
                string monitorConfigFilePath = Path.Combine(directory, ConfigFile);
                // When both config files exist the conflict is logged as an error, and the one
                // under common application data still wins because of the order of the checks
                // below.
                if(File.Exists(environmentConfigFilePath)){
                    if(File.Exists(monitorConfigFilePath)){
                        WinNccLogger.WriteError(string.Format("Выявлен конфликт: {0}, {1}", environmentConfigFilePath, monitorConfigFilePath),
                     "FileWatcher");
                    }
                }
                

                if (File.Exists(environmentConfigFilePath))
                    return ParseConfigFile(environmentConfigFilePath);
                if (File.Exists(monitorConfigFilePath))
                    return ParseConfigFile(monitorConfigFilePath);
            }
            catch (FileNotFoundException)
            {
                // Covers a file that disappears between File.Exists and opening it; returning
                // empty lets the caller try the next registry source.
                return string.Empty;
            }
            catch (DirectoryNotFoundException)
            {
                return string.Empty;
            }
            return string.Empty;
        }

        private static string GetTransportCatalogPath()
        {

            RegistryKey localMachine = Registry.LocalMachine;
            RegistryKey subKey = localMachine.OpenSubKey(@"SOFTWARE\Lantevan\Components");


            if (subKey != null)
            {
                object monitorDirectoryStoredInRegistry = subKey.GetValue("Monitor");
                if (monitorDirectoryStoredInRegistry != null)
                {
                    var directory = monitorDirectoryStoredInRegistry.ToString();
                    WinNccLogger.WriteDebug(string.Format("Найдена ветка реестра ViPNet Monitor, путь установки: {0}",
                        directory), "FileWatcher");
                    string result = GetDirectoryFromFile(directory);
                    // A result is accepted only if it is non-empty; otherwise the search falls
                    // through to the crypto service key, and the ApplicationException comes only
                    // after both sources fail.
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                }
            }

            RegistryKey cryptoServiceSubKey = localMachine.OpenSubKey(@"SOFTWARE\Lantevan\Setup\Products\LanteVan-CryptoService");
            if (cryptoServiceSubKey != null)
            {
                object cryptoServiceDirectoryStoredInRegistry = cryptoServiceSubKey.GetValue("Path");
                if (cryptoServiceDirectoryStoredInRegistry != null)
                {
                    var directory= cryptoServiceDirectoryStoredInRegistry.ToString();
                    WinNccLogger.WriteDebug(string.Format("Найдена ветка реестра ViPNet Crypto Service, путь установки: {0}",
                        directory), "FileWatcher");
                    string result=GetDirectoryFromFile(directory);
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                }
            }
            throw new ApplicationException("Транспортный каталог не найден");
        }

        private static string ParseConfigFile(string configFilePath)
        {
            Encoding encoding = EncodingDetector.GetEncoding(configFilePath);

            using (var sr = new StreamReader(configFilePath, encoding))
            {
                string configLine;
                // The first line that splits into exactly two parts with the key exactly TransDir
                // wins, e.g. TransDir=D:\Trans gives D:\Trans. Keys are not trimmed and case
                // matters, so TransDir = D:\Trans is skipped, as is a value containing another
                // equals sign. With no match the result is empty.
                while ((configLine = sr.ReadLine()) != null)
                {
                    string[] splitLine = configLine.Split('=');
                    if (splitLine.Length == 2 && splitLine[0] == "TransDir")
                    {
                        WinNccLogger.WriteDebug(string.Format(Properties.Resources.PathForControlRequestFiles, splitLine[1]), "FileWatcher");
                        return splitLine[1];
                    }
                }
            }

            return string.Empty;
        }
    }
}
