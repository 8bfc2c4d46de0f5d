/*
 * Turns changes in user-to-group membership between the previous and current UserList files into
 * create and delete operations for UserDivisionRegistration. Initialization rebuilds both
 * membership lists from the files. It must run before the two query methods, which read those
 * fields, and Analyze calls it first on every run. Pairs present only in the previous list yield
 * delete operations, pairs present only in the current list yield create operations, and the
 * deletes come first in the result. A pair yields nothing when its user or its linked object
 * cannot be resolved through the operation cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Предоставляет методы для анализа данных регистрации пользователя в сегментах
    /// </summary>
    public class UserDivisionRegistrationAnalyzer : ImportEntityAnalyzerBase
    {
        #region private properties

        /// <summary>
        /// Membership pairs rebuilt by Initialization on each Analyze call; both are null until the
        /// first call.
        /// </summary>
        private List<NetworkObjectImport> divisionsCurrent;
        private List<NetworkObjectImport> divisionsPrevious;

        #endregion 

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр объекта <see cref="UserDivisionRegistrationAnalyzer"/>.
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
        public UserDivisionRegistrationAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache,
            IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
        }

        #endregion

        #region Overrides of ImportEntityAnalyzerBase

        /// <summary>
        /// Производит проверку данных. При необходимости изменяет входные данные и возвращает дополненные изменения.
        /// </summary>
        /// <returns>
        /// Возвращает контейнер операций с данными из анализируемого файла.
        /// </returns>
        public override IOperationContainer Analyze()
        {
            IOperationContainer result = new OperationContainerBase();

            this.Initialization();
            // Both queries are lazy, so their filtering and cache lookups run only when
            // enumerated, which must happen after Initialization has filled both lists.
            result.AddRange(GetDeleteOperations());
            result.AddRange(GetCreateOperations());
            
            return result;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A current pair counts as new when Compare returns false against every previous pair.
        /// Pairs that fail to resolve come back null and are filtered out.
        /// </summary>
        private IEnumerable<IOperation> GetCreateOperations()
        {
            return divisionsCurrent
                .Where(item => !divisionsPrevious.Any(it => it.Compare(item)))
                .Select(GetRegisterUserInDivisionOperation)
                .Where(x => x != null);
        }

        /// <summary>
        /// Works like GetCreateOperations in reverse: previous pairs with no match among the
        /// current pairs become unregister operations, and nulls are dropped.
        /// </summary>
        private IEnumerable<IOperation> GetDeleteOperations()
        {
            return divisionsPrevious
                .Where(item => !divisionsCurrent.Any(it => it.Compare(item)))
                .Select(GetUnregisterUserFromDivisionOperation)
                .Where(x => x != null);
        }

        private IOperation GetRegisterUserInDivisionOperation(NetworkObjectImport networkObject)
        {
            IOperation operation = null;
            // Both lookups must succeed: the user's entity id, and the id of the linkable object
            // found by the pair's group number, which is stored under the Division key.
            var userId = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(networkObject.InnerNetworkIdentifier, DomainModel.User);
            var operationId = this.OperationCache.GetLinkableNetworkObjectByCollectiveTypeNumber(networkObject.CollectiveTypeIdentifier);
            if (userId != Guid.Empty && operationId != Guid.Empty)
            {
                operation = this.OperationFactory.CreateOperation(DomainModel.UserDivisionRegistration, OperationMode.Create);
                operation.OperationData.Add("User", userId);
                operation.OperationData.Add("Division", operationId);
                // New registrations are always created with IsOpen set to true.
                operation.OperationData.Add("IsOpen", true);
            }
            return operation;
        }

        private IOperation GetUnregisterUserFromDivisionOperation(NetworkObjectImport networkObject)
        {
            IOperation operation = null;
            var userId = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(networkObject.InnerNetworkIdentifier, DomainModel.User);
            var operationId = this.OperationCache.GetLinkableNetworkObjectByCollectiveTypeNumber(networkObject.CollectiveTypeIdentifier);
            if (userId != Guid.Empty && operationId != Guid.Empty)
            {
                var divisionOperation = this.OperationCache.GetOperationById(operationId);

                // Если тип удаляемого объекта не является сегментом, то удаляем ссылку на объект без доп. действий для пользователя. 
                // Это необходимо для удаления ссылок на пользователей из других объектов (устройства, направления исключения и т.д.)
                if (divisionOperation.ObjectType != DomainModel.Division)
                {
                    // operation is still null here, so the null filter in GetDeleteOperations
                    // drops this pair.
                    return operation;
                }

                operation = this.OperationFactory.CreateOperation(DomainModel.UserDivisionRegistration, OperationMode.Delete);
                operation.OperationData.Add("User", userId);
                operation.OperationData.Add("Division", operationId);
            }
            return operation;
        }

        private void Initialization()
        {
            this.divisionsCurrent = new List<NetworkObjectImport>();
            this.divisionsPrevious = new List<NetworkObjectImport>();

            // Only groups with more than one line and more than one distinct Id_Abn are kept, and
            // every line of a kept group becomes a pair. Example: group G with lines U1, U2 gives
            // pairs (G, U1) and (G, U2); group H with lines U3, U3 gives none; group K with a
            // single line gives none.
            this.divisionsCurrent.AddRange(this.GetAllLinesForCurrentFile(ImportFileType.UserList)
                .GroupBy(obj => obj["Id_UG"])
                .Where(group => group.Count() > 1 && group.GroupBy(item => item["Id_Abn"]).Count() > 1)
                .SelectMany(item => item)
                .Select(item => new NetworkObjectImport(string.Empty, item["Id_UG"], item["Id_Abn"])));

            // Because the same filter applies to the previous file, a group that shrinks to one
            // user produces delete operations. Example: previous G with U1, U2 and current G with
            // only U1 unregisters both U1 and U2, provided they resolve.
            this.divisionsPrevious.AddRange(this.GetAllLinesForPreviousFile(ImportFileType.UserList)
                .GroupBy(obj => obj["Id_UG"])
                .Where(group => group.Count() > 1 && group.GroupBy(item => item["Id_Abn"]).Count() > 1)
                .SelectMany(item => item)
                .Select(item => new NetworkObjectImport(string.Empty, item["Id_UG"], item["Id_Abn"])));
        }
        #endregion
    }
}
