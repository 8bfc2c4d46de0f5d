using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Collections;

namespace Lantevan.WinNcc.UICommon.DataLoaders
{
	/// <summary>
	/// Предоставляет загрузчика данных для связей между узлами, сети которых выбраны в фильтре.
	/// </summary>
	public class NetworkNodeLinksWithNetworkSelectionDataLoader : QueryObjectDataLoader<NetworkNodesLinkDto, QueryObject>
	{
		private readonly int sourceId;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="NetworkNodeLinksWithNetworkSelectionDataLoader" />.
		/// </summary>
		/// <param name="sourceId">Идентификатор источника данных.</param>
		/// <param name="queryObject">Объект запроса.</param>
		public NetworkNodeLinksWithNetworkSelectionDataLoader(int sourceId, QueryObject queryObject)
		{
			this.sourceId = sourceId;
			this.Query = queryObject;
		}

		/// <summary>
		/// Получает постраничную коллекцию объектов с учетом параметра поиска строки и фильтрации выбранной сети.
		/// </summary>
		/// <param name="pageNumber">Номер постраничной группы.</param>
		/// <param name="pageSize">Размер страницы.</param>
		/// <returns>Объекты, соответствующие критериям.</returns>
		public override IEnumerable<NetworkNodesLinkDto> GetObjects(int pageNumber, int pageSize)
		{
			// Without a "Network" filter an empty list is sent; if the filter value is not a
			// sequence of integers, the cast yields null and null is sent.
			IEnumerable<int> networkIds = new List<int>();
			var nameFilter = string.Empty;

			if (this.Query.Filters.Contains("Network"))
			{
				networkIds = this.Query.Filters["Network"] as IEnumerable<int>;
			}

			if (this.Query.Filters.Contains("Name"))
			{
				nameFilter = this.Query.Filters["Name"].ToString();
			}

			// The page number is zero-based here and is sent one-based, so page 0 is requested as
			// page 1.
			return this.Service.GetNetworkNodesLinksByFilter(this.sourceId, networkIds, nameFilter, pageNumber + 1, pageSize);
		}
	}
}
