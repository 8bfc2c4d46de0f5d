/*
 * Builds the import preview messages for user operations: changed user properties, added users and
 * deleted users. GetMessage checks the operation mode and runs separate Update, Create and Delete
 * blocks, each of which appends to one list that is then returned. For Update and Delete, the
 * stored user is loaded through the base class from the Id field, and the stored values are
 * compared with the incoming operation data. One Update can yield several messages, for example a
 * rename together with an alias change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    internal class UserPropertiesProcessor : BaseChangesProcessor
    {
        public UserPropertiesProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations) : base(repository, operations)
        {
        }

        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            var messageList = new List<ImportOperationDto>();

            if (operation.ObjectType != DomainModel.User)
            {
                return messageList;
            }

            #region Обновление

            if (operation.OperationMode == OperationMode.Update)
            {
                var user = GetExistingEntityObject<User>(operation, "Id");

                // An Update whose user cannot be loaded yields an empty list.
                if (user == null)
                {
                    return messageList;
                }

                if (operation.OperationData.Contains("Name"))
                {
                    var newName = operation.OperationData.Get("Name").ToString();

                    // A Name equal to the stored one is not reported; "Beta" over a stored "Alpha"
                    // gives a message with the new name first and the old name second.
                    if (newName != user.Name)
                    {
                        messageList.Add(new ImportOperationDto(ImportAnalyzerCategories.UserPropertiesChangesCategory, DomainModel.User,
                            string.Format(ImportAnalyzerMessages.NameChangedMessage, newName, user.Name)));
                    }
                }

                // Aliases and the collective type identifier are reported when the field is
                // present, without comparing against stored values.
                if (operation.OperationData.Contains("UserAliases"))
                {
                    messageList.Add(new ImportOperationDto(ImportAnalyzerCategories.UserPropertiesChangesCategory, DomainModel.User,
                        string.Format(ImportAnalyzerMessages.UserAliasesChangedMessage, user.Name)));
                }

                if (operation.OperationData.Contains("CollectiveTypeIdentifier"))
                {
                    messageList.Add(new ImportOperationDto(ImportAnalyzerCategories.UserPropertiesChangesCategory, DomainModel.User,
                        string.Format(ImportAnalyzerMessages.UserCollectiveTypeIdentifierChangedMessage, user.Name)));
                }
            }

            #endregion

            #region Добавление

            if (operation.OperationMode == OperationMode.Create)
            {
                // A new user has no stored record, so the message takes Name directly from the
                // operation data and files it under added users.
                var newName = operation.OperationData.Get("Name").ToString();

                messageList.Add(new ImportOperationDto(ImportAnalyzerCategories.AddedUsersCategory, DomainModel.User, newName));
            }

            #endregion

            #region Удаление

            if (operation.OperationMode == OperationMode.Delete)
            {
                var user = GetExistingEntityObject<User>(operation, "Id");

                if (user == null)
                {
                    return messageList;
                }

                // The deleted user's name comes from the stored record, not from the operation
                // data.
                messageList.Add(new ImportOperationDto(ImportAnalyzerCategories.DeletedUsersCategory, DomainModel.User, user.Name));
            }

            #endregion

            return messageList;
        }
    }
}
