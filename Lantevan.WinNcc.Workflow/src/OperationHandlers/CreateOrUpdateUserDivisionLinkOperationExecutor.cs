/*
 * Creates, updates or removes a link between a user and a division. ExecuteOperation reads an
 * optional LinkStatus (required for Update) and resolves the user and the division.
 * GetUserDivisionLink then finds or makes the link, and computes a new status only when either
 * side is outside its own network. A link whose status ends as NotSet is deleted before the single
 * Save. On any other failure, NotifyAboutError builds the error message from the best identifiers
 * it can find, and the exception is rethrown.
 */
using System.Data.Entity.Core;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;
using System;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    [OperationExecutor(
        ObjectType = DomainModel.UserDivisionLink,
        OperationMode = OperationMode.Create)]
    [OperationExecutor(
        ObjectType = DomainModel.UserDivisionLink,
        OperationMode = OperationMode.Update)]
    public class CreateOrUpdateUserDivisionLinkOperationExecutor : BaseLinkOperationExecutor
    {
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache,
            IEntityRepository repository)
        {
            // Declared outside the try so NotifyAboutError receives whatever was resolved; each
            // stays null if the failure comes earlier.
            User user = null;
            Division division = null;
            try
            {
                if (operation.OperationMode != OperationMode.Create
                    && operation.OperationMode != OperationMode.Update)
                {
                    throw new ArgumentException(Resources.OperationTypeShouldBeCreationOrUpdate);
                }

                int statusValue;
                LinkStatus? proposedStatus = null;
                // Create may omit the status and Update may not. The raw integer is cast directly
                // to LinkStatus.
                var isSucceded = this.TryGetValueFromOperationData<int>("LinkStatus", operation, out statusValue);
                if (isSucceded)
                {
                    proposedStatus = (LinkStatus)statusValue;
                }

                if (!isSucceded && operation.OperationMode == OperationMode.Update)
                {
                    throw new ArgumentException(Resources.StatusNotFoundInOperationParameters);
                }

                // This inner try covers only the two lookups, so only a missing user or division
                // can lead to the skip below.
                try
                {
                    // Параметры операции пользователя.
                    user = this.GetValueFromCacheByParameterName<User>("User", operation, cache, repository);

                    // Параметры операции подразделения.
                    division = this.GetValueFromCacheByParameterName<Division>("Division", operation, cache,
                        repository);
                }
                catch (ObjectNotFoundException e)
                {
                    // Если связь удаляется, а один из объектов уже не существует, операция пропускается.
                    if (operation.OperationMode == OperationMode.Update
                        && proposedStatus == LinkStatus.NotSet)
                    {
                        WinNccLogger.WriteWarning(e.Message, "DomainLogic");
                        // Returning here skips the outer catch, so no error message is raised and
                        // the result is null.
                        return null;
                    }
                    // Any other missing-object case goes to the outer catch, which reports the
                    // error and rethrows.
                    throw;
                }

                var link = GetUserDivisionLink(user, division, proposedStatus, repository, operation);
                // GetUserDivisionLink may have set NotSet; the delete and any status change are
                // then stored by the same Save.
                if (link.LinkStatus == LinkStatus.NotSet)
                {
                    repository.Delete(link);
                }

                repository.Save();
                return new OperationResult(link.Id, link.GetType());
            }
            catch (Exception)
            {
                NotifyAboutError(operation, user, division);
                throw;
            }
        }

        /// <summary>
        /// Получает связь пользователя и подразделения.
        /// </summary>
        /// <param name="user">Пользователь.</param>
        /// <param name="division">Подразделение.</param>
        /// <param name="proposedStatus">Статус связи.</param>
        /// <param name="repository">Хранилище.</param>
        /// <returns>Связь.</returns>
        private UserDivisionLink GetUserDivisionLink(
                        User user, 
            Division division, 
            LinkStatus? proposedStatus, 
            IEntityRepository repository, 
            IOperation operation)
        {
            // True when at least one side's network is not its own network; only such links get a
            // computed status.
            var isInnerLink = !user.Network.IsOwnNetwork || !division.Network.IsOwnNetwork;

            bool autoAcceptLink = false;
            this.TryGetValueFromOperationData<bool>("AutoAcceptLink", operation, out autoAcceptLink);

            LinkStatus? linkStatus = null;

            var link = repository.GetUserDivisionLink(user.Id, division.Id);

            // When both sides are in their own networks, linkStatus stays null. A new link is then
            // created with a null status, and an existing link keeps its status.
            if (isInnerLink && proposedStatus.HasValue)
            {
                // A missing link counts as NotSet, so CalculateLinkStatus always gets a current
                // value.
                var currentStatus = link == null ? LinkStatus.NotSet : link.LinkStatus;
                linkStatus = CalculateLinkStatus(currentStatus, proposedStatus.Value);
            }

            if (link == null)
            {
                link = user.LinkWithDivision(division, repository, linkStatus, autoAcceptLink);
            }
            else if (linkStatus.HasValue)
            {
                // With AutoAcceptLink set, a computed EnabledInTrustedNetwork is stored as
                // Enabled; otherwise the computed status is stored as it is.
                link.SetLinkStatus(autoAcceptLink && linkStatus.Value == LinkStatus.EnabledInTrustedNetwork ? LinkStatus.Enabled : linkStatus.Value, repository);
            }
            return link;
        }

        private void NotifyAboutError(
                IOperation operation, 
                User user,
                Division division)
        {
            string login;
            this.TryGetValueFromOperationData<string>("FirstObjectName", operation, out login);
            string divisionName;
            this.TryGetValueFromOperationData<string>("SecondObjectName", operation, out divisionName);
            // Identifiers are tried in order: names from the operation, then collective numbers,
            // then the resolved ids. A message is raised only for the first pair in which both
            // values are present.
            if (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(divisionName))
            {
                this.RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(
                    operation.ObjectType,
                    login,
                    divisionName,
                    operation.OperationMode));
                return;
            }

            // Like the name lookups, these lookups are tried, so a missing value does not throw
            // inside the error path.
            string userCollectiveNumber;
            this.TryGetValueFromOperationData<string>("FirstCollectiveNumber", operation, out userCollectiveNumber);
            string divisionCollectiveNumber;
            this.TryGetValueFromOperationData<string>(
                "SecondCollectiveNumber",
                operation,
                out divisionCollectiveNumber);
            if (!string.IsNullOrEmpty(userCollectiveNumber) && !string.IsNullOrEmpty(divisionCollectiveNumber))
            {
                this.RaiseMessageGenerated(MessageBuilder.GetErrorMessageForLinkOperation(
                    operation.ObjectType,
                    userCollectiveNumber,
                    divisionCollectiveNumber,
                    operation.OperationMode));
                return;
            }

            // If neither pair was sent and a lookup failed, one of these is null and no message is
            // raised.
            if (user != null && division != null)
            {
                this.RaiseMessageGenerated(MessageBuilder.GetErrorMessageForLinkOperation(
                    operation.ObjectType,
                    user.Id,
                    division.Id,
                    operation.OperationMode));
            }
        }
    }
}
