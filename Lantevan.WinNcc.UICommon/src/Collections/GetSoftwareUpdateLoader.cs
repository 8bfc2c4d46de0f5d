/*
 * Loads every software update without content as one page, sorted by update date, and can narrow
 * them by the localized name of their update type. A static table built once maps each update type
 * to its resource description, and the filter matches against that text rather than against any
 * item name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Unity;

namespace Lantevan.WinNcc.UICommon.Collections
{
    public class GetSoftwareUpdateLoader : DataLoader<SoftwareUpdateDto>
    {
        /// <summary>
        /// Словарь названий для типов обновлений ПО из локализации.
        /// </summary>
        private static readonly IDictionary<SoftwareUpdateType, string> updateTypes;

        /// <summary>
        /// Runs once for the type, before first use, adding one entry per value of
        /// SoftwareUpdateType.
        /// </summary>
        static GetSoftwareUpdateLoader()
        {
            updateTypes = new Dictionary<SoftwareUpdateType, string>();

            var values = typeof(SoftwareUpdateType).GetEnumValues().OfType<SoftwareUpdateType>();
            foreach (var v in values)
            {
                updateTypes.Add(v, EnumHelper.GetResourceDescription(v));    
            }
        }

        readonly IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        public override IEnumerable<SoftwareUpdateDto> GetObjects(int pageNumber, int pageSize)
        {
            // The first page fetches and sorts the full list; later page numbers return null.
            if (pageNumber > 0)
                return null;

            // Sorted ascending by DateUpdated and materialized with ToList, so the service is
            // queried once per page-0 request.
            var items = this.service.GetSoftwareUpdatesWithoutContent().OrderBy(item => item.DateUpdated).ToList();

            if (string.IsNullOrWhiteSpace(this.Filter))
                return items;

            // For example, a Filter of "abc" keeps an item whose type description contains "ABC";
            // items whose type has no table entry are dropped.
            return items.Where(item => updateTypes.ContainsKey(item.SoftwareUpdateType) && !(updateTypes[item.SoftwareUpdateType].IndexOf(this.Filter, StringComparison.OrdinalIgnoreCase) == -1));
        }
    }
}
