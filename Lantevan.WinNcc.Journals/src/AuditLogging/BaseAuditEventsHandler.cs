/*
 * Turns a batch of domain events into audit records. GetActionRecord first stores the repository,
 * the event batch and sourceId in fields. It then picks the main event, reads the source's name,
 * identifier and type from it, and gets the audit event types. It collects participants from the
 * matching events and builds one AuditActionData per event type. Subclasses replace the virtual
 * hooks, and those hooks read the stored fields, so they only work inside that call.
 * ChangedProperties is filled from the main event before the event types are asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;

namespace Lantevan.WinNcc.Journals.AuditLogging
{
	// Several association kinds map to one audit type: MFTP address, own IP address and DNS name
	// additions and deletions on any node kind all become NetworkNodeAdressParametersChange, so
	// adding and removing such values are journaled alike.
	[AuditEventsHandler(AssociationType.None, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.CoordinatorAddition, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Added, DomainModel.Workstation, AuditEventType.WorkstationAddition, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Added, DomainModel.User, AuditEventType.UserAddition, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Added, DomainModel.Division, AuditEventType.DivisionAddition, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.CoordinatorDeletion, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Deleted, DomainModel.Workstation, AuditEventType.WorkstationDeletion, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Deleted, DomainModel.User, AuditEventType.UserDeletion, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Deleted, DomainModel.Division, AuditEventType.DivisionDeletion, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Added, DomainModel.NetworkGroup, AuditEventType.NetworkGroupAddition, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Added, DomainModel.TemplateContainer, AuditEventType.ViPNetTemplateAddition, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.TemplateContainer, AuditEventType.ViPNetTemplateChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Deleted, DomainModel.TemplateContainer, AuditEventType.ViPNetTemplateDeletion, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.UserDivisionRegistration, DomainEventType.Added, DomainModel.User, AuditEventType.UserToDivisionAddition, new[] { DomainModel.Division })]
	[AuditEventsHandler(AssociationType.UserDivisionRegistration, DomainEventType.Deleted, DomainModel.User, AuditEventType.UserFromDivisionDeletion, new[] { DomainModel.Division })]
	[AuditEventsHandler(AssociationType.UserWithDivision, DomainEventType.Added, DomainModel.User, AuditEventType.UserLinkToDivisionAddition, new[] { DomainModel.Division })]
	[AuditEventsHandler(AssociationType.UserWithDivision, DomainEventType.Deleted, DomainModel.User, AuditEventType.UserLinkToDivisionDeletion, new[] { DomainModel.Division })]
	[AuditEventsHandler(AssociationType.UserWithDivision, DomainEventType.Added, DomainModel.Division, AuditEventType.DivisionWithUserLinkAddition, new[] { DomainModel.User })]
	[AuditEventsHandler(AssociationType.UserWithDivision, DomainEventType.Deleted, DomainModel.Division, AuditEventType.DivisionWithUserLinkDeletion, new[] { DomainModel.User })]
	[AuditEventsHandler(AssociationType.UserWithUserAlias, DomainEventType.Added, DomainModel.User, AuditEventType.UserAliasesChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.Collective, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.UsersToNetworkNodeAddition, new[] { DomainModel.User })]
	[AuditEventsHandler(AssociationType.Collective, DomainEventType.Added, DomainModel.Workstation, AuditEventType.UsersToNetworkNodeAddition, new[] { DomainModel.User })]
	[AuditEventsHandler(AssociationType.Collective, DomainEventType.Added, DomainModel.Endpoint, AuditEventType.UsersToNetworkNodeAddition, new[] { DomainModel.User })]
	[AuditEventsHandler(AssociationType.Collective, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.UsersFromNetworkNodeDeletion, new[] { DomainModel.User })]
	[AuditEventsHandler(AssociationType.Collective, DomainEventType.Deleted, DomainModel.Workstation, AuditEventType.UsersFromNetworkNodeDeletion, new[] { DomainModel.User })]
	[AuditEventsHandler(AssociationType.Collective, DomainEventType.Deleted, DomainModel.Endpoint, AuditEventType.UsersFromNetworkNodeDeletion, new[] { DomainModel.User })]
	[AuditEventsHandler(AssociationType.AppliedTaskRegistration, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.RoleToNetworkNodeAddition, new[] { DomainModel.AppliedTask })]
	[AuditEventsHandler(AssociationType.AppliedTaskRegistration, DomainEventType.Added, DomainModel.Workstation, AuditEventType.RoleToNetworkNodeAddition, new[] { DomainModel.AppliedTask })]
	[AuditEventsHandler(AssociationType.AppliedTaskRegistration, DomainEventType.Added, DomainModel.Endpoint, AuditEventType.RoleToNetworkNodeAddition, new[] { DomainModel.AppliedTask })]
	[AuditEventsHandler(AssociationType.AppliedTaskRegistration, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.RoleFromNetworkNodeDeletion, new[] { DomainModel.AppliedTask })]
	[AuditEventsHandler(AssociationType.AppliedTaskRegistration, DomainEventType.Deleted, DomainModel.Workstation, AuditEventType.RoleFromNetworkNodeDeletion, new[] { DomainModel.AppliedTask })]
	[AuditEventsHandler(AssociationType.AppliedTaskRegistration, DomainEventType.Deleted, DomainModel.Endpoint, AuditEventType.RoleFromNetworkNodeDeletion, new[] { DomainModel.AppliedTask })]
	[AuditEventsHandler(AssociationType.NetworkNodeMftpAddress, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.NetworkNodeMftpAddress, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.NetworkNodeMftpAddress, DomainEventType.Added, DomainModel.Workstation, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.NetworkNodeMftpAddress, DomainEventType.Deleted, DomainModel.Workstation, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.NetworkNodeMftpAddress, DomainEventType.Added, DomainModel.Endpoint, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.NetworkNodeMftpAddress, DomainEventType.Deleted, DomainModel.Endpoint, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.OwnIPAddressNetworkNode, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.OwnIPAddressNetworkNode, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.OwnIPAddressNetworkNode, DomainEventType.Added, DomainModel.Workstation, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.OwnIPAddressNetworkNode, DomainEventType.Deleted, DomainModel.Workstation, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.OwnIPAddressNetworkNode, DomainEventType.Added, DomainModel.Endpoint, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.OwnIPAddressNetworkNode, DomainEventType.Deleted, DomainModel.Endpoint, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.DnsNameNetworkNode, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.DnsNameNetworkNode, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.DnsNameNetworkNode, DomainEventType.Added, DomainModel.Workstation, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.DnsNameNetworkNode, DomainEventType.Deleted, DomainModel.Workstation, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.DnsNameNetworkNode, DomainEventType.Added, DomainModel.Endpoint, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.DnsNameNetworkNode, DomainEventType.Deleted, DomainModel.Endpoint, AuditEventType.NetworkNodeAdressParametersChange, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.WorkstationIPCoordinator, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.WorkstationIPServerChange, new[] { DomainModel.Coordinator }, DomainModel.Workstation)]
	[AuditEventsHandler(AssociationType.WorkstationIPCoordinator, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.WorkstationIPServerChange, new[] { DomainModel.Coordinator }, DomainModel.Workstation)]
	[AuditEventsHandler(AssociationType.CoordinatorWithTunnelIPRange, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.TunnelIpRangesChanged, new DomainModel[0], DomainModel.Coordinator)]
	[AuditEventsHandler(AssociationType.CoordinatorWithTunnelIPRange, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.TunnelIpRangesChanged, new DomainModel[0], DomainModel.Coordinator)]
	[AuditEventsHandler(AssociationType.CoordinatorWithTunnelIPRange, DomainEventType.Added, DomainModel.Endpoint, AuditEventType.TunnelIpRangesChanged, new DomainModel[0], DomainModel.Coordinator)]
	[AuditEventsHandler(AssociationType.CoordinatorWithTunnelIPRange, DomainEventType.Deleted, DomainModel.Endpoint, AuditEventType.TunnelIpRangesChanged, new DomainModel[0], DomainModel.Coordinator)]
	[AuditEventsHandler(AssociationType.InterserverChannel, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.InterserverChanelAddition, new[] { DomainModel.Coordinator })]
	[AuditEventsHandler(AssociationType.InterserverChannel, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.InterserverChanelDeletion, new[] { DomainModel.Coordinator })]
	[AuditEventsHandler(AssociationType.NetworkWithExportedObject, DomainEventType.Added, DomainModel.Network, AuditEventType.NetworkObjectsToImportAddition, new DomainModel[0])]
	[AuditEventsHandler(AssociationType.NetworkWithExportedObject, DomainEventType.Deleted, DomainModel.Network, AuditEventType.NetworkObjectsToImportDeletion, new DomainModel[0])]
	internal class BaseAuditEventsHandler : IAuditEventsHandler
	{
		// Lower-cased names of main-event properties whose current and previous values differ. It
		// is never cleared, so a second GetActionRecord call on the same instance adds to the
		// names from the first.
		protected readonly ICollection<string> ChangedProperties = new List<string>();
		// Entity types that get a null identifier, whether they appear as the main event or as a
		// participant.
		private readonly HashSet<DomainModel> domainModelsWithNoIdentifiers = new HashSet<DomainModel> { DomainModel.AppliedTask };

		protected AuditEventData auditEventData;
		// Per-call state written by GetActionRecord before any hook runs; overrides read these
		// fields, so they are meaningful only during or after that call.
		protected IEnumerable<BaseEventData> events;
		protected IEntityRepository repository;
		protected int sourceId;

		public BaseAuditEventsHandler(AuditEventData auditEventData)
		{
			this.auditEventData = auditEventData;
		}

		// Returns one record per audit event type, or an empty sequence when the main event has no
		// usable property wrapper or every event type is None.
		public IEnumerable<AuditActionData> GetActionRecord(int sourceId,
			DomainEventData mainEvent,
			Guid sessionId,
			IEnumerable<BaseEventData> events,
			IEntityRepository repository)
		{
			// Only the repository is checked here; hooks such as applied-task and node lookups
			// depend on it.
			if (repository == null)
				throw new ArgumentNullException("repository");
			this.repository = repository;
			this.events = events;
			this.sourceId = sourceId;
			// When the handler's source object type differs from the event object type, the passed
			// main event is replaced by the first event of the source type in the batch; if there
			// is none, mainEvent becomes null and the method returns an empty result.
			if (auditEventData.EventObjectType != auditEventData.SourceEventObjectType)
			{
				mainEvent = events.OfType<DomainEventData>().FirstOrDefault(x => x.EntityType == auditEventData.SourceEventObjectType);
			}
			Tuple<string, string, DomainModel?> mainEventData;
			// Must run before GetAuditEventTypes, because it fills ChangedProperties, which an
			// override of that method can consult.
			if (!TryGetDataFromEvent(mainEvent, out mainEventData))
				return Enumerable.Empty<AuditActionData>();
			IEnumerable<AuditEventType> auditEventTypes = GetAuditEventTypes();
			if (auditEventTypes != null)
			{
				// All is true for an empty sequence, so an empty list of types also gives no
				// records, as does a list such as [None, None].
				if (auditEventTypes.All(x => x == AuditEventType.None))
				{
					return Enumerable.Empty<AuditActionData>();
				}
			}
			// A lazy query, so each pass of the loop below runs participant extraction again,
			// including the repository lookups for applied tasks; every record receives the same
			// participant items.
			IEnumerable<ParticipantAuditData> participants = GetParticipantsData();
			var auditActions = new List<AuditActionData>();
			foreach (AuditEventType eventType in auditEventTypes)
			{
				AuditActionData auditAction = new AuditActionData(
					sessionId,
					mainEventData.Item1,
					mainEventData.Item2,
					eventType,
					mainEventData.Item3);
				// Drops only participants whose name and identifier both equal the source's, so
				// the source is not listed as its own participant; e.g. source ("C1", "0001") with
				// participant ("C1", "0002") is kept because the identifiers differ.
				foreach (
					ParticipantAuditData item in
						participants.Where(item => mainEventData.Item1 != item.Name || mainEventData.Item2 != item.Identifier))
				{
					auditAction.Participants.Add(item);
				}
				auditActions.Add(auditAction);
			}
			return auditActions;
		}

		// Reads the "number" property, matched without regard to case; "12" gives 12, while a
		// missing property or a value such as "" or "x" gives null.
		protected int? GeNetworkNumber(IEnumerable<PropertyWrapper> additionalProperties)
		{
			PropertyWrapper numerPropertyWrapper = additionalProperties.FirstOrDefault(item => item.Name.Equals("number", StringComparison.InvariantCultureIgnoreCase));
			if (numerPropertyWrapper == null)
			{
				return null;
			}
			int number;
			if (int.TryParse(numerPropertyWrapper.CurrentValue, out number))
			{
				return number;
			}
			return null;
		}

		// Same rule as the network number, but for the "code" property; null when the property is
		// absent or does not parse.
		protected int? GetAppliedTaskCode(IEnumerable<PropertyWrapper> additionalProperties)
		{
			PropertyWrapper codePropertyWrapper = additionalProperties.FirstOrDefault(item => item.Name.Equals("code", StringComparison.InvariantCultureIgnoreCase));
			int code;
			return codePropertyWrapper != null && int.TryParse(codePropertyWrapper.CurrentValue, out code) ? code : null;
		}

		// Empty when there is no parsable code. Otherwise it is the helper's name for the code,
		// with the license attribute summary added in parentheses when that summary is non-empty,
		// e.g. "Name (summary)".
		protected string GetAppliedTaskName(IEnumerable<PropertyWrapper> additionalProperties, AppliedTask appliedTask)
		{
			int? code = GetAppliedTaskCode(additionalProperties);
			if (!code.HasValue)
			{
				return string.Empty;
			}
			string appliedTaskName = AppliedTaskHelper.GetNameByCode((AppliedTaskNumber)code.Value);
			string summary = appliedTask.GetLicenseObjectAttributes().GetSummary();
			if (!string.IsNullOrEmpty(summary))
			{
				appliedTaskName = string.Format("{0} ({1})", appliedTaskName, summary);
			}
			return appliedTaskName;
		}

		// The base gives exactly one type from the helper; an override may return several, and
		// each one becomes its own record with the same source and participants.
		protected virtual IEnumerable<AuditEventType> GetAuditEventTypes()
		{
			return new[] { AuditEventsHelper.GetAuditEventType(auditEventData) };
		}

		// Keeps events whose entity type is among the requested ones and whose domain event type
		// matches the handler's. Association handlers look only at association events and the
		// others only at object events. ToArray fixes the result, so later enumerations do not
		// filter again.
		protected virtual IEnumerable<DomainEventData> GetEventsWithParticipants(IEnumerable<DomainModel> entityTypes)
		{
			if (auditEventData.IsAssociationType)
			{
				return events.OfType<AssociationEventData>().Where(item => entityTypes.Contains(item.EntityType) && item.EventType == auditEventData.DomainEventType).ToArray();
			}
			return events.OfType<ObjectEventData>().Where(item => entityTypes.Contains(item.EntityType) && item.EventType == auditEventData.DomainEventType).ToArray();
		}

		// Builds exactly one participant from an event's properties. An applied task is loaded
		// from the repository to build its name and gets a null identifier. Other types take the
		// "name" property and the computed identifier. Each participant carries the parsed network
		// number, if any.
		protected virtual IEnumerable<ParticipantAuditData> GetParticipantsData(IEnumerable<PropertyWrapper> additionalProperties, DomainEventData eventData)
		{
			var identifier = HasIdentifier(eventData.EntityType) ? GetSourceIdentifier(additionalProperties) : null;
			if (eventData.EntityType == DomainModel.AppliedTask)
			{
				AppliedTask appliedTask = repository.GetById<AppliedTask>(eventData.ObjectId);
				return new[] { new ParticipantAuditData(GetAppliedTaskName(additionalProperties, appliedTask), identifier, GeNetworkNumber(additionalProperties), DomainModel.AppliedTask) };
			}
			return new[] { new ParticipantAuditData(GetSourceName(additionalProperties), identifier, GeNetworkNumber(additionalProperties), eventData.EntityType) };
		}

		// Precedence: number and inner id together give the full identifier; a number alone gives
		// the network identifier; an inner id alone gives four-digit hex; otherwise the
		// applied-task identifier from "code", or null when nothing parses.
		protected virtual string GetSourceIdentifier(IEnumerable<PropertyWrapper> additionalProperties)
		{
			PropertyWrapper innerIdentifierWrapper = additionalProperties.FirstOrDefault(item => item.Name.Equals("innerNetworkIdentifier", StringComparison.InvariantCultureIgnoreCase));
			PropertyWrapper networkNumberWrapper = additionalProperties.FirstOrDefault(item => item.Name.Equals("number", StringComparison.InvariantCultureIgnoreCase));
			var resultIdentifier = TryGetFullIdentifier(networkNumberWrapper, innerIdentifierWrapper);
			if (resultIdentifier != null)
			{
				return resultIdentifier;
			}
			int number;
			// The full identifier failed here. A number with no inner id wrapper uses the network
			// form. If both wrappers exist but only the number failed to parse, the inner id is
			// formatted below on its own.
			if (networkNumberWrapper != null && innerIdentifierWrapper == null)
			{
				if (int.TryParse(networkNumberWrapper.CurrentValue, out number))
				{
					return JournalHelper.GetNetworkIdentifier(number);
				}
			}
			else if (innerIdentifierWrapper != null)
			{
				int innerIdentifier;
				if (int.TryParse(innerIdentifierWrapper.CurrentValue, out innerIdentifier))
				{
					// X4 sets a minimum width: 26 gives "001A", while 70000 gives "11170" with
					// five digits.
					return string.Format("{0:X4}", innerIdentifier);
				}
			}
			// Last fallback; an unparsable number with no inner id, or an unparsable inner id,
			// also ends up here.
			int? code = GetAppliedTaskCode(additionalProperties);
			return code.HasValue ? JournalHelper.GetAppliedTaskIdentifier(code.Value) : null;
		}

		// Empty string, not null, when there is no "name" property, so record names are never null
		// from this path.
		protected virtual string GetSourceName(IEnumerable<PropertyWrapper> additionalProperties)
		{
			PropertyWrapper namePropertyWrapper = additionalProperties.FirstOrDefault(item => item.Name.Equals("name", StringComparison.InvariantCultureIgnoreCase));
			return namePropertyWrapper != null ? namePropertyWrapper.CurrentValue : string.Empty;
		}

		// In the base flow mainEvent is never null here, because TryGetDataFromEvent returns
		// earlier for a null event.
		protected virtual DomainModel? GetSourceType(IEnumerable<PropertyWrapper> additionalProperties, DomainEventData mainEvent)
		{
			if (mainEvent != null)
			{
				return mainEvent.EntityType;
			}
			return null;
		}

		// Plain string inequality, so a null previous value next to a set current value counts as
		// a change; a property name that appears twice is added twice.
		protected virtual void InitializeChangedProperties(IEnumerable<PropertyWrapper> additionalProperties)
		{
			foreach (var property in additionalProperties.Where(x => x.CurrentValue != x.PreviousValue))
			{
				ChangedProperties.Add(property.Name.ToLower());
			}
		}

		// Non-null only when both wrappers exist and both values parse as integers.
		protected string TryGetFullIdentifier(PropertyWrapper networkNumberWrapper, PropertyWrapper innerIdentifierWrapper)
		{
			int innerIdentifier;
			int networkNumber;
			if (innerIdentifierWrapper != null && networkNumberWrapper != null && 
				int.TryParse(innerIdentifierWrapper.CurrentValue, out innerIdentifier) && int.TryParse(networkNumberWrapper.CurrentValue, out networkNumber))
			{
				return JournalHelper.GetIdentifier(networkNumber, innerIdentifier);
			}
			return null;
		}

		// Empty when the event carries no property wrappers or none belongs to this object, so
		// such events add no participants.
		private IEnumerable<ParticipantAuditData> GetDataFromParticipantEvents(DomainEventData eventData)
		{
			if (eventData.AdditionalProperties == null)
				return Enumerable.Empty<ParticipantAuditData>();
			// A wrapper matches when its object type equals the event's and its ObjectId is the
			// event's own or zero or negative; the first match wins.
			var propertiesWrapper = eventData.AdditionalProperties.FirstOrDefault(
				item => (item.ObjectId == eventData.ObjectId || item.ObjectId <= 0) && item.ObjectType == eventData.EntityType);
			if (propertiesWrapper == null)
			{
				return Enumerable.Empty<ParticipantAuditData>();
			}
			var additionalProperties = propertiesWrapper.AdditionalProperties.ToArray();
			return GetParticipantsData(additionalProperties, eventData);
		}

		// The helper names the participant entity types, the hook selects the events, and each
		// event's participants are flattened; Distinct relies on ParticipantAuditData equality to
		// remove repeats across events.
		private IEnumerable<ParticipantAuditData> GetParticipantsData()
		{
			IEnumerable<DomainModel> participantsDomainModels = AuditEventsHelper.GetParticipantsDomainModels(auditEventData);
			IEnumerable<DomainEventData> participantsEventsData = GetEventsWithParticipants(participantsDomainModels);
			return participantsEventsData.SelectMany(GetDataFromParticipantEvents).Distinct();
		}

		private bool HasIdentifier(DomainModel domainModel)
		{
			return !domainModelsWithNoIdentifiers.Contains(domainModel);
		}

		// False when the event is null, has no property wrappers, or has no wrapper for its own
		// object. Otherwise it yields name, identifier and type, and it records changed properties
		// on the way.
		private bool TryGetDataFromEvent(DomainEventData eventData, out Tuple<string, string, DomainModel?> mainEventData)
		{
			if (eventData == null || eventData.AdditionalProperties == null)
			{
				mainEventData = null;
				return false;
			}
			var propertiesWrapper = eventData.AdditionalProperties.FirstOrDefault(
				item => (item.ObjectId == eventData.ObjectId || item.ObjectId <= 0) && item.ObjectType == eventData.EntityType);
			if (propertiesWrapper == null)
			{
				mainEventData = null;
				return false;
			}
			// Copied once, because the changed-property scan and several name and identifier
			// lookups each enumerate the properties.
			var additionalProperties = propertiesWrapper.AdditionalProperties.ToArray();
			InitializeChangedProperties(additionalProperties);
			var identifier = HasIdentifier(eventData.EntityType) ? GetSourceIdentifier(additionalProperties) : null;
			mainEventData = new Tuple<string, string, DomainModel?>(
				GetSourceName(additionalProperties),
				identifier,
				GetSourceType(additionalProperties, eventData));
			return true;
		}
	}
}
