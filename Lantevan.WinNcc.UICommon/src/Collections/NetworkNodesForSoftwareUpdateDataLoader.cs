using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.ModelContracts;

namespace Lantevan.WinNcc.UICommon.Collections
{
    /// <summary>
    /// Загрузчик объектов <see cref="NetworkObjectDto"/>, с поддерджкой значения 
    /// <see cref="NetworkNodesForSoftwareUpdateDataLoader.ShowAllNetworkNodes"/> и <see cref="NetworkNodesForSoftwareUpdateDataLoader.SoftwareUpdateType"/>.
    /// </summary>
    public class NetworkNodesForSoftwareUpdateDataLoader : QueryObjectDataLoader<NetworkObjectDto, QueryObject>
    {
        private readonly IClientService service;

        /// <summary>
        /// Инициализирует новый экземпляр класса NetworkNodesForSoftwareUpdateDataLoader.
        /// Учитываются только <see cref="NetworkGroupDto"/> и <see cref="NetworkNodeDto"/>.
        /// </summary>
        /// <param name="queryObject"> Объект запроса.</param>
        /// <param name="service"> Сервис для запроса объектов.</param>
        public NetworkNodesForSoftwareUpdateDataLoader(QueryObject queryObject, IClientService service)
        {
            Query = queryObject;
            this.service = service;
        }

        /// <summary>Возвращает or sets a value for show all network nodes.</summary>
        /// <value>True - показать все сетевые ноды (без ограничения по версии). </value>
        public bool ShowAllNetworkNodes { get; set; }

        /// <summary>
        /// Selects the update type used by both service queries below.
        /// </summary>
        public SoftwareUpdateType SoftwareUpdateType { get; set; }

        /// <summary>
        /// Returns a single page: the nodes plus the network groups for the selected update type,
        /// filtered by a case-insensitive substring of Name.
        /// </summary>
        public override IEnumerable<NetworkObjectDto> GetObjects(int pageNumber, int pageSize)
        {
            // Later pages return null so that the whole set is delivered only once.
            if (pageNumber > 0)
            {
                return null;
            }

            // With ShowAllNetworkNodes set, the nodes come from the base query object loader.
            // Otherwise the service returns only the nodes suited to the update type.
            var nodes = this.ShowAllNetworkNodes
                ? base.GetObjects(pageNumber, pageSize)
                : this.service.GetNetworkNodesForSoftwareUpdate(this.SoftwareUpdateType);
            // Groups are always added, whichever source supplied the nodes. Union drops duplicates
            // by the default equality of the objects.
            nodes = nodes.Union(this.service.GetNetworkGroupsForSoftwareUpdate(this.SoftwareUpdateType));

            if (!string.IsNullOrWhiteSpace(this.Filter))
            {
                // The filter applies to nodes and groups alike.
                nodes = nodes.Where(x => x.Name.IndexOf(this.Filter, StringComparison.OrdinalIgnoreCase) != -1);
            }

            return nodes;
        }
    }
}
