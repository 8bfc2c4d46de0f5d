/*
 * Builds error message text for failed operations. It picks a resource template by object type,
 * association type or operation mode and fills it with names, collective numbers or ids. Private
 * helpers turn a DomainModel into its quoted resource description, an OperationMode into its
 * resource description and an entity into its name. Unhandled cases differ by method: most return
 * null, while GetNotExistingErrorMessage returns an empty string, so callers must test for the
 * matching value.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Entities.Interfaces;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.Messaging
{
    public class OperationMessageBuilder
    {
        public string GetErrorMessageByOperation(DomainModel objectType, EntityKeyObject entityObject, OperationMode operationMode)
        {
            // The name comes from GetObjectName, which gives an empty string for a null entity or
            // one that is not INamedEntity2. Even then the with-name template is used, unlike the
            // string overload below.
            return string.Format(Resources.UnsuccessOperationOnObjectWithName, GetOperationModeName(operationMode), GetObjectTypeName(objectType), GetObjectName(entityObject));
        }

        public string GetErrorMessageByOperation(DomainModel objectType, string entityObjectName, OperationMode operationMode)
        {
            // A null, empty or whitespace-only name switches to the template without a name slot.
            // For example, "" yields UnsuccessOperationOnObject filled with only the mode and the
            // quoted type.
            return string.IsNullOrWhiteSpace(entityObjectName)
                ? string.Format(Resources.UnsuccessOperationOnObject, GetOperationModeName(operationMode), GetObjectTypeName(objectType))
                : string.Format(Resources.UnsuccessOperationOnObjectWithName, GetOperationModeName(operationMode), GetObjectTypeName(objectType), entityObjectName);
        }

        public string GetErrorMessageByOperation(DomainModel objectType, string firstName, string secondName, OperationMode operationMode)
        {
            // Each listed DomainModel selects its own template, with firstName and secondName
            // filling the slots after the operation mode name. Any type not listed here returns
            // null.
            if (objectType == DomainModel.User)
                return string.Format(Resources.UnsuccessUserRegistrationWithNameInUserGroupWithName, GetOperationModeName(operationMode), firstName, secondName);

            if (objectType == DomainModel.NetworkNode)
                return string.Format(Resources.UnsuccessOperationOnNodeRegistrationInRoleWithName, GetOperationModeName(operationMode), firstName, secondName);

            if (objectType == DomainModel.Collective)
                return string.Format(Resources.UnsuccessUserRegistrationOrUserGroupWithNameOnNodeWithName, GetOperationModeName(operationMode), firstName, secondName);

            if (objectType == DomainModel.UsersLink)
                return string.Format(Resources.UnsuccessUserLinkWithUser, GetOperationModeName(operationMode), firstName, secondName);

            if (objectType == DomainModel.UserDivisionLink)
                return string.Format(Resources.UnsuccessUserLinkWithUserGroup, GetOperationModeName(operationMode), firstName, secondName);

            return null;
        }

        public string GetErrorMessageByOperation(AssociationType asssociationType, string firstName, string secondName, OperationMode operationMode)
        {
            // Only the node-to-network-group association is handled. Its two templates take just
            // the two names, without the operation mode; any other mode returns null.
            if (asssociationType != AssociationType.NetworkNodeWithNetworkGroup)
                return null;
            if (operationMode == OperationMode.CreateAssociation)
                return string.Format(Resources.UnsuccessNodeWithNameAdditionToNetworkGroupWithName, firstName, secondName);
            if (operationMode == OperationMode.DeleteAssociation)
                return string.Format(Resources.NodeWithNameNotFoundInNetworkGoupWithName, firstName, secondName);
            return null;
        }
        public string GetErrorMessageForLinkOperation(DomainModel objectType, string firstCollectiveNumber, string secondCollectiveNumber, OperationMode operationMode)
        {
            // Takes collective numbers as strings; the overload below takes integer object ids and
            // uses different templates for the same two types.
            if (objectType == DomainModel.UsersLink)
                return string.Format(Resources.UnsuccessUsersLinkOperation, GetOperationModeName(operationMode), firstCollectiveNumber, secondCollectiveNumber);
            if (objectType == DomainModel.UserDivisionLink)
                return string.Format(Resources.UnsuccessLinkOperatinBetweenUserAndUserGroup, GetOperationModeName(operationMode), firstCollectiveNumber, secondCollectiveNumber);
            return null;
        }

        public string GetErrorMessageForLinkOperation(DomainModel objectType, int firstLinkableObjectId, int secondLinkableObjectId, OperationMode operationMode)
        {
            if (objectType == DomainModel.UsersLink)
                return string.Format(Resources.UnsuccessUsersLinkingOperation, GetOperationModeName(operationMode), firstLinkableObjectId, secondLinkableObjectId);
            if (objectType == DomainModel.UserDivisionLink)
                return string.Format(Resources.UnsuccessLinkOperationBetweenUserWithIdAndUserGoupeWithId, GetOperationModeName(operationMode), firstLinkableObjectId, secondLinkableObjectId);
            return null;
        }

        public string GetNotExistingErrorMessage(DomainModel objectType, string firstName, string secondName, OperationMode operationMode)
        {
            // operationMode is not used here. Types other than the three listed return
            // string.Empty instead of null.
            if (objectType == DomainModel.User)
                return string.Format(Resources.UserRegistrationInUserGroupNotFound, firstName, secondName);

            if (objectType == DomainModel.NetworkNode)
                return string.Format(Resources.NetworkNodeNotRegistredInRole, firstName, secondName);

            if (objectType == DomainModel.Collective)
                return string.Format(Resources.UserRegistrationOnNodeNotFound, firstName, secondName);
            return string.Empty;
        }


        public string GetNotExistingObjectErrorMessage<T>(IOperation operation) where T : EntityKeyObject
        {
            // typeof(T).Name gives the CLR class name of the generic argument. For example, T =
            // NetworkNode inserts "NetworkNode", not a resource description.
            return string.Format(Resources.DataAboutObjectNotFound, typeof (T).Name, GetObjectTypeName(operation.ObjectType), GetOperationModeName(operation.OperationMode));
        }

        public string GetNotExistingOperationExecutorErrorMessage(IOperation operation)
        {
            return string.Format(Resources.ExecutorForObjectTypeNotFound, GetObjectTypeName(operation.ObjectType), GetOperationModeName(operation.OperationMode));
        }

        public string GetNotExistingValueFromOperationDataErrorMessage(string parameterName, IOperation operation)
        {
            // The argument order here is parameter name, mode, then type. This differs from the
            // executor message above, which puts type before mode.
            return string.Format(Resources.CouldNotGetParameterValueInCacheObjects, parameterName, GetOperationModeName(operation.OperationMode), GetObjectTypeName(operation.ObjectType));
        }

        private string GetObjectName(EntityKeyObject entityObject)
        {
            string objectName = string.Empty;
            // The as cast yields null both for a null argument and for entities without
            // INamedEntity2, so either case keeps the empty name.
            var namedEntity = entityObject as INamedEntity2;
            if (namedEntity != null)
            {
                objectName = namedEntity.Name;
            }                       
            return objectName;
        }

        private string GetObjectTypeName(DomainModel objectType)
        {
            // The description is wrapped in single quotes so the type name stands out inside the
            // message.
            return string.Format("'{0}'", objectType.GetResourceDescription());
        }

        private string GetOperationModeName(OperationMode operationMode)
        {
            return operationMode.GetResourceDescription();
        }

    }
}
