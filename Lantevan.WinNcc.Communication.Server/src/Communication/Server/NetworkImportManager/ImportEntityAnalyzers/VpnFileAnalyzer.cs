/*
 * Builds at most one Network update operation that records the trusted network's VPN maximum
 * version and software type, sending only values that differ from the stored ones. The current Vpn
 * stream is parsed with VpnFileInformation.CreateFromString. It is then compared with the version
 * tuple held in the operation cache, whose Item1 is compared with the version and Item2 with the
 * type. A version of 0 and a blank type both mean unchanged, and GetVpnOperation writes only the
 * fields that are set.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Анализатор данных для VPN файла
    /// </summary>
    public class VpnFileAnalyzer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр объекта <see cref="VpnFileAnalyzer"/>.
        /// </summary>
        /// <param name="deltaContainer">
        /// Контейнер дельты файлов
        /// </param>
        /// <param name="operationCache">
        /// Кеш данных
        /// </param>
        /// <param name="currentErrorData">
        /// Информация об ошибках в текущем импорте
        /// </param>
        /// <param name="previousErrorData">
        /// Информация об ошибках в предыдущем импорте
        /// </param>
        public VpnFileAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache,
            IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
        }

        #region Overrides of ImportEntityAnalyzerBase

        /// <summary>
        /// Производит проверку данных. При необходимости изменяет входные данные и возвращает дополненные изменения.
        /// </summary>
        /// <returns>
        /// Возвращает контейнер операций с данными из анализируемого файла.
        /// </returns>
        public override IOperationContainer Analyze()
        {
            var result = new OperationContainerBase();
            
            var currentInfoContent = this.DeltaContainer[ImportFileType.Vpn].GetCurrentStreamContent();
            var versionInformation = this.OperationCache.GetTrustedNetworkImportVersion();
            var vpnFileInformation = VpnFileInformation.CreateFromString(currentInfoContent);

            var vpnMaximumVersion = 0;
            var vpnSoftwareType = string.Empty;

            // With neither parsed file data nor a stored tuple there is nothing to compare, so the
            // result stays empty.
            if (vpnFileInformation == null && versionInformation == null)
            {
                return result;
            }

            // With no parsed file data, the target values are fixed at version 1 and type CUSTOM
            // 3.X, and each is sent only if the stored value differs. Example: stored (2, X) sends
            // both, while stored (1, CUSTOM 3.X) sends nothing.
            if (vpnFileInformation == null)
            {
                // Если null, значит перешли с СОТО 4.Х на СОТО 3.Х
                if (versionInformation.Item1 != 1)
                {
                    vpnMaximumVersion = 1;
                }
                if (versionInformation.Item2 != "CUSTOM 3.X")
                {
                    vpnSoftwareType = "CUSTOM 3.X";
                }
            }
            else
            {
                // Without a stored tuple, the file values are used as they are; otherwise a value
                // that matches the stored one becomes 0 or an empty string. Example: stored
                // version 4 and file version 4 give 0, while file version 5 gives 5.
                vpnMaximumVersion = versionInformation == null
                    ? vpnFileInformation.MaximumVersion
                    : versionInformation.Item1 == vpnFileInformation.MaximumVersion
                        ? 0
                        : vpnFileInformation.MaximumVersion;
                vpnSoftwareType = versionInformation == null
                    ? vpnFileInformation.NetworkType
                    : versionInformation.Item2 == vpnFileInformation.NetworkType
                        ? string.Empty
                        : vpnFileInformation.NetworkType;
            }

            // Nothing is added when both values are at their unchanged markers.
            if (vpnMaximumVersion != 0 || !string.IsNullOrWhiteSpace(vpnSoftwareType))
            {
                result.Add(this.GetVpnOperation(vpnMaximumVersion, vpnSoftwareType));
            }

            return result;
        }

        #endregion

        #region Private methods

        private IOperation GetVpnOperation(int maximumVersion, string softwareType)
        {
            // If the cache has no trusted network id, null is returned instead of an operation.
            var trustedNetworkId = this.OperationCache.GetTrustedNetworkOperationId();
            if (trustedNetworkId == Guid.Empty)
            {
                return null;
            }

            var operation = this.OperationFactory.CreateOperation(DomainModel.Network, OperationMode.Update);
            operation.OperationData.Add("Id", trustedNetworkId);
            // 0 is the unchanged marker, so it is never written as MaxVer.
            if (maximumVersion != 0)
            {
                operation.OperationData.Add("MaxVer", maximumVersion);
            }
            if (!string.IsNullOrWhiteSpace(softwareType))
            {
                operation.OperationData.Add("SoftwareType", softwareType);
            }
            return operation;
        }

        #endregion
    }
}
