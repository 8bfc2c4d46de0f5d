/*
 * Base for request processors that turn a parsed RPL request into a list of IOperation objects
 * built through OperationFactory. ProcessRequest stores the request and its sender in instance
 * properties, then calls the subclass's ValidateRplRequest and ProcessRplRequest in that order,
 * and the protected helpers read those properties. Operations refer to one another by their Id
 * Guids; the helpers add each retrieve operation for a network, node or applied task ahead of the
 * create operation that names its Id. Identifiers are strings checked against an eight-hex-digit
 * pattern and split by DosNccFieldParser into a network number and an object identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
	internal abstract class RplRequestBaseInnerProcessor
	{
		/// <summary>
		/// Accepts exactly eight hex digits, optionally followed by a single 0: "0A1B2C3D" and
		/// "0A1B2C3D0" pass, while "0A1B2C3D1" and "A1B2C3D" fail.
		/// </summary>
		private const string ObjectIdentifierRegex = "(^[0-9A-Fa-f]{8}0?$)";
		private readonly Regex checkObjectIdentifier;

		protected RplRequestBaseInnerProcessor()
		{
			OperationFactory = new OperationFactory();
			checkObjectIdentifier = new Regex(ObjectIdentifierRegex, RegexOptions.Compiled);
		}

		protected OperationFactory OperationFactory { get; set; }
		/// <summary>
		/// Set by ProcessRequest, so it is only meaningful once a request is being processed; the
		/// factory reuses each processor instance, so this holds the sender of the most recent
		/// request.
		/// </summary>
		protected Workstation RequestSender { get; set; }
		/// <summary>
		/// Also replaced on every ProcessRequest call and read by most helpers below, which take
		/// their identifiers and lists from it.
		/// </summary>
		protected RplRequestContent RplRequestContent { get; set; }

		public RplRequestParserResult ProcessRequest(IEntityRepository repository, RplRequestContent rplRequestContent, Workstation requestSender)
		{
			RplRequestContent = rplRequestContent;
			RequestSender = requestSender;
			// Validation runs before processing, so a request rejected there never reaches
			// ProcessRplRequest.
			ValidateRplRequest(repository);
			return ProcessRplRequest(repository);
		}

		protected void CheckForOwnNetworkObject(string innerNetworkIdentifier, string propertyName)
		{
			// An empty or badly formatted identifier throws inside the parse before this
			// comparison is made.
			if (GetNetworkNumberFromInnerNetworkIdentifier(innerNetworkIdentifier) != RequestSender.NetworkNumber) {
				throw new RplRequestException(string.Format(Resources.NetworkNumberInIdentifierDoesNotCoincideWithNumberOfTheirNetwork, propertyName, innerNetworkIdentifier));
			}
		}

		protected IEnumerable<IOperation> CreateLinkNetworkNodesOperations(IOperation workstationOperation, Guid retrieveOwnNetworkOperationId, IList<string> linkedNetworkNodeInnerIds = null)
		{
			// A null list means the request's own NLID values are linked.
			if (linkedNetworkNodeInnerIds == null) {
				linkedNetworkNodeInnerIds = RplRequestContent.NlidList;
			}

			var operations = new List<IOperation>();
			// Seeding the cache with the sender's network means identifiers from the own network
			// add no retrieve-network operation. Example: own network 3 and NLIDs from networks 5,
			// 5 and 7 add one retrieve for 5 and one for 7.
			var retrieveNetworkOperationsCache = new Dictionary<int, Guid> { { RequestSender.NetworkNumber, retrieveOwnNetworkOperationId } };

			// The RUID node is linked only when both CUID and RUID are present, and it comes
			// before the NLID links.
			if (RplRequestContent.Cuid != null && RplRequestContent.Ruid != null) {
				operations.AddRange(GetCreateNetworkNodesLinkOperation(workstationOperation.Id, RplRequestContent.Ruid, RplRequestConsts.RUID, true, retrieveNetworkOperationsCache));
			}

			foreach (var linkedNetworkNodeInnerId in linkedNetworkNodeInnerIds) {
				operations.AddRange(GetCreateNetworkNodesLinkOperation(workstationOperation.Id, linkedNetworkNodeInnerId, RplRequestConsts.NLID, true, retrieveNetworkOperationsCache));
			}
			return operations;
		}

		/// <summary>
		/// Each code contributes a retrieve-applied-task operation followed by the registration
		/// that refers to it.
		/// </summary>
		protected IEnumerable<IOperation> CreateRegisterNetworkNodeInAppliedTasksOperations(IEnumerable<int> appCodeList, IOperation workstationOperation)
		{
			var operations = new List<IOperation>();
			foreach (var appCode in appCodeList) {
				operations.AddRange(GetRegisterNetworkNodeInAppliedTaskOperation(workstationOperation.Id, appCode));
			}
			return operations;
		}

		protected IEnumerable<IOperation> CreateRegisterNetworkNodeInAppliedTasksOperations(IEnumerable<AppliedTaskElement> appCodeList, IOperation workstationOperation)
		{
			var operations = new List<IOperation>();
			foreach (var appCode in appCodeList) {
				operations.AddRange(GetRegisterNetworkNodeInAppliedTaskOperation(workstationOperation.Id, appCode));
			}
			return operations;
		}

		protected int GetAppliedTaskNumber(string taskCode)
		{
			// A code whose number is not defined in AppliedTaskNumber is rejected with that number
			// in the message.
			int taskNumber = DosNccFieldParser.ConvertToInteger(taskCode, 0, 4);
			if (!Enum.IsDefined(typeof(AppliedTaskNumber), taskNumber)) {
				throw new RplRequestException(string.Format(Resources.FoundRoleWithCode, taskNumber));
			}
			return taskNumber;
		}

		protected IEnumerable<IOperation> GetCreateNetworkNodesLinkOperation(Guid getFirstNetworkNodeOperationId, string innerNetworkIdentifier, string fieldName, bool linkUsersOnMainCollectives, IDictionary<int, Guid> retrieveNetworkOperationsCache)
		{
			var operations = new List<IOperation>();
			// Returns a network retrieve only when the cache lacks that network, then the node
			// retrieve; Last therefore always picks the node.
			var getSecondNodeOperations = GetRetrieveNetworkObjectOperationByIdentifier(DomainModel.NetworkNode, innerNetworkIdentifier, fieldName, retrieveNetworkOperationsCache);
			var getSecondNetworkNodeOperation = getSecondNodeOperations.Last();

			var createNetworkNodesLinkOperation = OperationFactory.CreateOperation(DomainModel.NetworkNodesLink, OperationMode.Create);
			createNetworkNodesLinkOperation.OperationData.Add("FirstNetworkNode", getFirstNetworkNodeOperationId);
			createNetworkNodesLinkOperation.OperationData.Add("SecondNetworkNode", getSecondNetworkNodeOperation.Id);
			createNetworkNodesLinkOperation.OperationData.Add("LinkUsersOnMainCollectives", linkUsersOnMainCollectives);
			createNetworkNodesLinkOperation.UseSeparateContext = true;

			// The retrieves go first because the link operation refers to the second node's
			// operation Id.
			operations.AddRange(getSecondNodeOperations);
			operations.Add(createNetworkNodesLinkOperation);
			return operations;
		}

		protected IOperation GetCreateUserOperation(Guid retrieveOwnNetworkOperationId)
		{
			// USER wins over CN; if both are absent, Name is stored as null.
			var userName = RplRequestContent.User ?? RplRequestContent.CnAttribute;
			var createUserOperation = OperationFactory.CreateOperation(DomainModel.User, OperationMode.Create);
			createUserOperation.OperationData.Add("Name", userName);
			// Network holds the Id of the retrieve-own-network operation, not a network number.
			createUserOperation.OperationData.Add("Network", retrieveOwnNetworkOperationId);
			return createUserOperation;
		}

		protected int GetNetworkNumberFromInnerNetworkIdentifier(string innerNetworkIdentifier)
		{
			CheckInnerNetworkIdentifier(innerNetworkIdentifier);
			return DosNccFieldParser.GetNetworkNumberByInnerNetworkId(innerNetworkIdentifier);
		}

		protected T GetNetworkObjectByInnerNetworkIdentifier<T>(DomainModel domainModel, string innerNetworkIdentifier, IEntityRepository repository)
			where T : NetworkObject
		{
			// Queries the repository directly instead of building an operation; OfRealType keeps
			// only objects of type T, and FirstOrDefault yields null when nothing matches.
			var userQuery = new QueryObject(domainModel);
			userQuery.Filters.AddProperty("NetworkNumber", GetNetworkNumberFromInnerNetworkIdentifier(innerNetworkIdentifier));
			userQuery.Filters.AddProperty("InnerNetworkIdentifier", GetObjectIdentifierFromInnerNetworkIdentifier(innerNetworkIdentifier));

			return repository.GetEntityObjectsByQuery(userQuery).OfRealType<T>().FirstOrDefault();
		}

		protected T GetNetworkObjectByName<T>(DomainModel domainModel, string networkObjectName, IEntityRepository repository)
			where T : NetworkObject
		{
			var userQuery = new QueryObject(domainModel);
			// The name lookup is limited to the sender's network.
			userQuery.Filters.AddProperty("NetworkNumber", RequestSender.NetworkNumber);
			userQuery.Filters.AddProperty("Name", networkObjectName);

			return repository.GetEntityObjectsByQuery(userQuery).OfRealType<T>().FirstOrDefault();
		}

		protected int GetObjectIdentifierFromInnerNetworkIdentifier(string innerNetworkIdentifier)
		{
			CheckInnerNetworkIdentifier(innerNetworkIdentifier);
			return DosNccFieldParser.GetObjectIdentifierFromInnerNetworkIdentifier(innerNetworkIdentifier);
		}

		protected IEnumerable<IOperation> GetRegisterNetworkNodeInAppliedTaskOperation(Guid getNetworkNodeOperationId, int taskCode)
		{
			var operations = new List<IOperation>();
			var retrieveAppliedTask = GetRetrieveAppliedTaskByCode(taskCode);

			var addNetworkNodeInAppliedTaskOperation = OperationFactory.CreateOperation(DomainModel.AppliedTaskRegistration, OperationMode.Create);
			addNetworkNodeInAppliedTaskOperation.OperationData.Add("NetworkNode", getNetworkNodeOperationId);
			addNetworkNodeInAppliedTaskOperation.OperationData.Add("AppliedTask", retrieveAppliedTask.Id);
			addNetworkNodeInAppliedTaskOperation.UseSeparateContext = true;

			operations.Add(retrieveAppliedTask);
			operations.Add(addNetworkNodeInAppliedTaskOperation);
			return operations;
		}

		protected IEnumerable<IOperation> GetRegisterNetworkNodeInAppliedTaskOperation(Guid getNetworkNodeOperationId, AppliedTaskElement appliedTaskElement)
		{
			var operations = new List<IOperation>();
			var retrieveAppliedTask = GetRetrieveAppliedTaskByCode((int)appliedTaskElement.TaskCode);

			var addNetworkNodeInAppliedTaskOperation = OperationFactory.CreateOperation(DomainModel.AppliedTaskRegistration, OperationMode.Create);
			addNetworkNodeInAppliedTaskOperation.OperationData.Add("NetworkNode", getNetworkNodeOperationId);
			addNetworkNodeInAppliedTaskOperation.OperationData.Add("AppliedTask", retrieveAppliedTask.Id);
			// SpecialSymbol and PermissionLevel are added only when the element carries them.
			if (appliedTaskElement.SpecialSymbol != null) {
				addNetworkNodeInAppliedTaskOperation.OperationData.Add("SpecialSymbol", appliedTaskElement.SpecialSymbol.ToString());
			}
			if (appliedTaskElement.Value != null) {
				addNetworkNodeInAppliedTaskOperation.OperationData.Add("PermissionLevel", appliedTaskElement.Value.ToString());
			}
			if (appliedTaskElement.AdditionalProperties != null) {
				foreach (var pair in appliedTaskElement.AdditionalProperties) {
					// Each extra key is stored as its integer value in text, and a null value is
					// stored as null.
					addNetworkNodeInAppliedTaskOperation.OperationData.Add(((int)pair.Key).ToString(), pair.Value == null ? null : pair.Value.ToString());
				}
			}
			addNetworkNodeInAppliedTaskOperation.UseSeparateContext = true;

			operations.Add(retrieveAppliedTask);
			operations.Add(addNetworkNodeInAppliedTaskOperation);
			return operations;
		}

		protected IOperation GetRegisterUserOnNodeOperation(Guid createUserOpeationId, Guid createWorkstationOperationId)
		{
			var createRegistrationUserOnNodeOperation = OperationFactory.CreateOperation(DomainModel.Collective, OperationMode.Create);
			createRegistrationUserOnNodeOperation.OperationData.Add("LinkableNetworkObject", createUserOpeationId);
			createRegistrationUserOnNodeOperation.OperationData.Add("NetworkNode", createWorkstationOperationId);

			return createRegistrationUserOnNodeOperation;
		}

		protected IOperation GetRetrieveAppliedTaskByCode(int taskCode)
		{
			var retrieveAppliedTask = OperationFactory.CreateOperation(DomainModel.AppliedTask, OperationMode.Retrieve);
			retrieveAppliedTask.OperationData.Add("Code", taskCode);
			return retrieveAppliedTask;
		}

		protected IOperation GetRetrieveCoordinatorOperation(Guid retrieveOwnNetworkOperationId)
		{
			string innerNetworkIdentifier = null;
			string fieldName = null;

			// CUID takes precedence over RUID when both are set.
			if (RplRequestContent.Cuid != null) {
				innerNetworkIdentifier = RplRequestContent.Cuid;
				fieldName = RplRequestConsts.RUID;
			}
			else if (RplRequestContent.Ruid != null) {
				innerNetworkIdentifier = RplRequestContent.Ruid;
				fieldName = RplRequestConsts.RUID;
			}

			IOperation getCoordinatorOperation;

			// An identifier from another network throws; with neither field set, the coordinator
			// is retrieved by the sender's own coordinator Id.
			if (innerNetworkIdentifier != null) {
				getCoordinatorOperation = GetRetrieveNetworkObjectOperationByIdentifierFromOwnNetwork(DomainModel.Coordinator, innerNetworkIdentifier, fieldName, retrieveOwnNetworkOperationId);
			}
			else {
				getCoordinatorOperation = OperationFactory.CreateOperation(DomainModel.Coordinator, OperationMode.Retrieve);
				getCoordinatorOperation.OperationData.Add("Id", RequestSender.Coordinator.Id);
			}
			return getCoordinatorOperation;
		}

		protected IOperation GetRetrieveNetworkObjectOperationById(int networkObjectId, DomainModel domainModel)
		{
			var retrieveNetworkObjectOperation = OperationFactory.CreateOperation(domainModel, OperationMode.Retrieve);
			retrieveNetworkObjectOperation.OperationData.Add("Id", networkObjectId);

			return retrieveNetworkObjectOperation;
		}

		protected IEnumerable<IOperation> GetRetrieveNetworkObjectOperationByIdentifier(DomainModel objectType, string innerNetworkIdentifier, string fieldName, IDictionary<int, Guid> retrieveNetworkOperationsCache)
		{
			var networkNumber = GetNetworkNumberFromInnerNetworkIdentifier(innerNetworkIdentifier);
			var objectOnlineIdentifier = GetObjectIdentifierFromInnerNetworkIdentifier(innerNetworkIdentifier);

			var operations = new List<IOperation>();

			Guid retrieveNetworkOperationId;
			// The caller's dictionary is updated in place, so one network retrieve is shared by
			// every later call that passes the same dictionary.
			if (retrieveNetworkOperationsCache.ContainsKey(networkNumber)) {
				retrieveNetworkOperationId = retrieveNetworkOperationsCache[networkNumber];
			}
			else {
				var retrieveNetworkOperation = GetRetrieveNetworkOperation(networkNumber);
				retrieveNetworkOperationsCache.Add(networkNumber, retrieveNetworkOperation.Id);
				retrieveNetworkOperationId = retrieveNetworkOperation.Id;

				operations.Add(retrieveNetworkOperation);
			}

			var retrieveNetworkObjectOperation = OperationFactory.CreateOperation(objectType, OperationMode.Retrieve);
			retrieveNetworkObjectOperation.OperationData.Add("InnerNetworkIdentifier", objectOnlineIdentifier);
			retrieveNetworkObjectOperation.OperationData.Add("Network", retrieveNetworkOperationId);

			operations.Add(retrieveNetworkObjectOperation);

			return operations;
		}

		protected IOperation GetRetrieveNetworkObjectOperationByIdentifierFromOwnNetwork(DomainModel objectType, string innerNetworkIdentifier, string fieldName, Guid retrieveOwnNetworkOperationId)
		{
			var networkNumber = GetNetworkNumberFromInnerNetworkIdentifier(innerNetworkIdentifier);
			var objectOnlineIdentifier = GetObjectIdentifierFromInnerNetworkIdentifier(innerNetworkIdentifier);

			// Only own-network objects are accepted here, which is why the caller's own-network
			// operation Id can be used without a network retrieve.
			if (networkNumber != RequestSender.NetworkNumber) {
				throw new RplRequestException(string.Format(Resources.NetworkNumberInIdentifierDoesNotCoincideWithNumberOfTheirNetwork, fieldName, innerNetworkIdentifier));
			}
			
			var retrieveNetworkObjectOperation = OperationFactory.CreateOperation(objectType, OperationMode.Retrieve);
			retrieveNetworkObjectOperation.OperationData.Add("InnerNetworkIdentifier", objectOnlineIdentifier);
			retrieveNetworkObjectOperation.OperationData.Add("Network", retrieveOwnNetworkOperationId);

			return retrieveNetworkObjectOperation;
		}

		protected IOperation GetRetrieveNetworkOperation(int networkNumber)
		{
			var retrieveNetworkOperation = OperationFactory.CreateOperation(DomainModel.Network, OperationMode.Retrieve);
			retrieveNetworkOperation.OperationData.Add("Number", networkNumber);
			return retrieveNetworkOperation;
		}

		protected IOperation GetRetrieveOwnNetworkOperation()
		{
			var retrieveOwnNetworkOperation = OperationFactory.CreateOperation(DomainModel.Network, OperationMode.Retrieve);
			// Selects the network by the IsOwnNetwork flag rather than by number.
			retrieveOwnNetworkOperation.OperationData.Add("IsOwnNetwork", true);
			return retrieveOwnNetworkOperation;
		}

		protected abstract RplRequestParserResult ProcessRplRequest(IEntityRepository repository);
		protected abstract void ValidateRplRequest(IEntityRepository repository);

		private void CheckInnerNetworkIdentifier(string innerNetworkIdentifier)
		{
			// An empty identifier and a badly formatted one get different error messages.
			if (string.IsNullOrWhiteSpace(innerNetworkIdentifier)) {
				throw new RplRequestException(Resources.OnlineIDCanNotBeEmpty);
			}

			if (!checkObjectIdentifier.IsMatch(innerNetworkIdentifier)) {
				throw new RplRequestException(string.Format(Resources.OnlineIDHasAnInvalidFormat, innerNetworkIdentifier));
			}
		}
	}
}
