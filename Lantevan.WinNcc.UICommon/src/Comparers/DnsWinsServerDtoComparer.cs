namespace Lantevan.WinNcc.UICommon.Comparers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Lantevan.WinNcc.Contracts.Dto;

    /// <summary>
    /// Компаратор DNS/WINS-серверов: серверы, уже стоящие в текущем списке, сохраняют свой порядок и идут первыми,
    /// остальные упорядочиваются по имени и адресу.
    /// </summary>
    public class DnsWinsServerDtoComparer : IComparer<DnsWinsServerDto>
    {
        private readonly ListSortDirection direction;

        private readonly IList<DnsWinsServerDto> currentOrder;

        private readonly IpAddressComparer addressComparer = new IpAddressComparer();

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsWinsServerDtoComparer"/> class.
        /// </summary>
        /// <param name="direction">Направление сортировки.</param>
        /// <param name="currentOrder">Текущий порядок серверов (может отсутствовать).</param>
        public DnsWinsServerDtoComparer(ListSortDirection direction, IList<DnsWinsServerDto> currentOrder = null)
        {
            this.direction = direction;
            this.currentOrder = currentOrder ?? new List<DnsWinsServerDto>();
        }

        /// <inheritdoc />
        public int Compare(DnsWinsServerDto x, DnsWinsServerDto y)
        {
            var result = GetPosition(x).CompareTo(GetPosition(y));
            if (result == 0)
            {
                result = string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
            }

            if (result == 0)
            {
                result = addressComparer.Compare(x.Address, y.Address);
            }

            return direction == ListSortDirection.Ascending ? result : -result;
        }

        private int GetPosition(DnsWinsServerDto server)
        {
            for (var i = 0; i < currentOrder.Count; i++)
            {
                if (currentOrder[i].Id == server.Id && currentOrder[i].Address == server.Address)
                {
                    return i;
                }
            }

            return int.MaxValue;
        }
    }
}
