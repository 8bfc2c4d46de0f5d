/*
 * Turns one import operation on a collective into at most one ImportOperationDto that says a user
 * or division was registered on, or removed from, a network node. It resolves the node and the
 * linked object through the base class's GetExistingEntityObject, which accepts either a plain id
 * or the Guid of a create operation in the same package. It then picks the category, domain model
 * and message text from the object's kind and the operation mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    /// <summary>
    /// Класс, обрабатывающий результаты распаковки пакета обновления для операций с коллективами.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1656:BuiltInTypeAliasNameMustBeginWithCapital", Justification = "Внутренний класс, предназначенный для использования внутри библиотеки.")]
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1649:FileNameMustMatchTypeName", Justification = "Внутренний класс, предназначенный для использования внутри библиотеки.")]
    internal class CollectiveProcessor : BaseChangesProcessor
    {
        /// <summary>
        /// Конструктор с параметрами.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="operations">Операции для пакета обновлений.</param>
        public CollectiveProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations)
            : base(repository, operations)
        {
        }

        /// <summary>
        /// Метод для получения списка DTO, содержащих данные об объектах, операции с которыми обрабатывает класс.
        /// </summary>
        /// <param name="operation">Текущая операция (операция с коллективом).</param>
        /// <returns>Список DTO сообщений.</returns>
        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            // Every early exit except the Legacy one returns this same empty list.
            var changesList = new List<ImportOperationDto>();

            // Only operations on a Collective that are not updates go on; all others give an empty
            // result.
            if (operation.ObjectType != DomainModel.Collective 
                || operation.OperationMode == OperationMode.Update)
            {
                return changesList;
            }

            // Operations tagged "Legacy" produce no message.
            if (operation.Tag == "Legacy")
            {
                return Enumerable.Empty<ImportOperationDto>();
            }

            // Either lookup yields null when its property holds an empty Guid or when the
            // repository has no object for the resolved id.
            var node = this.GetExistingEntityObject<NetworkNode>(operation, "NetworkNode");
            var networkObject = this.GetExistingEntityObject<LinkableNetworkObject>(operation, "LinkableNetworkObject");

            // Without both the node and the object, the message can't be built, so the result
            // stays empty.
            if (node == null || networkObject == null)
            {
                return changesList;
            }

            // Any linked object that is not a User is reported as a division.
            var defaultCategory = networkObject is User
                                      ? ImportAnalyzerCategories.UserPropertiesChangesCategory
                                      : ImportAnalyzerCategories.DivisionPropertiesChangesCategory;

            var defaultDomainModel = networkObject is User
                                         ? DomainModel.User
                                         : DomainModel.Division;

            // Updates were excluded above, so every mode except Create gets the removal message.
            var defaultMessage = operation.OperationMode == OperationMode.Create 
                ? ImportAnalyzerMessages.UserOrDivisionRegisteredOnNodeMessage 
                : ImportAnalyzerMessages.UserOrDivisionIsRemovedFromNodeMessage;

            // The format takes the object name first and the node name second, for example user
            // "Ivanov" and node "N1".
            changesList.Add(new ImportOperationDto(defaultCategory, defaultDomainModel, 
                string.Format(defaultMessage, networkObject.Name, node.Name)));

            return changesList;
        }
    }
}
