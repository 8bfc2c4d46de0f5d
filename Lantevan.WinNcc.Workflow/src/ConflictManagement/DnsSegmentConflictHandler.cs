using System.Linq;

using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using static Lantevan.WinNcc.Core.SerializerHelper;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    /// <summary>
    /// Предоставляет реализацию службы проверки конфликтов исключающих
    /// использование имен DNS для дальнейшего их применения.
    /// </summary>
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.SetDnsSegmentsForDnsServers, ConflictTypeNumber.SetDnsSegmentsForDnsServers)]
    public class DnsSegmentConflictHandler : ConflictHandlerBase
    {
        /// <summary>
        /// Проверяет модель предметной области на конфликты и записывает данные в журнал.
        /// </summary>
        /// <param name="repository">Хранилище сетевых объектов.</param>
        /// <param name="conflictFactory">Фабрика конфликтов.</param>
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, System.Collections.Generic.IEnumerable<INccEntity2> entities = null)
        {
            // The server IDs are de-duplicated because they are used both to load the nodes and as
            // the serialized conflict data.
            var dnsServers = repository.GetDnsServersWithNoSegments().Distinct().ToList();
            if (dnsServers.Any())
            {
                var networkNodesWithoutDnsSegmentConflict = repository.GetNetworkNodesByIdList(dnsServers);
                // The list of server IDs is serialized and stored as the conflict's data, next to
                // the loaded nodes.
                var infoServersWithoutDnsSegmentConflict = DataContractSerializer.Serialize(dnsServers, null);
                conflictFactory.Create(ConflictTypeNumber.SetDnsSegmentsForDnsServers, networkNodesWithoutDnsSegmentConflict, infoServersWithoutDnsSegmentConflict);
            }
        }
    }
}
