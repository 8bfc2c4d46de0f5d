/*
 * Turns a firewall-settings template section into operations. For each given network node it
 * yields a retrieve operation, then an update operation that refers to that retrieve by Id and
 * carries the section's settings as XML. The node type comes from the node's own domain model.
 */
namespace Lantevan.WinNcc.Workflow.Templates
{
    using System;
    using System.Collections.Generic;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Contracts.Templates;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.NHibernate.Extensions;

    internal class FirewallSettingsTemplateSectionConverter : TemplateSectionConverter
    {
        public FirewallSettingsTemplateSectionConverter(TemplateSection section, IEntityRepository repository)
            : base(section, repository)
        {
        }

        public override IEnumerable<IOperation> GetOperations(IEnumerable<NetworkNode> networkNodes)
        {
            // This cast runs on first enumeration, not at the call. FirewallSettings and
            // EndpointFirewallSettings sections both reach it, so any other section type throws
            // InvalidCastException then.
            var firewallSettingsSection = (FirewallSettingsSection)Section;

            foreach (var networkNode in networkNodes)
            {
                var nodeType = networkNode.GetDomainModel();
                var retrieveOperation = CreateRetrieveOperation(networkNode.Id, nodeType);
                // The update is keyed by the retrieve operation's Id, so the retrieve has to be
                // yielded first for the update to find its entity.
                var updateOperation = CreateUpdateOperation(retrieveOperation.Id, nodeType, firewallSettingsSection.Settings);
                yield return retrieveOperation;
                yield return updateOperation;
            }
        }

        private OperationBase CreateUpdateOperation(Guid retrieveOperationId, DomainModel nodeType, BaseFirewallSettings newSettings)
        {
            var result = new OperationBase(nodeType, OperationMode.Update);
            result.OperationData.Add("Id", retrieveOperationId);
            var firewallSettingsContent = FirewallSettingsFactory.WriteToXml(newSettings);
            result.OperationData.Add(OperationProperties.FirewallSettingsContent, firewallSettingsContent);
            return result;
        }
    }
}
