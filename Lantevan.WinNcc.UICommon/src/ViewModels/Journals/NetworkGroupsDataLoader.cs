using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Collections;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Загружает данные о группах, в которые входят узлы безопасности.
    /// </summary>
    public class NetworkGroupsDataLoader : DataLoader<NetworkGroupDto>
    {
        private readonly IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        /// <summary>
        /// Node order is kept as given and passed to the service in that order.
        /// </summary>
        private readonly int node1Id;      
        private readonly int node2Id;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkGroupsDataLoader"/>.
        /// </summary>
        /// <param name="node1Id">Идентификатор узла безопасности - участника события.</param>
        /// <param name="node2Id">Идентификатор узла безопасности - инициатора события.</param>
        public NetworkGroupsDataLoader(int node1Id, int node2Id)
        {
            this.node2Id = node2Id;
            this.node1Id = node1Id;
        }

        /// <summary>
        /// Возвращает данные о группах, в которые входят узлы.
        /// </summary>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Количество данных на странице.</param>
        /// <returns>Последовательность данных о группах, в которые входят узлы.</returns>
        public override IEnumerable<NetworkGroupDto> GetObjects(int pageNumber = 0, int pageSize = 0)
        {
            // Only the first page is loaded; the page size is ignored and later pages return null.
            if (pageNumber > 0)
            {
                return null;
            }

            // Returns the groups linking the first node to the second, as found by the service.
            return this.service.GetGroupsWhichLinkNetworkNodes(this.node1Id, this.node2Id);
        }
    }
}
