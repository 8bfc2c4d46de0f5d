/*
 * Builds User update operations that carry a user's full alias list, deciding per user from the
 * current and previous UserAlias files. Each distinct Id_Abn of the current UserList is resolved
 * to an entity id through the operation cache, and unresolved users are skipped. Newly added users
 * get their current aliases sent outright. Other users get them only when their alias sequence
 * changed, and users whose aliases all disappeared get an empty list. The result holds at most one
 * operation per user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.EventHandling.Server;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Анализатор псевдонимов пользователей
    /// </summary>
    public class UserAliasAnalyzer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр объекта <see cref="UserAliasAnalyzer"/>.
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
        public UserAliasAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache,
            IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
        }

        #region Overrides of ImportEntityAnalyzerBase

        /// <summary>
        /// Выполняет анализ.
        /// </summary>
        /// <returns> Возвращает результат анализа. </returns>
        public override IOperationContainer Analyze()
        {
            var result = new OperationContainerBase();

            // Distinct keeps a single update per user when the same Id_Abn appears on several
            // UserList lines.
            var currentUsers = this.GetAllLinesForCurrentFile(ImportFileType.UserList).Select(str => str["Id_Abn"]).Distinct().ToList();
            // Users in this list skip the comparison with the previous alias file in the first
            // branch below.
            var currentAddedUsers = this.GetFilteredAddedLines(ImportFileType.UserList).Select(str => str["Id_Abn"]).Distinct().ToList();

            // Anonymous-type items compare by the values of both properties, which is what lets
            // SequenceEqual below match alias rows from the two files.
            var currentAliases = this.GetAllLinesForCurrentFile(ImportFileType.UserAlias).Select(str => new
            {
                InnerNetworkIdentifier = str["Id_Abn"],
                Alias = str["Alias"]
            }).ToList();

            var previousAliases = this.GetAllLinesForPreviousFile(ImportFileType.UserAlias).Select(str => new
            {
                InnerNetworkIdentifier = str["Id_Abn"],
                Alias = str["Alias"]
            }).ToList();

            foreach (var existingUserId in currentUsers)
            {
                var id = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(existingUserId, DomainModel.User);
                // When the cache returns Guid.Empty, the user is skipped and gets no operation.
                if (id != Guid.Empty)
                {
                    // The operation is created up front but is only added to the result in one of
                    // the branches below. A user with no aliases in either file leaves it unused.
                    var operation = this.OperationFactory.CreateOperation(DomainModel.User, OperationMode.Update);
                    operation.OperationData.Add("Id", id);
                    // Both filters are deferred and run again on each Any, Select or SequenceEqual
                    // call.
                    var previousAliasesForUser = previousAliases.Where(i => i.InnerNetworkIdentifier == existingUserId);
                    var currentAliasesForUser = currentAliases.Where(i => i.InnerNetworkIdentifier == existingUserId);
                    
                    if (currentAddedUsers.Any(i => existingUserId == i) && currentAliasesForUser.Any())
                    {
                        operation.OperationData.Add("UserAliases", currentAliasesForUser.Select(i => i.Alias).ToList());
                        result.Add(operation);
                    }
                    else if (currentAliasesForUser.Any())
                    {
                        // The comparison is order-sensitive: previous aliases [a, b] and current
                        // [b, a] count as a change and resend [b, a].
                        if (!previousAliasesForUser.SequenceEqual(currentAliasesForUser)) 
                        {
                            operation.OperationData.Add("UserAliases", currentAliasesForUser.Select(i => i.Alias).ToList());
                            result.Add(operation);
                        }
                    }
                    else if (previousAliasesForUser.Any())
                    {
                        // An empty list is sent so that aliases present only in the previous file
                        // are cleared.
                        operation.OperationData.Add("UserAliases", new List<string>());
                        result.Add(operation);
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
