/*
 * Root of the request data contracts: each new instance gets its own RequestId, and the KnownType
 * list tells the data contract serializer which subclasses may appear wherever a BaseRequest is
 * declared.
 */
using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests
{
    // A derived request passed through a BaseRequest-typed member deserializes only if its type is
    // listed here, so a new request class must be added or serialization fails with an unknown
    // type error. InitialNetworkDeploymentRequest and CalculateChangesInImportRequest are named by
    // namespace path because they live outside the Requests namespace.
    [KnownType(typeof(Lantevan.WinNcc.Contracts.DataContracts.InitialNetworkDeploymentRequest))]
    [KnownType(typeof(RemoveUserFromDivisionRequest))]
    [KnownType(typeof(RemoveUserFromNetworkNodeRequest))]
    [KnownType(typeof(RegisterUserOnNetworkNodeRequest))]
    [KnownType(typeof(RegisterNodeInNetworkGroupRequest))]
    [KnownType(typeof(ReplaceAppliedTaskRegistrationRequest))]
    [KnownType(typeof(CreateAppliedTaskRegistrationRequest))]
    [KnownType(typeof(CreateInterserverChannelRequest))]
    [KnownType(typeof(AssociationModificationRequest))]
    [KnownType(typeof(CreateLinkBetweenNetworkGroupsAndNodesRequest))]
    [KnownType(typeof(CreateWorkstationRequest))]
    [KnownType(typeof(CreateLinkBetweenNetworkGroupsRequest))]
    [KnownType(typeof(DeleteNetworkGroupRequest))]
    [KnownType(typeof(DeleteNodeFromGroupRequest))]
    [KnownType(typeof(DeleteLinkBetweenNetworkGroupsAndNodesRequest))]
    [KnownType(typeof(ModifyDnsSegmentRequest))]
    [KnownType(typeof(UpdateSettingsRequest))]
    [KnownType(typeof(UpdateLicenseConstraintsRequest))]
    [KnownType(typeof(ObjectModificationRequest))]
    [KnownType(typeof(ModifyNetworkNodeRequest))]
    [KnownType(typeof(NetworkRemovalRequest))]
    [KnownType(typeof(TemplateApplyingRequest))]
    [KnownType(typeof(CreateWithTemplatesRequest))]
    [KnownType(typeof(DeleteDnsSegmentRequest))]
    [KnownType(typeof(DeleteLinkBetweenNetworkGroupsRequest))]
    [KnownType(typeof(RemoveInterserverChannelRequest))]
    [KnownType(typeof(DeleteSoftwareUpdateRequest))]
    [KnownType(typeof(ClearLastProcessedImportRequest))]
    [KnownType(typeof(ImportRejectionRequest))]
    [KnownType(typeof(AddNetworkObjectsToExportRequest))]
    [KnownType(typeof(DeleteNetworkObjectsFromExportRequest))]
    [KnownType(typeof(CreateObjectRequest))]
    [KnownType(typeof(ModifyObjectRequest))]
    [KnownType(typeof(DeleteObjectRequest))]
    [KnownType(typeof(LinkUserWithDivisionRequest))]
    [KnownType(typeof(LinkUserWithUserRequest))]
    [KnownType(typeof(RemoveLinkBetweenNetworkNodesRequest))]
    [KnownType(typeof(CreateLinkBetweenNetworkNodesRequest))]
    [KnownType(typeof(RemoveLinkBetweenUsersRequest))]
    [KnownType(typeof(LinksByTemplateUserRequest))]
    [KnownType(typeof(RemoveLinkBetweenUserAndDivisionRequest))]
    [KnownType(typeof(RemoveUserRequest))]
    [KnownType(typeof(ModifyUserRequest))]
    [KnownType(typeof(Contracts.QueryObject.CalculateChangesInImportRequest))]
    [KnownType(typeof(CancelRequest))]
    [KnownType(typeof(CheckConflictsRequest))]
    [KnownType(typeof(DictionaryRequest))]
    [KnownType(typeof(CreateDictionariesRequest))]
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    public class BaseRequest: IRequest
    {
        // Gives every new request a fresh Guid. The data contract serializer does not run this
        // constructor, so a received request keeps the RequestId written by the sender, filled in
        // through the private setter.
        public BaseRequest()
        {
            RequestId = Guid.NewGuid();
        }

        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        [DataMember]
        public Guid RequestId { get; private set; }
    }
}
