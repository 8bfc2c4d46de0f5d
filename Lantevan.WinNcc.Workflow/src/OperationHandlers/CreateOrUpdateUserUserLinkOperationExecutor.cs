/*
 * Creates or updates the link between two users named in the operation. ExecuteOperation checks
 * the mode, reads an optional LinkStatus number (required for Update) and resolves both users. It
 * then hands them to GetUsersLink, which finds the stored link or creates one and decides which
 * status to apply. A link that ends with status NotSet is removed through the first user before
 * the repository is saved. On any exception, NotifyAboutError builds the most specific message it
 * can from names, collective numbers or user ids, and the exception is rethrown.
 */
namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    using System;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Edm;
    using Properties;

    /// <summary>
    /// Provides methods for operation of creation of link between users or changing of the link between users.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.UsersLink, OperationMode = OperationMode.Create)]
    [OperationExecutor(ObjectType = DomainModel.UsersLink, OperationMode = OperationMode.Update)]
    public class CreateOrUpdateUserUserLinkOperationExecutor : BaseLinkOperationExecutor
    {
        /// <summary>
        /// The execute operation.
        /// </summary>
        /// <param name="operation">
        /// The operation.
        /// </param>
        /// <param name="cache">
        /// The cache.
        /// </param>
        /// <param name="repository">
        /// The repository.
        /// </param>
        /// <returns>
        /// Operation result.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown when unsupported operation mode or omitted mandatory arguments.
        /// </exception>
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // Declared outside the try so NotifyAboutError can use whichever users were resolved
            // before the failure. Both stay null if the failure came earlier.
            User user = null;
            User relatedUser = null;
            try
            {
                if (operation.OperationMode != OperationMode.Create && operation.OperationMode != OperationMode.Update)
                {
                    throw new ArgumentException(Resources.OperationTypeShouldBeCreationOrUpdate);
                }

                int statusNumber;
                LinkStatus? linkStatus = null;
                // The status arrives as an integer and is cast to LinkStatus. A C# enum cast does
                // not check that the number is a defined member.
                var linkStatusContainInParameters = this.TryGetValueFromOperationData("LinkStatus", operation, out statusNumber);
                if (linkStatusContainInParameters)
                {
                    linkStatus = (LinkStatus)statusNumber;
                }

                // Create may omit the status and leave linkStatus null. An Update without a
                // LinkStatus key, however, fails here with an ArgumentException.
                if (!linkStatusContainInParameters && operation.OperationMode == OperationMode.Update)
                {
                    throw new ArgumentException(Resources.StatusNotFoundInOperationParameters);
                }

                // The return values of both tried lookups are ignored; the null check below
                // decides the outcome.
                this.TryGetValueFromCacheByParameterName("FirstUser", operation, cache, repository, out user);
                this.TryGetValueFromCacheByParameterName("SecondUser", operation, cache, repository, out relatedUser);

                if (user == null || relatedUser == null)
                {
                    // An Update that sets status NotSet while a user cannot be resolved returns
                    // null, without saving. Every other case with a missing user throws.
                    if (operation.OperationMode == OperationMode.Update && linkStatus == LinkStatus.NotSet)
                    {
                        return null;
                    }

                    throw new ArgumentException(Resources.UserOrUsersOfLinkNotFound);
                }

                var link = GetUsersLink(user, relatedUser, linkStatus, repository, operation);

                // A link ending as NotSet is removed through the first user, yet the returned
                // result still carries the id and type of that link object.
                if (link.LinkStatus == LinkStatus.NotSet)
                {
                    user.RemoveLinkWithUser(relatedUser, repository);
                }

                repository.Save();

                return new OperationResult(link.Id, link.GetType());
            }
            catch (Exception)
            {
                NotifyAboutError(operation, user, relatedUser);

                throw;
            }
        }

        /// <summary>
        /// Gets users link
        /// </summary>
        /// <param name="firstUser">
        /// First user
        /// </param>
        /// <param name="secondUser">
        /// Second user
        /// </param>
        /// <param name="proposedStatus">
        /// Proposed link status
        /// </param>
        /// <param name="repository">
        /// The repository.
        /// </param>
        /// <param name="operation"> Operation </param>
        /// <returns>
        /// Object of type <see cref="UsersLink"/>
        /// </returns>
        private UsersLink GetUsersLink(User firstUser, User secondUser, LinkStatus? proposedStatus, IEntityRepository repository, IOperation operation)
        {
            // The status calculation applies only when at least one user belongs to a network that
            // is not the own network. For two users of the own network, linkStatus stays null and
            // the proposed status is not used in this method.
            var needToApproveUsers = !firstUser.Network.IsOwnNetwork || !secondUser.Network.IsOwnNetwork;

            bool autoAcceptLink;
            // AutoAcceptLink is optional, and the return value of the lookup is ignored.
            this.TryGetValueFromOperationData("AutoAcceptLink", operation, out autoAcceptLink);

            LinkStatus? linkStatus = null;
            var existigUsersLink = repository.GetUserLink(firstUser.Id, secondUser.Id);
            
            if (needToApproveUsers && proposedStatus.HasValue)
            {
                // A missing link counts as NotSet, so CalculateLinkStatus always gets a current
                // status to combine with the proposed one.
                var currentLinkStatus = existigUsersLink == null ? LinkStatus.NotSet : existigUsersLink.LinkStatus;
                linkStatus = CalculateLinkStatus(currentLinkStatus, proposedStatus.Value);
            }

            // With no stored link, a new one is made through the first user, passing the
            // calculated status (possibly null) and the auto-accept flag. An existing link is
            // changed only when a status was calculated.
            if (existigUsersLink == null)
            {
                existigUsersLink = firstUser.LinkWithUser(secondUser, repository, linkStatus, autoAcceptLink);
            }
            else if (linkStatus.HasValue)
            {
                // With auto-accept on, a calculated EnabledInTrustedNetwork is stored as Enabled.
                // Any other status, or auto-accept off, is stored exactly as calculated.
                existigUsersLink.SetLinkStatus(autoAcceptLink && linkStatus.Value == LinkStatus.EnabledInTrustedNetwork ? LinkStatus.Enabled : linkStatus.Value, repository);
            }

            return existigUsersLink;
        }

        /// <summary>
        /// Notifies about error.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="firstUser"> First user. </param>
        /// <param name="secondUser"> Second user. </param>
        private void NotifyAboutError(IOperation operation, User firstUser, User secondUser)
        {
            // The preferred message uses the user names from the operation data. It is raised only
            // when both names are non-empty.
            string firstUserName;
            TryGetValueFromOperationData("FirstObjectName", operation, out firstUserName);
            
            string secondUserName;
            TryGetValueFromOperationData("SecondObjectName", operation, out secondUserName);

            if (!string.IsNullOrEmpty(firstUserName) && !string.IsNullOrEmpty(secondUserName))
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, firstUserName, secondUserName, operation.OperationMode));
                return;
            }

            // Like the name lookups above, these are tried, so a missing value does not throw
            // inside the error path.
            string firstCollectiveNumber;
            TryGetValueFromOperationData("FirstCollectiveNumber", operation, out firstCollectiveNumber);
            string secondCollectiveNumber;
            TryGetValueFromOperationData("SecondCollectiveNumber", operation, out secondCollectiveNumber);

            // Collective numbers are read as strings and are used only when both are non-empty.
            if (!string.IsNullOrEmpty(firstCollectiveNumber) && !string.IsNullOrEmpty(secondCollectiveNumber))
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageForLinkOperation(operation.ObjectType, firstCollectiveNumber, secondCollectiveNumber, operation.OperationMode));
                return;
            }

            // The last resort uses the ids of the resolved users. If either user was not resolved,
            // no message is raised and the caller sees only the rethrown exception.
            if (firstUser != null && secondUser != null)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageForLinkOperation(operation.ObjectType, firstUser.Id, secondUser.Id, operation.OperationMode));
            }
        }
    }
}
