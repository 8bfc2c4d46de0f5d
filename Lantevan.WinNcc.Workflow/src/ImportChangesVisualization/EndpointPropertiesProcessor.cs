/*
 * Turns one imported endpoint operation into change notices by comparing its data with the
 * endpoint already stored in the repository. Operations on other object types give an empty list.
 * An Update passes the found endpoint and one shared list through four helpers, which append in a
 * fixed order: external addresses, name, network address, tunnel count. A Create adds one
 * added-nodes notice with the new name. Every Update notice uses the coordinator properties
 * category but the endpoint domain.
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
    /// Содержит правила обработки изменения параметров конечных узлов.
    /// </summary>
    internal class EndpointPropertiesProcessor : BaseChangesProcessor
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// <see cref="EndpointPropertiesProcessor" />.
        /// </summary>
        /// <param name="repository">
        /// Репозиторий прикладных объектов ИКБ.
        /// </param>
        /// <param name="operations">
        /// Коллекция загружаемых операций.
        /// </param>
        public EndpointPropertiesProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations)
            : base(repository, operations)
        {
        }

        /// <inheritdoc/>
        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            var messages = new List<ImportOperationDto>();
            // Both sides are cast to long, so the check compares the numeric values of the object
            // type and the endpoint domain.
            if ((long)operation.ObjectType != (long)DomainModel.Endpoint)
            {
                return messages;
            }

            if (operation.OperationMode == OperationMode.Update)
            {
                // The endpoint is found through the "Id" key. A null result ends the Update early,
                // since each helper reads the endpoint's stored properties.
                var endpoint = GetExistingEntityObject<Endpoint>(operation, "Id");
                if (endpoint == null)
                {
                    return messages;
                }

                // The order of these calls sets the order of the notices in the returned list.
                AddSmtpAddressChange(messages, operation, endpoint);
                AddNameChange(messages, operation, endpoint);
                AddNumberOnCoordinatorChange(messages, operation, endpoint);
                AddTunnelsCountChange(messages, operation, endpoint);
            }

            if (operation.OperationMode == OperationMode.Create)
            {
                var name = operation.OperationData.Get("Name").ToString();
                messages.Add(new ImportOperationDto(ImportAnalyzerCategories.AddedNetworkNodesCategory, DomainModel.Endpoint, name));
            }

            return messages;
        }

        /// <summary>
        /// A notice is added only when the incoming name differs from the stored one under an
        /// ordinal, case-sensitive compare.
        /// </summary>
        private static void AddNameChange(List<ImportOperationDto> list, IOperation operation, Endpoint endpoint)
        {
            if (operation.OperationData.Contains("Name"))
            {
                var endpointName = operation.OperationData.Get("Name").ToString();
                if (endpointName != endpoint.Name)
                {
                    list.Add(new ImportOperationDto(ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory, DomainModel.Endpoint,
                        string.Format(ImportAnalyzerMessages.NameChangedMessage, endpointName, endpoint.Name)));
                }
            }
        }

        /// <summary>
        /// This is reported when either address key is present, without comparing any values.
        /// </summary>
        private static void AddSmtpAddressChange(List<ImportOperationDto> list, IOperation operation, Endpoint endpoint)
        {
            if (operation.OperationData.Contains("SmtpAddress") || operation.OperationData.Contains("MftpAddress"))
            {
                list.Add(new ImportOperationDto(ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory, DomainModel.Endpoint,
                    string.Format(ImportAnalyzerMessages.ExternalAddressesChangedMessage, endpoint.Name)));
            }
        }

        /// <summary>
        /// The value is unboxed directly, so it must be stored as an int. The notice shows the new
        /// count before the old one.
        /// </summary>
        private static void AddTunnelsCountChange(List<ImportOperationDto> list, IOperation operation, Endpoint endpoint)
        {
            if (operation.OperationData.Contains("TunnelsCount"))
            {
                var newTunnelsCount = (int)operation.OperationData.Get("TunnelsCount");
                if (newTunnelsCount != endpoint.TunnelsCount)
                {
                    list.Add(new ImportOperationDto(ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory, DomainModel.Endpoint,
                        string.Format(ImportAnalyzerMessages.TunnelsCountChangedMessage, endpoint.Name, newTunnelsCount, endpoint.TunnelsCount)));
                }
            }
        }

        /// <summary>
        /// This helper is an instance method because it resolves the coordinator reference through
        /// the base class lookup. The middle address group is chosen by precedence: an explicit
        /// "CoordinatorNumber", then the referenced coordinator's number, then the endpoint's
        /// stored coordinator number.
        /// </summary>
        private void AddNumberOnCoordinatorChange(List<ImportOperationDto> list, IOperation operation, Endpoint endpoint)
        {
            if (operation.OperationData.Contains("NumberOnCoordinator"))
            {
                // When neither key is present the middle group stays the stored coordinator number.
                var numberInsideNetwork = endpoint.CoordinatorNumber;
                // This key is checked first, so it wins when both it and a "Coordinator" reference
                // are present.
                if (operation.OperationData.Contains("CoordinatorNumber"))
                {
                    numberInsideNetwork = (int)operation.OperationData.Get("CoordinatorNumber");
                }
                else if (operation.OperationData.Contains("Coordinator"))
                {
                    // A coordinator reference that cannot be resolved gives null here, and the
                    // address change is then not reported.
                    var coordinator = GetExistingEntityObject<Coordinator>(operation, "Coordinator");
                    if (coordinator == null)
                    {
                        return;
                    }

                    numberInsideNetwork = coordinator.NumberInsideNetwork;
                }

                // The address is network number, coordinator number and number on coordinator,
                // each as four uppercase hex digits. For example, network 0x0010, coordinator
                // number 3 and number on coordinator 0x2A give "00100003002A".
                var newVipNetAddress = $"{endpoint.NetworkNumber:X4}{numberInsideNetwork:X4}{operation.OperationData.Get("NumberOnCoordinator"):X4}";
                if (newVipNetAddress != endpoint.NetworkAddress)
                {
                    list.Add(new ImportOperationDto(ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory, DomainModel.Endpoint,
                        string.Format(ImportAnalyzerMessages.VipNetAddressChangedMessage, endpoint.Name, newVipNetAddress, endpoint.NetworkAddress)));
                }
            }
        }
    }
}
