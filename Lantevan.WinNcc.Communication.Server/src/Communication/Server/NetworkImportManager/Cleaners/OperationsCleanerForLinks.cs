/*
 * Adjusts an import's operation list for three link kinds: Collective, UserDivisionRegistration
 * and AppliedTaskRegistration. Both public methods change the caller's list in place and reject
 * any other link type. CleanOperationsForExistingLinks removes non-mandatory update operations for
 * links the cache already holds. AddOperationsForDeletion appends delete operations for the links
 * the cache marks for deletion, skipping any link that touches an object already named in the
 * given delete operations. Private helpers map each link type to its DomainModel and to the two
 * data keys that hold the end identifiers; those key names must match between reading and writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.Cleaners
{
    /// <summary>
    /// Класс, производящий очистку операций обновления от несущестующих объектов.
    /// </summary>
    public class OperationsCleanerForLinks : IOperationsCleanerForLinks
    {
        /// <summary>
        /// Source of existing links, links to delete and stored operations by identifier; shared by
        /// both public methods.
        /// </summary>
        private readonly IImportOperationCache cache;

        /// <summary>
        /// Связи, для которых следует выполнить проверку.
        /// </summary>
        private readonly AssociationType[] types = new AssociationType[]
        {
            AssociationType.Collective,
            AssociationType.UserDivisionRegistration,
            AssociationType.AppliedTaskRegistration
        };

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="cache">Кэш.</param>
        public OperationsCleanerForLinks(IImportOperationCache cache)
        {
            this.cache = cache;
        }

        /// <summary>
        /// Добавить операции для удаления.
        /// </summary>
        /// <param name="operations">Операции.</param>
        /// <param name="type">Тип.</param>
        /// <param name="deleteOperations">Операции удаления сетевых объектов.</param>
        public void AddOperationsForDeletion(IList<IOperation> operations, AssociationType type, IEnumerable<IOperation> deleteOperations)
        {
            // InterserverChannel and any other unlisted type are refused before the cache is
            // queried.
            if (!this.types.Contains(type))
            {
                throw new ArgumentException(Resources.WrongTypeOfLink);
            }

            // Each link is a pair of object identifiers, Item1 and Item2, as taken by
            // IsLinkForDeletedObject and CreateOperation.
            var links = this.cache.GetLinksToDelete(type);

            foreach (var link in links)
            {
                // A link is skipped if either end matches any identifier found in the network
                // object delete operations.
                if (!IsLinkForDeletedObject(link, deleteOperations))
                {
                    // New delete operations go to the end of the caller's list, so the list grows
                    // by at most the number of links returned.
                    var operation = this.CreateOperation(link.Item1, link.Item2, type);
                    operations.Add(operation);
                }
            }
        }

        /// <summary>
        /// Очистить операции обновления связей от уже существующих элементов.
        /// </summary>
        /// <param name="operations">Список операций обновления.</param>
        /// <param name="type">Тип.</param>
        public void CleanOperationsForExistingLinks(IList<IOperation> operations, AssociationType type)
        {
            if (!this.types.Contains(type))
            {
                throw new ArgumentException(Resources.WrongTypeOfLink);
            }

            // For example, Collective gives DomainModel.Collective with keys LinkableNetworkObject
            // and NetworkNode, and UserDivisionRegistration gives User and Division.
            var domainType = this.GetDomainModel(type);
            var firstIdentifier = this.GetFirstIdentifierName(type);
            var secondIdentifier = this.GetSecondIdentifierName(type);

            // ToArray takes a snapshot because the loop below removes items from the same list,
            // and enumerating a List<T> while removing from it would throw; mandatory operations
            // are never selected and so never removed.
            var linkOperations =
                operations
                .Where(item => item.ObjectType == domainType && item.OperationMode == OperationMode.Update)
                .Where(x => !x.IsMandatory).ToArray();

            foreach (var op in linkOperations)
            {
                // Both values must be boxed Guids under the keys chosen above, or the unboxing
                // cast throws.
                var firstObjectId = (Guid)op.OperationData.Get(firstIdentifier);
                var secondObjectId = (Guid)op.OperationData.Get(secondIdentifier);

                if (this.cache.IsLinkExists(firstObjectId, secondObjectId, type))
                {
                    // Only operations whose link the cache already has are dropped; updates for
                    // new links stay in the list.
                    operations.Remove(op);
                }
            }
        }

        /// <summary>
        /// Является ли связь связью с удаляемым объектом.
        /// </summary>
        /// <param name="link">Связь.</param>
        /// <param name="deleteOperations">Операции удаления сетевых объектов.</param>
        /// <returns>Флаг.</returns>
        private static bool IsLinkForDeletedObject(Tuple<Guid, Guid> link, IEnumerable<IOperation> deleteOperations)
        {
            // Every data value of every delete operation is tried, whatever its key; a value
            // counts if its string form parses as a Guid. For example, a delete with Id X matches
            // the link (X, Y) as well as (Y, X).
            foreach (var operation in deleteOperations)
            {
                foreach (var pair in operation.OperationData)
                {
                    Guid identifier;
                    if (Guid.TryParse(pair.Value.ToString(), out identifier))
                    {
                        if (identifier == link.Item1 || identifier == link.Item2)
                        {
                            return true;
                        }
                    }
                }
            }

            // Also reached when deleteOperations is empty, so then no link is skipped.
            return false;
        }

        /// <summary>
        /// Создать операцию.
        /// </summary>
        /// <param name="firstIdentifier">Идентификатор первого объекта.</param>
        /// <param name="secondIdentifier">Идентификатор второго объекта.</param>
        /// <param name="type">Тип связи.</param>
        /// <returns>Операция.</returns>
        private IOperation CreateOperation(Guid firstIdentifier, Guid secondIdentifier, AssociationType type)
        {
            var domainType = this.GetDomainModel(type);
            var operation = new OperationBase(domainType, OperationMode.Delete);
            // The cached operation for the first end decides the key order in the Fill methods,
            // and its Id is what goes into the data.
            var firstOperation = this.cache.GetOperationById(firstIdentifier);

            // Any type that is neither Collective nor UserDivisionRegistration takes the task
            // branch; because of the guard in AddOperationsForDeletion, only
            // AppliedTaskRegistration gets here.
            if (type == AssociationType.Collective)
            {
                this.FillOperationDataForCollective(firstOperation, operation, secondIdentifier);
            }
            else if (type == AssociationType.UserDivisionRegistration)
            {
                this.FillOperationDataForDivisionRegistration(firstOperation, operation, secondIdentifier);
            }
            else
            {
                this.FillOperationDataForTaskRegistration(firstOperation, operation, secondIdentifier);
            }

            return operation;
        }

        /// <summary>
        /// Заполнить данные операции для КТС.
        /// </summary>
        /// <param name="firstOperation">Первая операция.</param>
        /// <param name="operation">Вторая операция.</param>
        /// <param name="secondIdentifier">Второй идентификатор.</param>
        private void FillOperationDataForCollective(IOperation firstOperation, OperationBase operation, Guid secondIdentifier)
        {
            // A User or NetworkGroup first end becomes LinkableNetworkObject and the second
            // becomes NetworkNode; any other first end swaps them. For example, a Workstation W
            // linked to a user U gives LinkableNetworkObject U and NetworkNode W.
            if (firstOperation.ObjectType == DomainModel.User ||
                firstOperation.ObjectType == DomainModel.NetworkGroup)
            {
                operation.OperationData.Add("LinkableNetworkObject", firstOperation.Id);
                operation.OperationData.Add("NetworkNode", secondIdentifier);
            }
            else
            {
                operation.OperationData.Add("LinkableNetworkObject", secondIdentifier);
                operation.OperationData.Add("NetworkNode", firstOperation.Id);
            }
        }

        /// <summary>
        /// Заполнить данные операции для записи подразделения.
        /// </summary>
        /// <param name="firstOperation">Первая операция.</param>
        /// <param name="operation">Вторая операция.</param>
        /// <param name="secondIdentifier">Второй идентификатор.</param>
        private void FillOperationDataForDivisionRegistration(IOperation firstOperation, OperationBase operation, Guid secondIdentifier)
        {
            // The User key gets the user end whichever position it held in the cached link; the
            // other end becomes Division.
            if (firstOperation.ObjectType == DomainModel.User)
            {
                operation.OperationData.Add("User", firstOperation.Id);
                operation.OperationData.Add("Division", secondIdentifier);
            }
            else
            {
                operation.OperationData.Add("User", secondIdentifier);
                operation.OperationData.Add("Division", firstOperation.Id);
            }
        }

        /// <summary>
        /// Заполнить данные операции для прикладных задач.
        /// </summary>
        /// <param name="firstOperation">Первая операция.</param>
        /// <param name="operation">Вторая операция.</param>
        /// <param name="secondIdentifier">Второй идентификатор.</param>
        private void FillOperationDataForTaskRegistration(IOperation firstOperation, OperationBase operation, Guid secondIdentifier)
        {
            // An AppliedTask first end keeps its place; otherwise the second identifier is taken
            // as the task and the first as the node.
            if (firstOperation.ObjectType == DomainModel.AppliedTask)
            {
                operation.OperationData.Add("AppliedTask", firstOperation.Id);
                operation.OperationData.Add("NetworkNode", secondIdentifier);
            }
            else
            {
                operation.OperationData.Add("AppliedTask", secondIdentifier);
                operation.OperationData.Add("NetworkNode", firstOperation.Id);
            }
        }

        /// <summary>
        /// Получить модель.
        /// </summary>
        /// <param name="type">Тип.</param>
        /// <returns>Домен.</returns>
        private DomainModel GetDomainModel(AssociationType type)
        {
            // InterserverChannel and unknown values map to None; the public guards keep them from
            // reaching here.
            switch (type)
            {
                case AssociationType.UserDivisionRegistration:
                    return DomainModel.UserDivisionRegistration;
                case AssociationType.AppliedTaskRegistration:
                    return DomainModel.AppliedTaskRegistration;
                case AssociationType.Collective:
                    return DomainModel.Collective;
                case AssociationType.InterserverChannel:
                default:
                    return DomainModel.None;
            }
        }

        /// <summary>
        /// Получить имя первого идентификатора.
        /// </summary>
        /// <param name="type">Тип.</param>
        /// <returns>Идентификатор.</returns>
        private string GetFirstIdentifierName(AssociationType type)
        {
            // Collective takes the else branch, so its first key is LinkableNetworkObject,
            // matching FillOperationDataForCollective.
            var result = string.Empty;
            if (type == AssociationType.UserDivisionRegistration)
            {
                result = "User";
            }
            else if (type == AssociationType.AppliedTaskRegistration)
            {
                result = "AppliedTask";
            }
            else
            {
                result = "LinkableNetworkObject";
            }

            return result;
        }

        /// <summary>
        /// Получить имя второго идентификатора.
        /// </summary>
        /// <param name="type">Тип.</param>
        /// <returns>Имя идентификатора.</returns>
        private string GetSecondIdentifierName(AssociationType type)
        {
            // Both Collective and AppliedTaskRegistration use NetworkNode as their second key.
            var result = string.Empty;
            if (type == AssociationType.UserDivisionRegistration)
            {
                result = "Division";
            }
            else
            {
                result = "NetworkNode";
            }

            return result;
        }
    }
}
