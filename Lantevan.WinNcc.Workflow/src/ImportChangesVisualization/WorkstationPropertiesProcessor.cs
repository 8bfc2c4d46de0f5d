/*
 * Builds the import preview messages for workstation operations: changed external addresses,
 * renames, changed network addresses and newly added nodes. For Update, GetMessage loads the
 * stored workstation from the Id field and compares it with the operation data. For Create, it
 * reads the new name, and other modes give an empty list. For a network address change, it
 * rebuilds the full address from three parts: the stored network number, a coordinator number
 * taken from the operation, a resolved coordinator or the stored value, and the incoming number on
 * the coordinator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Maps;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;
using Unity;
using NHibernate;

namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    internal class WorkstationPropertiesProcessor : BaseChangesProcessor
    {
        #region Конструкторы

        public WorkstationPropertiesProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations) : base(repository, operations)
        {
        }

        #endregion

        #region Переопределение членов BaseChangesProcessor

        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            var messageList = new List<ImportOperationDto>();

            // Operations on other object types produce nothing, and so do Delete operations, which
            // no block here handles.
            if (operation.ObjectType != DomainModel.Workstation)
            {
                return messageList;
            }

            #region Обновление

            if (operation.OperationMode == OperationMode.Update)
            {
                var workstation = GetExistingEntityObject<Workstation>(operation, "Id");

                if (workstation == null)
                {
                    return messageList;
                }

                // Either address field on its own is enough to report a change, and the values are
                // not compared with the stored ones; when both fields are present, a single
                // message is still produced.
                if (operation.OperationData.Contains("SmtpAddress") || operation.OperationData.Contains("MftpAddress"))
                {
                    messageList.Add(new ImportOperationDto(ImportAnalyzerCategories.WorkstationPropertiesChangesCategory, DomainModel.Workstation,
                        string.Format(ImportAnalyzerMessages.ExternalAddressesChangedMessage, workstation.Name)));
                }

                if (operation.OperationData.Contains("Name"))
                {
                    var newName = operation.OperationData.Get("Name").ToString();

                    // Only a real rename is reported; the format receives the new name first and
                    // the stored name second.
                    if (newName != workstation.Name)
                    {
                        messageList.Add(new ImportOperationDto(ImportAnalyzerCategories.WorkstationPropertiesChangesCategory, DomainModel.Workstation,
                            string.Format(ImportAnalyzerMessages.NameChangedMessage, newName, workstation.Name)));
                    }
                }
                
                if (operation.OperationData.Contains("NumberOnCoordinator"))
                {
                    // Stays the stored coordinator number when the operation carries neither the
                    // coordinator number nor a coordinator reference.
                    var coordinatorNumber = workstation.CoordinatorNumber; 

                    // An explicit CoordinatorNumber takes precedence over a Coordinator reference
                    // when both are present; the value must be a boxed int, otherwise the cast
                    // throws.
                    if (operation.OperationData.Contains("CoordinatorNumber")) 
                    {
                        coordinatorNumber = (int)operation.OperationData.Get("CoordinatorNumber");
                    } 
                    else if (operation.OperationData.Contains("Coordinator"))
                    {
                        // A coordinator reference that cannot be resolved gives null here, and the
                        // network address change is then not reported.
                        var coordinator = GetExistingEntityObject<Coordinator>(operation, "Coordinator");

                        if (coordinator == null)
                        {
                            // Returning here keeps any address or name messages already added to
                            // the list.
                            return messageList;
                        }
                        
                        coordinatorNumber = coordinator.NumberInsideNetwork;
                    }
                    // Each part is written as at least four upper-case hex digits, e.g. network
                    // 4660, coordinator 1 and number 10 give "12340001000A".
                    var vipNetAddress = string.Format("{0:X4}{1:X4}{2:X4}", workstation.NetworkNumber,
                        coordinatorNumber, operation.OperationData.Get("NumberOnCoordinator"));

                    // This is an exact ordinal string comparison, so the stored address counts as
                    // unchanged only when it has the same upper-case, zero-padded form.
                    if (vipNetAddress != workstation.NetworkAddress)
                    {
                        // The format receives the workstation name, then the new address, then the
                        // stored address.
                        messageList.Add(new ImportOperationDto(ImportAnalyzerCategories.WorkstationPropertiesChangesCategory, DomainModel.Workstation,
                            string.Format(ImportAnalyzerMessages.VipNetAddressChangedMessage, workstation.Name, vipNetAddress, workstation.NetworkAddress)));
                    }
                }
            }

            #endregion

            #region Добавление

            if (operation.OperationMode == OperationMode.Create)
            {
                // Create reads Name directly from the operation data and files the node under
                // added network nodes.
                var newName = operation.OperationData.Get("Name").ToString();

                messageList.Add(new ImportOperationDto(ImportAnalyzerCategories.AddedNetworkNodesCategory, DomainModel.Workstation, newName));
            }

            #endregion

            return messageList;
        }

        #endregion
    }
}
