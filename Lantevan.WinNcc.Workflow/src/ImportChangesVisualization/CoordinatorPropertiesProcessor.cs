/*
 * Turns one imported coordinator operation into a list of change notices by comparing the
 * operation's data with the coordinator already stored in the repository. Operations on any other
 * object type give an empty list. An Update is checked key by key (external addresses, name,
 * address built from the number inside the network, and tunnel count), and each check adds at most
 * one notice. A Create adds a single notice under the added-nodes category that carries the new
 * name, and other modes add nothing.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Helpers;

namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    /// <summary>
    /// Содержит правила обработки изменения параметров координаторов.
    /// </summary>
    internal class CoordinatorPropertiesProcessor : BaseChangesProcessor
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// <see cref="CoordinatorPropertiesProcessor" />.
        /// </summary>
        /// <param name="repository">
        /// Репозиторий прикладных объектов ИКБ.
        /// </param>
        /// <param name="operations">
        /// Коллекция загружаемых операций.
        /// </param>
        public CoordinatorPropertiesProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations)
            : base(repository, operations)
        {
        }

        /// <inheritdoc/>
        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            var messages = new List<ImportOperationDto>();
            if (operation.ObjectType != DomainModel.Coordinator)
            {
                return messages;
            }

            if (operation.OperationMode == OperationMode.Update)
            {
                // The stored coordinator is found through the "Id" key. If it cannot be resolved,
                // the Update yields no notices at all, because every check below needs its current
                // values.
                var coordinator = GetExistingEntityObject<Coordinator>(operation, "Id");
                if (coordinator == null)
                {
                    return messages;
                }

                // This is reported on the presence of either key alone. Unlike the checks below,
                // it does not compare old and new values.
                if (operation.OperationData.Contains("SmtpAddress") || operation.OperationData.Contains("MftpAddress"))
                {
                    messages.Add(new ImportOperationDto(ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory, DomainModel.Coordinator,
                        string.Format(ImportAnalyzerMessages.ExternalAddressesChangedMessage, coordinator.Name)));
                }

                // A notice appears only when the new name differs from the stored one. The
                // comparison is an ordinal, case-sensitive string compare.
                if (operation.OperationData.Contains("Name"))
                {
                    var newName = operation.OperationData.Get("Name").ToString();
                    if (newName != coordinator.Name)
                    {
                        messages.Add(new ImportOperationDto(ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory, DomainModel.Coordinator,
                            string.Format(ImportAnalyzerMessages.NameChangedMessage, newName, coordinator.Name)));
                    }
                }

                if (operation.OperationData.Contains("NumberInsideNetwork"))
                {
                    // The address is three four-digit uppercase hex groups: the stored network
                    // number, the new number inside the network, and a zero group. For example,
                    // network 0x1A2B with number 5 gives "1A2B00050000". It is compared as an
                    // exact string, so a stored address that differs only in letter case still
                    // counts as a change.
                    var newVipNetAddress = $"{coordinator.NetworkNumber:X4}{operation.OperationData.Get("NumberInsideNetwork"):X4}{0:X4}";
                    if (newVipNetAddress != coordinator.NetworkAddress)
                    {
                        messages.Add(new ImportOperationDto(ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory, DomainModel.Coordinator,
                            string.Format(ImportAnalyzerMessages.VipNetAddressChangedMessage, coordinator.Name, newVipNetAddress, coordinator.NetworkAddress)));
                    }
                }

                if (operation.OperationData.Contains("TunnelsCount"))
                {
                    // The cast unboxes, so the stored value must be a boxed int, or an
                    // InvalidCastException is thrown.
                    var newTunnelsCount = (int)operation.OperationData.Get("TunnelsCount");
                    if (newTunnelsCount != coordinator.TunnelsCount)
                    {
                        messages.Add(new ImportOperationDto(ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory, DomainModel.Coordinator,
                            string.Format(ImportAnalyzerMessages.TunnelsCountChangedMessage, coordinator.Name, newTunnelsCount, coordinator.TunnelsCount)));
                    }
                }
            }

            if (operation.OperationMode == OperationMode.Create)
            {
                // "Name" is read without a Contains check, so a Create operation must carry it.
                var name = operation.OperationData.Get("Name").ToString();
                messages.Add(new ImportOperationDto(ImportAnalyzerCategories.AddedNetworkNodesCategory, DomainModel.Coordinator, name));
            }

            return messages;
        }
    }
}
