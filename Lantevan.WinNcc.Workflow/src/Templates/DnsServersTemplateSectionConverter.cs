/*
 * Turns a DNS servers template section into operations. It first adds a Retrieve operation for
 * each target network node and for each DNS server in the template. It then adds one Update
 * operation per node, which carries the node's retrieve operation id, all DNS retrieve operations,
 * and the section's RemoveOldData and resolving settings.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Entities;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;

namespace Lantevan.WinNcc.Workflow.Templates
{
	internal class DnsServersTemplateSectionConverter : TemplateSectionConverter
	{
		private readonly TemplateContainer template;

		public DnsServersTemplateSectionConverter(TemplateSection section, TemplateContainer template,
			IEntityRepository repository)
			: base(section, repository)
		{
			this.template = template;
		}

		public override IEnumerable<IOperation> GetOperations(IEnumerable<NetworkNode> networkNodes)
		{
			var operations = new List<OperationBase>();

			// операции по переносу
			var sourceServerOperations = networkNodes
				.Select(x => CreateRetrieveOperation(x.Id, DomainModel.NetworkNode))
				.ToList<OperationBase>();

			sourceServerOperations.ForEach(x => operations.Add(x));

			// операции по переносу
			var dnsOperations = template.DnsServers
				.Select(x => CreateRetrieveOperation(x.Id, DomainModel.DnsServer))
				.ToList<OperationBase>();

			dnsOperations.ForEach(x => operations.Add(x));

			foreach (var sourceOperation in sourceServerOperations)
			{
				var operation = new OperationBase(DomainModel.DnsServer, OperationMode.Update,
					"DnsServers");
				// Links the update to the node through the Id of the node's retrieve operation.
				operation.OperationData.Add("NetworkNode", sourceOperation.Id);
				// Every Update operation holds the same list instance of DNS retrieve operations.
				operation.OperationData.Add("DnsServer", dnsOperations);
				operation.OperationData.Add("RemoveOldData", Section.RemoveOldData);
				// The cast throws InvalidCastException if the section given to the constructor is
				// not a DnsServersSection.
				operation.OperationData.Add(OperationProperties.DnsResolving, ((DnsServersSection)Section).Resolving);
				operations.Add(operation);
			}

			return operations;
		}
	}
}
