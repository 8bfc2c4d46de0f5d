/*
 * Builds audit-log entries for modified applied task registrations. The participant is the applied
 * task whose id comes from the domain event, and it is named and coded from the additional
 * properties. The source is the network node of the registration whose id is read from the "id"
 * property. The three source overrides each resolve that node through GetNetworkNode, which keeps
 * the last registration it found, so later lookups for the same id reuse it instead of querying
 * the repository again.
 */
namespace Lantevan.WinNcc.Journals.AuditLogging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Journal;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Common.Contracts;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Extensions;
    using Lantevan.WinNcc.Edm.NHibernate.Extensions;
    using Lantevan.WinNcc.Edm.Repositories;

    /// <summary>
    /// The modify applied task registration audit events handler.
    /// </summary>
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.AppliedTaskRegistration, AuditEventType.RolePropertiesOnNetworkNodeChange, new[] { DomainModel.AppliedTask })]
    internal class ModifyAppliedTaskRegistrationAuditEventsHandler : BaseAuditEventsHandler
    {
        #region Fields

        /// <summary>
        /// Текущая регистрация задачи.
        /// </summary>
        private AppliedTaskRegistration currentAppliedTaskRegistration;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyAppliedTaskRegistrationAuditEventsHandler"/> class.
        /// </summary>
        /// <param name="auditEventData">
        /// Исходные данные, на основе которых должны быть созданы события журнала.
        /// </param>
        public ModifyAppliedTaskRegistrationAuditEventsHandler(AuditEventData auditEventData)
            : base(auditEventData)
        {
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        protected override IEnumerable<ParticipantAuditData> GetParticipantsData(
            IEnumerable<PropertyWrapper> additionalProperties, 
            DomainEventData eventData)
        {
            // The task is looked up by the event's object id, not by the "id" property; the source
            // methods use that property for the registration instead.
            AppliedTask task = this.repository.GetById<AppliedTask>(eventData.ObjectId);
            int? taskCode = this.GetAppliedTaskCode(additionalProperties);

            // Exactly one participant is returned. A missing task code becomes 0 before it is
            // turned into an identifier, so a null code leads to GetAppliedTaskIdentifier(0).
            return
                new[]
                    {
                        new ParticipantAuditData(
                            this.GetAppliedTaskName(additionalProperties, task), 
                            JournalHelper.GetAppliedTaskIdentifier(taskCode.HasValue ? taskCode.GetValueOrDefault() : 0), 
                            null, 
                            eventData.EntityType)
                    };
        }

        /// <inheritdoc />
        protected override string GetSourceIdentifier(IEnumerable<PropertyWrapper> additionalProperties)
        {
            NetworkNode networkNode = this.GetNetworkNode(additionalProperties);

            // With no node the identifier is null, whereas GetSourceName falls back to an empty
            // string and GetSourceType to null.
            return networkNode != null ? networkNode.GetIdentifierForAuditLog() : null;
        }

        /// <inheritdoc />
        protected override string GetSourceName(IEnumerable<PropertyWrapper> additionalProperties)
        {
            NetworkNode networkNode = this.GetNetworkNode(additionalProperties);

            return networkNode != null ? networkNode.Name : string.Empty;
        }

        ///<inheritdoc/>
        protected override DomainModel? GetSourceType(IEnumerable<PropertyWrapper> additionalProperties, DomainEventData mainEvent)
        {
            // Like the identifier and name overrides, this one checks the node for null
            // before calling GetDomainModel.
            var node = GetNetworkNode(additionalProperties);
            return node != null ? node.GetDomainModel() : null;
        }

        // Returns the node of the registration with the id from the properties, or null when no
        // such registration exists or it has no node.
        private NetworkNode GetNetworkNode(IEnumerable<PropertyWrapper> additionalProperties)
        {
            int id = this.GetObjectId(additionalProperties);

            // Cache hit: the registration kept from an earlier call has the same id, so no
            // repository query is made and its node is returned directly.
            if (this.currentAppliedTaskRegistration != null && this.currentAppliedTaskRegistration.Id == id)
            {
                return this.currentAppliedTaskRegistration.NetworkNode;
            }

            AppliedTaskRegistration registration = this.repository.GetById<AppliedTaskRegistration>(id);

            // Only registrations that have a node are kept. A registration without a node is
            // queried again on every call, and a miss leaves the previously kept registration in
            // place.
            if (registration != null && registration.NetworkNode != null)
            {
                this.currentAppliedTaskRegistration = registration;
                return this.currentAppliedTaskRegistration.NetworkNode;
            }

            return null;
        }

        // Reads the "id" property, matched by name ignoring case, and returns 0 when it is absent
        // or not an integer, e.g. "42" gives 42 and "abc" gives 0.
        private int GetObjectId(IEnumerable<PropertyWrapper> additionalProperties)
        {
            int result = 0;
            PropertyWrapper idValue = additionalProperties.FirstOrDefault(
                item => item.Name.Equals("id", StringComparison.InvariantCultureIgnoreCase));

            if (idValue != null)
            {
                int.TryParse(idValue.CurrentValue, out result);
            }

            return result;
        }

        #endregion
    }
}
