/*
 * Binds one applied task to a network node and keeps that binding's settings: string-valued key
 * properties, a one-character permission level and special symbol, and, for the policy-manager
 * task, a set of managed nodes. SetAllProperties sends each pair through SetProperty and then lets
 * the validation rule looked up by task code fill in defaults. For DNS and WINS performers,
 * SetProperty also turns the address list into tunnel ranges and node addresses. Delete detaches
 * the binding from its node and task, marks dictionaries for update, flags network exports, clears
 * tunnel counts and removes dependent registrations. Most members dereference AppliedTask and
 * NetworkNode, so both must be set first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Transactions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Edm.AppliedTaskValidationRules;
using Lantevan.WinNcc.Edm.Entities.Interfaces;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.KcaInteraction;
using Lantevan.WinNcc.Edm.NHibernate;
using PropertyState = Lantevan.WinNcc.Edm.EventDataManagement.EntityStateEntry.PropertyState;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Represents template bindings for <see cref="AppliedTask"/> values
    /// </summary>
    public class AppliedTaskRegistration : DomainObject<AppliedTaskRegistration>, INccEntity2, IEntityWithUpdateKeyInfoStateLogic2, IEntityWithUpdateKeyInfoStateReasonLogic,
        IEntityWithComplexRemovalLogic2, Entities.Interfaces.IEntityWithUpdateNetworkExportStatusLogic2
    {
        /// <summary>
        /// Property name.
        /// </summary>
        private const string PermissionLevelPropertyName = "PermissionLevel";

        /// <summary>
        /// Property name.
        /// </summary>
        private const string SpecialSymbolPropertyName = "SpecialSymbol";

        /// <summary>
        /// Initializes new instance of <see cref="AppliedTaskRegistration"/>
        /// </summary>
        public AppliedTaskRegistration()
        {
            // Starts empty; AddProperty is the only shown code that appends, and lookups elsewhere
            // take the first entry whose Name matches.
            properties = new Collection<AppliedTaskRegistrationProperty>();
            // A fresh state entry per instance; the setter is protected, so outside code cannot
            // replace it.
            EntityStateEntry = new EventDataManagement.EntityStateEntry();
        }

        /// <summary>
        /// Gets the dictionary of all scalar properties.
        /// </summary>
        public virtual IDictionary<AppliedTaskRegistrationPropertyName, string>  AllScalarProperties
        {
            get
            {
                // ToDictionary throws if two entries share a Name; SetProperty reuses an existing
                // entry of the same name, so that path keeps names unique.
                return Properties.ToDictionary(item => item.Name, item => item.Value);
            }
        }

        /// <summary>
        /// Gets AppliedTask.
        /// </summary>
        public virtual AppliedTask AppliedTask { get; protected set; }

        /// <summary>
        /// Gets the entity state entry.
        /// </summary>
        public virtual EventDataManagement.EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Gets NetworkNode object which AppliedTaskRegistration belongs to.
        /// </summary>
        public virtual NetworkNode NetworkNode { get; set; }

        /// <summary>
        /// Gets the network node id.
        /// </summary>
        public virtual int? NetworkNodeId
        {
            // Null while no node is attached; GetNetworkObjectId also maps an id of 0 to null.
            get { return NetworkNode == null ? null : NetworkNode.Id; }
        }

        /// <summary>
        /// Gets the permission level.
        /// </summary>
        public virtual char? PermissionLevel
        {
            get
            {
                // A null or empty stored string both read as "no permission level".
                if (string.IsNullOrEmpty(permissionLevel))
                {
                    return null;
                }
                // Only the first character is returned; the setter stores the string form of one
                // char, so there is nothing beyond it.
                return permissionLevel[0];
            }

            // For example, 'A' is stored as "A" and null as null; public callers go through
            // SetPermissionLevel, which may validate first.
            protected set { permissionLevel = value.HasValue ? value.ToString() : null; }
        }

        /// <summary>
        /// Gets node list
        /// </summary>
        public virtual ISet<NetworkNode> PolicyManagerManagedNetworkNodes
        {
            // Returns the backing set itself, so changes made through it are seen directly by this
            // entity.
            get { return policyManagerManagedNetworkNodes; }
        }

        /// <summary>
        /// Gets count of node list.
        /// </summary>
        public virtual int PolicyMangerManagedNodesCount
        {
            // Counts the same set that PolicyManagerManagedNetworkNodes exposes.
            get { return PolicyManagerManagedNetworkNodes.Count(); }
        }

        /// <summary>
        /// Gets the special symbol.
        /// </summary>
        public virtual char? SpecialSymbol
        {
            get
            {
                // Same encoding as PermissionLevel: empty or null storage reads as null.
                if (string.IsNullOrEmpty(specialSymbol))
                {
                    return null;
                }
                return specialSymbol[0];
            }

            // Unlike PermissionLevel, this setter is public and applies no validation.
            set { specialSymbol = value.HasValue ? value.ToString() : null; }
        }

        /// <summary>
        /// Gets collection of key properties.
        /// </summary>
        protected internal virtual ICollection<AppliedTaskRegistrationProperty> Properties
        {
            // Exposes the backing collection itself, not a copy.
            get { return properties; }
        }

        /// <summary>
        /// Gets metadata of <see cref="AppliedTaskRegistrationProperty"/> by the given <see cref="AppliedTaskRegistrationPropertyName"/>
        /// </summary>
        /// <param name="propertyName"> Key property name</param>
        /// <returns> Key property </returns>
        public virtual BaseMetadata this[AppliedTaskRegistrationPropertyName propertyName]
        {
            get
            {
                // The policy-manager entry is not stored in Properties; it is built from the
                // managed-node set as an array snapshot.
                if (propertyName == AppliedTaskRegistrationPropertyName.PolicyManager)
                {
                    return new GenericMetadata<NetworkNode[]> { Value = PolicyManagerManagedNetworkNodes.ToArray() };
                }

                var property = Properties.FirstOrDefault(item => item.Name == propertyName);
                // Any other name yields its stored string wrapped in StringMetadata, or null when
                // no entry with that name exists.
                return property != null ? new StringMetadata { Value = property.Value } : null;
            }
        }

        /// <summary>
        /// Deletes registration.
        /// </summary>
        /// <param name="repository">
        /// Репозиторий.
        /// </param>
        public virtual void Delete(IEntityRepository repository)
        {
            // Detaching from the node comes first, so later lookups in
            // NetworkNode.AppliedTaskRegistrations no longer see this registration.
            NetworkNode.RemoveAppliedTaskRegistration(this);
            ((IEntityWithUpdateKeyInfoStateReasonLogic)this).UpdateKeyInfoStateWithReason(repository, null);
            var exportStatuswToUpdateForStore = repository.GetNetworksForChangeStatusForCurrentObject(NetworkNode.Id);
            // ToArray takes a snapshot of the repository result before each network's export
            // status is changed.
            foreach (var network in exportStatuswToUpdateForStore.ToArray())
            {
                network.ChangeExportStatusToRequireCreating();
            }

            // Clears the node's tunnel count when this task code is one that defines a tunnel
            // count.
            ResetFixedTunnels();

            // Technical-link reasons are withdrawn only for nodes of the own network.
            if (AppliedTask.Code == AppliedTaskNumber.ReasonOfTechnicalLink && NetworkNode.Network.IsOwnNetwork)
            {
                var networkNodeLinks = NetworkNode.NetworkNodesLinks;
                foreach (var networkNodeLink in networkNodeLinks)
                {
                    networkNodeLink.RemoveReasonForTechnicalLink(TechnicalLinkReasons.NetworkAccessing);
                }
            }

            // Address removal runs only when the node still has addresses, and receives a list
            // copy rather than the live collection.
            if (AppliedTask.Code == AppliedTaskNumber.ServerDNS && NetworkNode.DnsAddresses.Any())
            {
                NetworkNode.RemoveDnsAddressesFromDnsServers(NetworkNode.DnsAddresses.ToList(), repository);
            }

            if (AppliedTask.Code == AppliedTaskNumber.ServerWINS && NetworkNode.WinsAddresses.Any())
            {
                NetworkNode.RemoveWinsAddressesFromWinsServers(NetworkNode.WinsAddresses.ToList(), repository);
            }

            // Drops the terminal configuration settings tied to this task.
            if (AppliedTask.Code == AppliedTaskNumber.ConfigurationSettings)
            {
                NetworkNode.RemoveConfigSettings(ConfigSettingsType.ViPNetTerminal);
            }

            // AppliedTask stays set on this object after detaching, so the code checks below still
            // read the deleted task's code.
            AppliedTask.RemoveRegistration(this);
            // Dependent registrations are resolved against the node's remaining registrations.
            RemoveDependentRegistartions(repository);
            ResetDictionaryForRC(repository);
            
            if (new[] { AppliedTaskNumber.KeyCenter, AppliedTaskNumber.CertificationAuthority, AppliedTaskNumber.RegistrationAuthority, AppliedTaskNumber.KcaAdministrator }.Contains(AppliedTask.Code))
            {
                // Only the key-centre, certification, registration and KCA-administrator roles
                // post a node-modified event, addressed by the repository connection string and
                // node id.
                MessageWriter.PostEventManually(repository.GetConnection().ConnectionString, NetworkNode.Id, DomainModel.NetworkNode, KcaDomainEventType.Modified);
            }
        }

        /// <summary>
        /// Gets all properties of the AR with metadata.
        /// </summary>
        /// <returns> Dictionary of properties </returns>
        public virtual IEnumerable<KeyValuePair<AppliedTaskRegistrationPropertyName, BaseMetadata>> GetAllProperties()
        {
            // ToDictionary throws on a repeated name, for example when Properties holds a
            // PolicyManager entry while the task code is PolicyManager.
            return GetCommonProperties()
                .ToDictionary(t => t.Item1, t => t.Item2);
        }

        /// <summary>
        /// Marks the dictionaries of resource control nodes as requiring update.
        /// </summary>
        public virtual void ResetDictionaryForRC(IEntityRepository repository)
        {
            // Does nothing unless the code is in rolesForRCRequiresDictionary and the node's
            // network is the own network.
            if (!rolesForRCRequiresDictionary.Contains(AppliedTask.Code) ||
                                           !NetworkNode.Network.IsOwnNetwork)
                return;

            // Every own-network node with the RC managed-node role is marked for a dictionary
            // update.
            var rcCoordinators = repository.GetNetworkNodesWithAppliedTaskCodeForOwnNetwork(AppliedTaskNumber.RCManagedNodeRole);

            foreach (var networkNodeRc in rcCoordinators)
            {
                networkNodeRc.RequiresDictionaryUpdate();
            }
        }

        /// <summary>
        /// Sets all properties of the AR with metadata. Only applied properties are set.
        /// </summary>
        /// <param name="additionalProperties">
        /// The additional Properties.
        /// </param>
        /// <param name="repository">
        /// The repository.
        /// </param>
        public virtual void SetAllProperties(IEnumerable<KeyValuePair<AppliedTaskRegistrationPropertyName, BaseMetadata>> additionalProperties,
            IEntityRepository repository)
        {
            // A null sequence skips explicit values and goes straight to the defaults.
            if (additionalProperties != null)
            {
                foreach (var additionalProperty in additionalProperties)
                {
                    // Each pair goes through SetProperty, so its side effects (policy-manager
                    // list, DNS/WINS addresses) apply per entry, in sequence order.
                    SetProperty(additionalProperty.Key, additionalProperty.Value, repository);
                }
            }

            // The rule may be null for codes without one; then no defaults are filled.
            var validator = ServiceLocator.Current.GetAppliedTaskValidationRule(AppliedTask.Code);
            // On a foreign network, defaults are filled only for the hardware-group rule and the
            // DNS/WINS rule.
            var alloweOnCommonNetwork = NetworkNode.Network.IsOwnNetwork ||
                                        validator is HwAppliedTaskGroupValidationRule ||
                                        validator is DnsAndWinsAppliedTaskValidationRule;

            if (validator != null && alloweOnCommonNetwork)
            {
                validator.SetDefaultValuesForAllUnSetProperties(repository, this);
            }
        }

        /// <summary>
        /// Sets AppliedTask to the AR.
        /// </summary>
        /// <param name="task"> The task. </param>
        public virtual void SetAppliedTask(AppliedTask task)
        {
            // No validation; the caller decides which task this binding belongs to.
            AppliedTask = task;
        }

        /// <summary>
        /// Sets the permission level.
        /// </summary>
        /// <param name="newValue">
        /// The new value.
        /// </param>
        public virtual void SetPermissionLevel(char? newValue)
        {
            // Validation applies only on the own network; on other networks any value, null
            // included, is stored.
            if (NetworkNode.Network.IsOwnNetwork)
            {
                AppliedTask.ValidatePermissionLevel(newValue);
            }

            PermissionLevel = newValue;
        }

        /// <summary>
        /// Sets the property of AR.
        /// </summary>
        /// <param name="propertyName">
        /// Property name.
        /// </param>
        /// <param name="value">
        /// Property value.
        /// </param>
        /// <param name="repository">
        /// The repository.
        /// </param>
        public virtual void SetProperty(AppliedTaskRegistrationPropertyName propertyName, BaseMetadata value, IEntityRepository repository)
        {
            // No return follows, so execution continues to the Performers check and the
            // StringMetadata branch below.
            if (propertyName == AppliedTaskRegistrationPropertyName.PolicyManager)
            {
                SetPolicyManagerRegistration(value, repository);
            }

            if (propertyName == AppliedTaskRegistrationPropertyName.Performers)
            {
                // Performers on other task codes are stored only as a plain string property.
                if (AppliedTask.Code == AppliedTaskNumber.ServerDNS || AppliedTask.Code == AppliedTaskNumber.ServerWINS)
                {
                    var ipAddresses = ((StringMetadata)value).Value.Split(new [] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    // Tunnel ranges are added only when the node allows tunnels; the address sync
                    // below runs either way.
                    if (((NetworkNode)NetworkNode.Self).AllowTunnels())
                    {
                        var ipAddressesToAdd = GetIpAddressesToAdd(ipAddresses, NetworkNode);
                        SetTunnelIPRange(repository, ipAddressesToAdd, NetworkNode);
                    }

                    // The node's DNS or WINS address list is replaced with the split addresses,
                    // and the node is saved right away.
                    SynchronizeDnsAndWinsAddresses(NetworkNode, ipAddresses, repository);
                    repository.Save(NetworkNode);
                }
            }

            // Non-string metadata, such as the policy-manager node array, is not stored in
            // Properties.
            var propertyValue = value as StringMetadata;
            if (propertyValue != null)
            {
                var propertyEntity = Properties.FirstOrDefault(item => item.Name == propertyName);
                // When no entry with this name exists, one is created and added, so every name has
                // at most one entry.
                if (propertyEntity == null)
                {
                    propertyEntity = AddProperty(propertyName);
                }

                propertyEntity.SetValue(propertyValue.Value, repository);
            }
        }

        /// <summary>
        /// Key-info updates without reasons use null, which counts as "no permission change".
        /// </summary>
        void IEntityWithUpdateKeyInfoStateLogic2.UpdateKeyInfoState(IEntityRepository entityRepository)
        {
            ((IEntityWithUpdateKeyInfoStateReasonLogic)this).UpdateKeyInfoStateWithReason(entityRepository, null);
        }

        /// <summary>
        /// Updates parent NetworkNode's key info status if registration was modified.
        /// </summary>
        void IEntityWithUpdateKeyInfoStateReasonLogic.UpdateKeyInfoStateWithReason(IEntityRepository entityRepository, IEnumerable<PropertyState> updateReasonProperties)
        {
            // A registration not yet attached to a node has nothing to update.
            if (NetworkNode == null)
            {
                return;
            }

            // The owning node is always marked before deciding whether linked nodes need it too.
            NetworkNode.RequiresDictionaryUpdate();
            if (!NeedsResetDirectoriesForLinkedNodes(updateReasonProperties))
                return;

            // Only own-network nodes linked with this node are fetched, filtered by the given
            // key-information status.
            var linksByNode = entityRepository.GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode(NetworkNode.Id, KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged);
            foreach (var nodeItem in linksByNode)
            {
                nodeItem.RequiresDictionaryUpdate();
            }
        }

        int? Entities.Interfaces.IEntityWithUpdateNetworkExportStatusLogic2.GetNetworkObjectId()
        {
            // Id 0 is treated like no node, so the interface gets null for both.
            return NetworkNodeId == 0 ? null : NetworkNodeId;
        }

        /// <summary>
        /// Updates the <see cref="PolicyManagerManagedNetworkNodes"/>
        /// </summary>
        /// <param name="node">
        /// Added or removed someway node.
        /// </param>
        /// <exception cref="BusinessRuleException">
        /// node cannot be managed by users
        /// </exception>
        protected internal virtual void AddPolicyManagedNetworkNode(NetworkNode node, IEntityRepository repository)
        {
            // The repository is checked before use because the validation below depends on it.
            if (repository == null)
            {
                throw new NullReferenceException(Resources.RepositoryCannotBeNull);
            }

            // Only -1 rejects the node; any other returned value allows it.
            var controlValue = repository.ValidatePolicyManageNetworkNode(node.Id);
            if (controlValue == -1)
            {
                throw new BusinessRuleException(Resources.NodeCannotBeManaged);
            }

            // A node already in the set is ignored; otherwise both this node and the managed node
            // are marked for a dictionary update.
            if (!PolicyManagerManagedNetworkNodes.Contains(node))
            {
                PolicyManagerManagedNetworkNodes.Add(node);
                NetworkNode.RequiresDictionaryUpdate();
                node.RequiresDictionaryUpdate();
            }
        }

        /// <summary>
        /// Updates the <see cref="PolicyManagerManagedNetworkNodes"/>
        /// </summary>
        /// <param name="node">
        /// Added or removed someway node.
        /// </param>
        protected internal virtual void RemoveManagedNetworkNode(NetworkNode node)
        {
            // Removing an absent node does nothing; otherwise both sides are marked for a
            // dictionary update, mirroring AddPolicyManagedNetworkNode.
            if (PolicyManagerManagedNetworkNodes.Contains(node))
            {
                PolicyManagerManagedNetworkNodes.Remove(node);
                NetworkNode.RequiresDictionaryUpdate();
                node.RequiresDictionaryUpdate();
            }
        }

        private static string[] GetIpAddressesToAdd(string[] ipAddresses, NetworkNode node)
        {
            var ipAddressesToAdd = ipAddresses
                .Where(ipAddr => node.TunnelIPRanges.All(x => !x.IsInRange(ipAddr))).ToArray();

            return ipAddressesToAdd;
        }

        private static void SetTunnelIPRange(IEntityRepository repository, string[] ipAddresses, NetworkNode node)
        {
            // An empty list leaves the node's ranges untouched.
            if (!ipAddresses.Any())
            {
                return;
            }
            var factory = new TunnelIPRangeFactory();
            // Creates one range per address with a null third argument; the Select is lazy and
            // runs inside the Union below.
            var newRanges = ipAddresses.Select(ipAddress => factory.Create(node, ipAddress, null));
            // Union already removes duplicates under the custom comparer; Distinct then applies
            // default equality to the merged result.
            var tunnelsTemp = node.TunnelIPRanges.Union(newRanges, new TunnelIpRangeEqualityComparer2()).Distinct().ToArray();
            // The whole merged set replaces the node's ranges.
            node.SetTunnelIPRanges(tunnelsTemp, repository);
        }

        private AppliedTaskRegistrationProperty AddProperty(
            AppliedTaskRegistrationPropertyName propertyName)
        {
            // The new property is linked back to this registration and appended to Properties.
            var property = new AppliedTaskRegistrationProperty(propertyName, this);
            Properties.Add(property);
            return property;
        }

        private AppliedTaskRegistration GetAppliedTaskRegistrationForCurrentNetworkNode(AppliedTaskNumber appliedTaskNumber)
        {
            // Returns the first registration on the node with the given code, or null if there is
            // none.
            return NetworkNode.AppliedTaskRegistrations.FirstOrDefault(item => item.AppliedTask.Code == appliedTaskNumber);
        }

        /// <summary>
        /// Lazy iterator: each stored property's metadata is re-read through the indexer, so the
        /// values are current when enumerated.
        /// </summary>
        private IEnumerable<Tuple<AppliedTaskRegistrationPropertyName, BaseMetadata>> GetCommonProperties()
        {
            foreach (var property in Properties)
            {
                yield return new Tuple<AppliedTaskRegistrationPropertyName, BaseMetadata>(property.Name, this[property.Name]);
            }

            // The managed-node list is added only for the policy-manager task, because it is not
            // kept in Properties.
            if (AppliedTask.Code == AppliedTaskNumber.PolicyManager)
            {
                yield return new Tuple<AppliedTaskRegistrationPropertyName, BaseMetadata>(AppliedTaskRegistrationPropertyName.PolicyManager,
                    new GenericMetadata<NetworkNode[]>
                    {
                        Value = PolicyManagerManagedNetworkNodes.ToArray()
                    });
            }
        }

        private bool IsPermissionChanged(IEnumerable<PropertyState> updateReasonProperties)
        {
            // Null reasons, as passed from Delete and UpdateKeyInfoState, mean no permission
            // change.
            if (updateReasonProperties != null)
            {
                return updateReasonProperties.Any(
                    x =>
                        x.Name == PermissionLevelPropertyName ||
                        x.Name == SpecialSymbolPropertyName);
            }

            return false;
        }

        private bool NeedsResetDirectoriesForLinkedNodes(IEnumerable<PropertyState> updateReasonProperties)
        {
            // For DNS/WINS servers and their gates, linked nodes are never marked for update.
            var excludedCodes = new List<AppliedTaskNumber>
            {
                AppliedTaskNumber.ServerDNS,
                AppliedTaskNumber.ServerWINS,
                AppliedTaskNumber.DnsServerGate,
                AppliedTaskNumber.WinsServerGate
            };

            // For the two RC roles, a change to the permission level or special symbol also skips
            // linked nodes; other RC changes do not.
            var excludedByConfig = ((this.AppliedTask.Code == AppliedTaskNumber.RCReserv) ||
                                    (this.AppliedTask.Code == AppliedTaskNumber.RCDeviceRole))
                                   && IsPermissionChanged(updateReasonProperties);

            // For example, an RCReserv code with a PermissionLevel change returns false, while the
            // same code with null reasons returns true.
            return !excludedCodes.Contains(AppliedTask.Code) && !excludedByConfig;
        }

        private void RemoveDependentRegistartion(IEntityRepository repository, AppliedTaskNumber dependentRegistration)
        {
            // Only a registration of the given code on the same node is deleted; if none exists,
            // nothing happens.
            var dependentAppliedTaskRegistration = GetAppliedTaskRegistrationForCurrentNetworkNode(dependentRegistration);
            if (dependentAppliedTaskRegistration != null)
            {
                repository.Delete(dependentAppliedTaskRegistration);
            }
        }

        private void RemoveDependentRegistartions(IEntityRepository repository)
        {
            // Check internal and external transport registrations
            RemoveDependentRegistrationIfNoOtherRegistrationsInGroup(AppliedTaskNumber.UnProtectedTransportNode, AppliedTaskGroup.NodeOuterProtectionRoles, repository);

            if (AppliedTask.Code == AppliedTaskNumber.RCReserv)
            {
                // A reserve RC role always takes its temporary security-mode reason with it.
                RemoveDependentRegistartion(repository, AppliedTaskNumber.TemporarySecurityModeReason);
            }

            //Центр управления ресурсами (ЦУР) и ЦУР (запасной) 
            if ((AppliedTask.Code == AppliedTaskNumber.RCDeviceRole && GetAppliedTaskRegistrationForCurrentNetworkNode(AppliedTaskNumber.RCReserv) == null) ||
                (AppliedTask.Code == AppliedTaskNumber.RCReserv && GetAppliedTaskRegistrationForCurrentNetworkNode(AppliedTaskNumber.RCDeviceRole) == null))
            {
                // The reserve RC address goes only when the node holds neither RC role; removing
                // one while the other remains keeps it.
                RemoveDependentRegistartion(repository, AppliedTaskNumber.ReservRCAddress);
            }

            if (AppliedTask.Code == AppliedTaskNumber.RCDeviceRole ||
                AppliedTask.Code == AppliedTaskNumber.DeviceRoleUnderMaster)
            {
                // The client port setting serves both the RC device role and the
                // device-under-master role, so either removal drops it.
                RemoveDependentRegistartion(repository, AppliedTaskNumber.ClientPortNumberOnDevicesUnderMaster);
            }

            if (AppliedTask.Code == AppliedTaskNumber.RCDeviceRole)
            {
                RemoveDependentRegistartion(repository, AppliedTaskNumber.SelectedWorkMode);
                RemoveDependentRegistartion(repository, AppliedTaskNumber.UploadMode);
            }

            if (AppliedTask.Code == AppliedTaskNumber.RCMaster)
            {
                RemoveDependentRegistartion(repository, AppliedTaskNumber.RCMasterPowerSupply);
            }
            
            // The remaining group checks follow the same rule: each dependent role is removed when
            // no other role of its group is left.
            RemoveDependentRegistrationIfNoOtherRegistrationsInGroup(AppliedTaskNumber.SkzTransportProtectionReason, AppliedTaskGroup.NodeSkzProtectionRoles, repository);
            RemoveDependentRegistrationIfNoOtherRegistrationsInGroup(AppliedTaskNumber.UnProtectedNetworkRole, AppliedTaskGroup.NetworkUnprotectedRoles, repository);
            RemoveDependentRegistrationIfNoOtherRegistrationsInGroup(AppliedTaskNumber.BorderCoordinatorRole, AppliedTaskGroup.BeslRoles, repository);
            RemoveDependentRegistrationIfNoOtherRegistrationsInGroup(AppliedTaskNumber.WinsServerGate, AppliedTaskGroup.JamingProtectionRoles, repository);
            RemoveDependentRegistrationIfNoOtherRegistrationsInGroup(AppliedTaskNumber.DnsServerGate, AppliedTaskGroup.JamingProtectionRoles, repository);
        }

        private void RemoveDependentRegistrationIfNoOtherRegistrationsInGroup(AppliedTaskNumber role, AppliedTaskGroup group, IEntityRepository repository)
        {
            // The group's member codes come from the repository, not from this class.
            var rolesInGroup = repository.GetAppliedTaskNumbersByAppliedTaskGroup(group);
            var otherRegistrationsInGroupExist = NetworkNode.AppliedTaskRegistrations
                .Any(i => rolesInGroup.Any(x => i.AppliedTask.Code == x && x != AppliedTask.Code));
            if (!otherRegistrationsInGroupExist)
            {
                RemoveDependentRegistartion(repository, role);
            }
        }

        private void ResetFixedTunnels()
        {
            // Self is cast separately to Coordinator and to Endpoint, and each matching type has
            // its tunnel count set to zero.
            var currentCoordinator = NetworkNode.Self as Coordinator;
            if (currentCoordinator != null && HwAppliedTaskRegistrationHelper.AppliedTaskNumberTunnelsCount.ContainsKey(AppliedTask.Code))
            {
                currentCoordinator.TunnelsCount = 0;
            }

            var currentEndpoint = NetworkNode.Self as Endpoint;
            if (currentEndpoint != null && HwAppliedTaskRegistrationHelper.AppliedTaskNumberTunnelsCount.ContainsKey(AppliedTask.Code))
            {
                currentEndpoint.TunnelsCount = 0;
            }
        }

        private void SetPolicyManagerRegistration(BaseMetadata value, IEntityRepository repository)
        {
            // The managed-node list may be set only on a policy-manager registration; other codes
            // throw before the value is inspected.
            if (AppliedTask.Code != AppliedTaskNumber.PolicyManager)
            {
                throw new ArgumentException(Resources.WrongRoleCodeForSettingPMNodeList);
            }

            // The value must be a node-array metadata; any other metadata type throws.
            var nodes = value as GenericMetadata<NetworkNode[]>;

            if (nodes == null)
            {
                throw new ArgumentException(Resources.WrongPropertyValueForPMList);
            }

            // Nodes in the new array but not in the set are added, each checked by the repository
            // and possibly throwing.
            var addedNodes = nodes.Value.Except(PolicyManagerManagedNetworkNodes).ToList();
            foreach (var networkNode in addedNodes)
            {
                AddPolicyManagedNetworkNode(networkNode, repository);
            }

            // Nodes in the set but not in the new array are removed; for example, a set {A,B} with
            // input [B,C] adds C and removes A.
            var removedNodes = PolicyManagerManagedNetworkNodes.Except(nodes.Value).ToList();
            foreach (var networkNode in removedNodes)
            {
                RemoveManagedNetworkNode(networkNode);
            }
        }

        private void SynchronizeDnsAndWinsAddresses(NetworkNode networkNode, string[] ipAddresses, IEntityRepository repository)
        {
            // Only the DNS and WINS server codes change addresses; every other code does nothing
            // here.
            switch (AppliedTask.Code)
            {
                case AppliedTaskNumber.ServerDNS:
                    networkNode.SetDnsAddresses(ipAddresses, repository);
                    break;

                case AppliedTaskNumber.ServerWINS:
                    networkNode.SetWinsAddresses(ipAddresses, repository);
                    break;
            }
        }

        /// <summary>
        /// Cotains policy manager maganaged nodes
        /// </summary>
        private readonly ISet<NetworkNode> policyManagerManagedNetworkNodes = new HashSet<NetworkNode>();

        /// <summary>
        /// Name of the permission level
        /// </summary>
        private string permissionLevel;

        /// <summary>
        /// Key property entries, exposed through Properties and filled by AddProperty.
        /// </summary>
        private readonly ICollection<AppliedTaskRegistrationProperty> properties;

        /// <summary>
        /// The name of the special symbol.
        /// </summary>
        private string specialSymbol;

        /// <summary>
        /// Task codes whose registration changes make the RC managed nodes need a new dictionary,
        /// as checked by ResetDictionaryForRC.
        /// </summary>
        private readonly AppliedTaskNumber[] rolesForRCRequiresDictionary = new[] { AppliedTaskNumber.RCServerRole, AppliedTaskNumber.RCOperatorRole, AppliedTaskNumber.RCDeviceRole, AppliedTaskNumber.RCReservPowerSupply };
    }
}
