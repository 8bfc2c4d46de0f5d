/*
 * Turns an import operation on a user's membership in a division into a readable change message
 * for the import preview. GetMessage takes one operation at a time and loads the division and the
 * user it references through the base class. It produces at most one message, under the user
 * properties category.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Maps;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;
using Unity;
using NHibernate;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    internal class UserDivisionRegistrationProcessor : BaseChangesProcessor
    {
        public UserDivisionRegistrationProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations) : base(repository, operations)
        {
        }

        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            var messageList = new List<ImportOperationDto>();

            // Registration updates produce no message, so only non-Update modes such as Create or
            // Delete go on to the lookups.
            if (operation.ObjectType != DomainModel.UserDivisionRegistration || operation.OperationMode == OperationMode.Update)
            {
                return messageList;
            }

            var division = GetExistingEntityObject<Division>(operation, "Division");
            var user = GetExistingEntityObject<User>(operation, "User");

            // Both ends must resolve; if either lookup gives null, the list stays empty.
            if (division == null || user == null)
            {
                return messageList;
            }

            // Create selects the added-to-division text and any other remaining mode, such as
            // Delete, selects the removed-from-division text; the user name fills the first
            // placeholder and the division name the second.
            var userMessage = operation.OperationMode == OperationMode.Create ? ImportAnalyzerMessages.UserIsAddedtoDivisionMessage : ImportAnalyzerMessages.UserIsRemovedFromDivisionMessage;
            messageList.Add(new ImportOperationDto(ImportAnalyzerCategories.UserPropertiesChangesCategory, DomainModel.User, string.Format(userMessage, user.Name, division.Name)));

            return messageList;
        }
    }
}
