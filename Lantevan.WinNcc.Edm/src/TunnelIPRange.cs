using System;
using System.Linq;
using System.Net;
using System.Text;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Edm.TemplateValidation;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Диапазон IP-адресов
    /// </summary>
    public class TunnelIPRange : DomainObject<TunnelIPRange>, INccEntity2
    {
        /// <summary>
        /// Шаблон проверки IP-адреса
        /// </summary>
        private const string IPAddressPattern = "^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";

        /// <summary>
        /// Сетевой узел, создавший текущий объект
        /// </summary>
        private NetworkNode networkNode;

        /// <summary>
        /// Левая граница диапазона IP-адресов
        /// </summary>
        private string leftIP;
        
        /// <summary>
        /// Правая граница диапазона IP-адресов. NULL - если диапазон содержит только 1 адрес
        /// </summary>
        private string rightIP;

        /// <summary>
        /// Конструктор сущности диапазона IP-адресов
        /// </summary>
        /// <param name="networkNode">Сервер, создавший текущую сущность</param>        
        internal TunnelIPRange(NetworkNode networkNode) : this()
        {
            // This goes through the setter, so a null node is rejected with a
            // BusinessRuleException.
            NetworkNode = networkNode;
        }

        /// <summary>
        /// Конструктор сущности диапазона IP-адресов
        /// </summary>
        internal TunnelIPRange()
        {
            EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Возвращает или задает ТУ, для потомков выделены диапазоны адресов
        /// </summary>
        /// <returns>Координатор</returns>
        public virtual NetworkNode NetworkNode
        {
            get
            {
                return networkNode;
            }
            set
            {
                // A range must always belong to a node, so null is rejected here as well as in the
                // constructor.
                if (value == null) { throw new BusinessRuleException(Resources.CoordinatorCannotBeNullExceptionMessage); }
                networkNode = value;
            }
        }

        /// <summary>
        /// Сведения о состоянии комплексной сущности
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Левая (нижняя) граница диапазона IP-адресов или единственный IP-адрес в записи
        /// </summary>
        public virtual string LeftIP
        {
            get
            {
                return leftIP;
            }
        }

        /// <summary>
        /// Правая (верхняя) граница диапазона IP-адресов или null, если запись представляет один адрес
        /// </summary>
        public virtual string RightIP
        {
            get
            {
                return rightIP;
            }
        }

        /// <summary>
        /// Возвращает признак того 
        /// что запись содержит только один IP-адрес
        /// </summary>
        public virtual bool IsSingleIPAddress
        {
            get
            {
                // A range counts as one address when there is no right bound, or when both bounds
                // have exactly the same text.
                return RightIP == null || LeftIP.Equals(RightIP);
            }
        }

        /// <summary>
        /// Устанавливает единственное значение IP-адреса
        /// </summary>
        /// <param name="ip">IP-адрес</param>
        public virtual void SetIP(string ip)
        {
            if (string.IsNullOrEmpty(ip))
            {
                throw new ArgumentException(Resources.IpAddressCannotBeNull);
            }
            if (!Regex.IsMatch(ip, IPAddressPattern))
            {
                throw new ArgumentException(Resources.IPAddressIsNotValid);
            }

            // Only the left bound is set. Any right bound that was already there stays as it is.
            leftIP = ip;
        }

        /// <summary>
        /// Устанавливает нижнюю границу диапазона IP-адресов 
        /// </summary>
        /// <param name="ip">IP-адрес</param>
        public virtual void SetLeftIP(string ip)
        {
            if (string.IsNullOrEmpty(ip))
            {
                throw new ArgumentException(Resources.LowerBoundOfIpRangeCannotBeNull);
            }
            if (!Regex.IsMatch(ip, IPAddressPattern))
            {
                throw new ArgumentException(Resources.LeftBoundIsNotIPAddress);
            }
           
            leftIP = ip;
        }
        
        /// <summary>
        /// Устанавливает верхнюю границу диапазона IP-адресов
        /// </summary>
        /// <param name="ip">IP-адрес</param>
        public virtual void SetRightIP(string ip)
        {
            //Проверяетcя только если ip задан, так 
            //как возможно уствновка одного ip-адреса
            //без указания всего спектра адресов
            if (!string.IsNullOrEmpty(ip))
            {
                var ipRegex = new Regex(IPAddressPattern);
                bool isRightBoundIsCorrect = ipRegex.IsMatch(ip);

                if (!isRightBoundIsCorrect) 
                {
                    throw new ArgumentException(Resources.RightBoundIsNotIPAddress);
                }

                // The order check runs only when a left bound already exists. A right bound set
                // first is not compared with a left bound added later.
                if (!string.IsNullOrEmpty(LeftIP))
                {
                    if (IPAddressHelper.IsLess(ip, LeftIP))
                    {
                        throw new ArgumentException(Resources.LowerBoundCannotBeLessThanRightBound);
                    }
                }
            }
            
            rightIP = string.IsNullOrEmpty(ip) ? null : ip;
        }

        /// <summary>
        /// Возвращает строковое представление диапазона IP-адресов
        /// </summary>
        /// <returns>Строковое представление диапазона IP-адресов</returns>
        public override string ToString()
        {
            // A record with no left bound falls back to the base text, not an address.
            if (leftIP == null)
            {
                return base.ToString();
            }

            var result = new StringBuilder(leftIP);
            if (rightIP != null)
            {
                // The format is "left-right". With no right bound, only the left address is shown.
                result.Append('-').Append(rightIP);
            }
            return result.ToString();
        }

        /// <summary>
        /// Возвращает признак того, что ip-адрес находится в указанном диапазоне
        /// </summary>
        /// <param name="address">IP-адрес</param>
        /// <returns>True - ip-адрес находится в указанном диапазоне, False - ip-адрес не находится в указанном диаппазоне</returns>
        public virtual bool IsInRange(string address) 
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                throw new ArgumentNullException("address");
            }

            // IPAddress.Parse throws FormatException for text it cannot read. Whitespace-only
            // input is turned away earlier as ArgumentNullException.
            IPAddress ipAddress = IPAddress.Parse(address);
            IPAddress leftAddress;

            if (this.IsSingleIPAddress)
            {
                // In single-address mode, whichever bound is present is used. IPAddress.Equals
                // compares the address values, not the text.
                leftAddress = IPAddress.Parse(this.LeftIP ?? this.RightIP);
                return Equals(leftAddress, ipAddress);
            }
            else
            {
                IPAddress startAddress = IPAddress.Parse(this.LeftIP);
                IPAddress endAddress = IPAddress.Parse(this.RightIP);

                uint startAddressUint = BitConverter.ToUInt32(startAddress.GetAddressBytes().Reverse().ToArray(), 0);
                uint endAddressUint = BitConverter.ToUInt32(endAddress.GetAddressBytes().Reverse().ToArray(), 0);
                uint ipAddressUint = BitConverter.ToUInt32(ipAddress.GetAddressBytes().Reverse().ToArray(), 0);

                return ipAddressUint >= startAddressUint && ipAddressUint <= endAddressUint;
            }
        }
    }
}
