using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Server;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Предоставляет методы для проверки варианта
    /// </summary>
    public class VariantAnalyzer : ImportEntityAnalyzerBase
    {
        private readonly bool isInconsistentVariantFile;

        /// <summary>
        /// Инициализирует новый экземпляр объекта <see cref="VariantAnalyzer"/>.
        /// </summary>
        /// <param name="deltaContainer">
        /// Контейнер дельты изменений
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
        public VariantAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache, IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData) : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
            // Computed once per instance; when the current import reports inconsistent variant
            // data, Analyze produces no operations.
            this.isInconsistentVariantFile = currentErrorData.Any(error => error.ErrorType == ImportErrorType.InconsistentVariant);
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

            var dataContainer = this.DeltaContainer[ImportFileType.Variant];
            // Проверяем, имеются ли данные для проверки.
            if (this.isInconsistentVariantFile || dataContainer == null || dataContainer.AreFilesEquals())
            {
                return result;
            }

            var previousResultData = new Dictionary<string, char>();
            var previousData = dataContainer.GetPreviousFileContent();
            // A previous file shorter than 4 characters or failing validation is treated as empty,
            // so every current key counts as new.
            if (previousData.Length >= 4 && VariantHelper.IsValid(previousData))
            {
                previousResultData = VariantHelper.ParseVariant(previousData);
            }

            // The current file is parsed without the length and validity check applied to the
            // previous one.
            var currentResultData = VariantHelper.ParseVariant(dataContainer.GetCurrentFileContent());

            var previousIdentifiers = previousResultData.Select(x => x.Key).ToArray();
            var currentIdentifiers = currentResultData.Select(x => x.Key).ToArray();

            // Вычисление ключей, которых ранее не было
            var newKeys = currentIdentifiers.Where(currentIdentifier => !previousIdentifiers.Contains(currentIdentifier)).ToArray();

            // Вычисление ключей, значение которых изменилось.
            var previousKeys = currentIdentifiers
                .Where(currentIdentifier => previousIdentifiers.Contains(currentIdentifier) && currentResultData[currentIdentifier] != previousResultData[currentIdentifier])
                .ToArray();

            // Создаем значения новых ключей, если в базе нет узла или его значение отличается.
            foreach (var identifier in newKeys)
            {
                var node = this.OperationCache.GetNetworkNodeFromDbCache(identifier);
                // A new key whose database node already has the same variant produces no
                // operation; a missing node or a differing variant produces Create.
                if (node != null && node.KeyVariant != currentResultData[identifier])
                {
                    var operation = this.CreateKeyInfoOperation(identifier, currentResultData[identifier], OperationMode.Create);
                    if (operation != null)
                    {
                        result.Add(operation);
                    }
                }
                else if (node == null)
                {
                    var operation = this.CreateKeyInfoOperation(identifier, currentResultData[identifier], OperationMode.Create);
                    if (operation != null)
                    {
                        result.Add(operation);
                    }
                }
            }

            // Обновляем изменившиеся значения ключей
            foreach (var identifier in previousKeys)
            {
                // Changed keys always produce Update, without checking the database value.
                var operation = this.CreateKeyInfoOperation(identifier, currentResultData[identifier], OperationMode.Update);
                if (operation != null)
                {
                    result.Add(operation);
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Returns null when the node is not cached; callers skip nulls. The char variant is
        /// widened to its int code by the call.
        /// </summary>
        private IOperation CreateKeyInfoOperation(string innerNetworkIdentifier, int variant, OperationMode operationMode)
        {
            var operation = this.OperationFactory.CreateOperation(DomainModel.NetworkNodeKeyInfo, operationMode);
            var nodeId = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(innerNetworkIdentifier, DomainModel.NetworkNode);
            if (nodeId == System.Guid.Empty)
            {
                return null;
            }

            operation.OperationData.Add("Id", nodeId);
            if (operationMode != OperationMode.Delete)
            {
                // Delete operations carry only the identifier.
                operation.OperationData.Add("Variant", variant);
            }
            return operation;
        }
    }
}
