using System;
using System.Net;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Фабрика по созданию экземпляров диапазонов IP-адресов туннелями (<see cref="TunnelIPRange" />).
    /// </summary>
    public class TunnelIPRangeFactory
    {
        /// <summary>
        /// Создает экземпляр диапазона IP-адресов туннелями (<see cref="TunnelIPRange" />) 
        /// для переданного сетевого узла по переданным IP-адресам.
        /// </summary>
        /// <param name="networkNode">Сетевой узел.</param>
        /// <param name="ipLeft">IP-адрес из диапазона.</param>
        /// <param name="ipRight">Второй IP-адрес из диапазона.</param>
        /// <returns>Экземпляр сущности диапазона IP-адресов туннелями (<see cref="TunnelIPRange" />).</returns>
        public TunnelIPRange Create(NetworkNode networkNode, string ipLeft, string ipRight = null)
        {
            // Only the node is checked; a null ipLeft goes on to the setters.
            if (networkNode == null)
            {
                throw new ArgumentNullException("networkNode");
            }

            var range = new TunnelIPRange(networkNode);

            // Identical addresses, or no right address, produce a single-address entry instead of
            // a one-element range.
            if (ipRight != null && ipRight != ipLeft)
            {
                range.SetLeftIP(ipLeft);
                range.SetRightIP(ipRight);
            }
            else
            {
                // Used when ipRight is null or equal to ipLeft; only the left value is applied.
                range.SetIP(ipLeft);
            }

            return range;
         }

        /// <summary>
        /// Создает экземпляр сущности диапазона IP-адресов туннелями (<see cref="TunnelIPRange" />) 
        /// для переданного сетевого узла по переданному IP-адресу в диапазоне. 
        /// Если задано значение второго IP-адреса в диапазоне, то этот метод
        /// создает экземпляр сущности диапазона IP-адресов туннелями (<see cref="TunnelIPRange" />),
        /// для переданного сетевого узла по переданным IP-адресам.
        /// </summary>
        /// <param name="networkNode">Сетевой узел.</param>
        /// <param name="ipLeft">IP-адрес из диапазона.</param>
        /// <param name="ipRight">Второй IP-адрес из диапазона.</param>
        /// <returns>Экземпляр сущности диапазона IP-адресов туннелями (<see cref="TunnelIPRange" />).</returns>
        public TunnelIPRange Create(NetworkNode networkNode, IPAddress ipLeft, IPAddress ipRight = null)
        {
            // A null ipLeft throws NullReferenceException from ToString before the node check
            // runs.
            return ipRight != null ? Create(networkNode, ipLeft.ToString(), ipRight.ToString()) : Create(networkNode, ipLeft.ToString());
        }

        /// <summary>
        /// Создает экземпляр сущности диапазона IP-адресов туннелями (<see cref="TunnelIPRange" />)
        /// для переданного сетевого узла по переданному DTO диапазона IP-адресов туннелями.
        /// </summary>
        /// <param name="networkNode">Сетевой узел.</param>
        /// <param name="dto">DTO диапазона IP-адресов туннелями <see cref="TunnelIPRangeDto"/>.</param>
        /// <returns>Экземпляр сущности диапазона IP-адресов туннелями (<see cref="TunnelIPRange" />).</returns>
        public TunnelIPRange Create(NetworkNode networkNode, TunnelIPRangeDto dto)
        {
            // A null dto throws before the node null check runs.
            return Create(networkNode, dto.IPLeft, dto.IPRight);
        }
    }
}
