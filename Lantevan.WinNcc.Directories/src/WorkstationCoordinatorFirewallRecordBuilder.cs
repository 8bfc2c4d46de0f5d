/*
 * Serves workstations that use a coordinator as their firewall. Each enabled
 * CoordinatorFirewallSettings yields one "PRID=" record naming the coordinator loaded from the
 * database. Disabled or other settings produce nothing here. Each lookup opens its own transaction
 * scope and repository, so a node with two such settings makes two separate lookups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    [IpLirBuilder(FirewallType.Coordinator, NodeType = DomainModel.Workstation)]
    public class WorkstationCoordinatorFirewallRecordBuilder : WorkstationFirewallRecordBuilderBase
    {
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForNode(NetworkNodeData node)
        {
            var settings = CheckSettings(node);

            if (settings == null)
            {
                return Enumerable.Empty<IplirAdrRecord>();
            }

            var resultIpLirRows = new List<IplirAdrRecord>();

            foreach (var setting in settings)
            {
                var isUseFirewall = UseFirewall(node, setting);

                if (isUseFirewall)
                {
                    if (setting is CoordinatorFirewallSettings)
                    {
                        // Read-uncommitted isolation lets the lookup see rows that other
                        // transactions have not yet committed.
                        var options = new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted };

                        // RequiresNew asks for a transaction separate from any ambient one.
                        // Complete runs only after the repository is disposed, and an exception
                        // during the lookup leaves it uncalled.
                        using (var transaction = new TransactionScopeDecorator(TransactionScopeOption.RequiresNew, options))
                        {
                            using (var repository = new EntityRepository(new UnitOfWork()))
                            {
                                var coordinator = repository.GetById<Coordinator>(((CoordinatorFirewallSettings)setting).FirewallCoordinatorId);

                                // The Id comes from the loaded entity, so a FirewallCoordinatorId
                                // that resolves to coordinator 42 gives "PRID=42".
                                resultIpLirRows.Add(new IplirAdrRecord(node.NetworkAddress,
                                    string.Format("PRID={0}", coordinator.Id),
                                    setting.ConfigurationType));
                            }

                            transaction.Complete();
                        }
                    }
                }
            }

            return resultIpLirRows;
        }
    }
}
