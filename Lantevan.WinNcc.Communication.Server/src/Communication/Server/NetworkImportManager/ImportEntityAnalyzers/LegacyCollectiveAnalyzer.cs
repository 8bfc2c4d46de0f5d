using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Анализатор объектов для удаления, которые не содержаться в последнем файле импорта
    /// </summary>
    public class LegacyCollectiveAnalyzer : ImportEntityAnalyzerBase
    {
        //тип объекта и id концепта
        private readonly IEnumerable<Tuple<string, int>> legacyCollectives;

        /// <summary>
        /// Основной используемый конструктор
        /// </summary>
        /// <param name="deltaContainer">Контейнер данных импорта</param>
        /// <param name="operationCache">Кэш операций импорта</param>
        /// <param name="currentErrorData">Текущая информация об ошибках</param>
        /// <param name="previousErrorData">Предыдущая информация об ошибках</param>
        public LegacyCollectiveAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache, IEnumerable<ImportErrorDescription> currentErrorData,
            IEnumerable<ImportErrorDescription> previousErrorData) : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
            // The legacy list is read once, at construction. Each Item1 is compared with
            // identifiers from the import files, and each Item2 is the Id used for deletion.
            legacyCollectives = operationCache.GetLegacyCollectives();
        }

        /// <summary>
        /// Осуществляет анализ данных импорта и создает набор операций для обновления данных конечной модели.
        /// </summary>
        public override IOperationContainer Analyze()
        {
            var operationContainer = new OperationContainerBase();

            if (!legacyCollectives.Any())
            {
                return operationContainer;
            }

            // Every value from the current CollectiveIdent and CollectiveType lines is gathered,
            // whatever its column. A legacy identifier found anywhere in them is kept.
            var collectiveIdentifiers = GetAllLinesForCurrentFile(ImportFileType.UserList).SelectMany(item => item.Values)
                .Concat(GetAllLinesForCurrentFile(ImportFileType.UserName).SelectMany(item => item.Values))
                .Distinct();

            // Only the current file is checked, so an identifier that disappears from it is
            // deleted even if the previous file had it.
            var collectiveTypeIdentifiersForDelete = legacyCollectives.Select(item => item.Item1).Except(collectiveIdentifiers).ToArray();

            if (!collectiveTypeIdentifiersForDelete.Any())
            {
                return operationContainer;
            }

            // If several legacy entries share one identifier, each of their Ids gets its own
            // delete operation.
            var collectiveIdsForDeletion = legacyCollectives.Where(legacyCollective => collectiveTypeIdentifiersForDelete.Contains(legacyCollective.Item1))
                                                              .Select(x => x.Item2);

            foreach (var collectiveId in collectiveIdsForDeletion)
            {
                operationContainer.Add(CreateOperationForCollectiveDeletion(collectiveId));
            }

            return operationContainer;
        }

        private IOperation CreateOperationForCollectiveDeletion(int collectiveId)
        {
            // The "Legacy" tag marks these deletions apart from those built for ordinary import
            // changes.
            var operation = new OperationBase(DomainModel.Collective, OperationMode.Delete, "Legacy");
            operation.OperationData.Add("Id", collectiveId);

            return operation;
        }
    }
}
