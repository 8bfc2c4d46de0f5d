/*
 * Stores a node's allowed incoming tunnel addresses as generic template elements, each holding a
 * left and a right IP string, and exposes them through TunnelIpRangeElement wrappers. A single
 * address is stored as a range whose right bound is an empty string, so the address methods and
 * the range methods share one path. Adding creates and fills a new element, finding compares both
 * strings, and removing finds first and throws when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts.Templates
{
    /// <summary>
    /// Определяет диапазон/список IP-адресов и разрешает входящие туннели для любых узлов, IP-адрес каждого из которых попадает в этот диапазон/список.
    /// </summary>
    public class TunnelIPRangeSection : TemplateSection
    {
        /// <summary>
        /// Protected, so instances are created through Activator with the non-public flag, as
        /// Template does.
        /// </summary>
        protected TunnelIPRangeSection()
        {
        }

        public override TemplateSectionType SectionType
        {
            get { return TemplateSectionType.TunnelIPRange; }
        }

        /// <summary>
        /// Список ip-диапазонов, в которые входят идентификаторы узлов защищенной сети, имеющих
        /// входящие туннели с текущим узлом.
        /// </summary>
        public IEnumerable<TunnelIpRangeElement> TunnelIpRangeElements
        {
            // Builds a new array of new wrappers on each read.
            get { return Elements.Select(e => new TunnelIpRangeElement(e)).ToArray(); }
        }

        protected override TemplateNodeType ApplicableNodeType
        {
            get { return TemplateNodeType.Coordinator | TemplateNodeType.Endpoint;}
        }

        protected override bool HasSingleElement
        {
            get { return false; }
        }

        /// <summary>
        /// Добавляет возможность туннеля для указанного IP-адреса.
        /// </summary>
        /// <param name="ip">IP адрес.</param>
        public void AddIpAddress(string ip)
        {
            AddIpRange(ip, string.Empty);
        }

        public void AddIpRange(string startIp, string endIp)
        {
            var ipRangeElement = new TunnelIpRangeElement(new TemplateElement());
            ipRangeElement.SetTunnel(startIp, endIp);
            AddElement(ipRangeElement.TemplateElement);
        }

        public TunnelIpRangeElement FindIpAddress(string ipAddress)
        {
            return FindIpRange(ipAddress, string.Empty);
        }

        public TunnelIpRangeElement FindIpRange(string startIp, string endIp)
        {
            return TunnelIpRangeElements.FirstOrDefault(element => element.LeftIp.Equals((startIp ?? string.Empty)) && element.RightIp.Equals((endIp ?? string.Empty)));
        }

        public void RemoveIpAddress(string ipAddress)
        {
            RemoveIpRange(ipAddress, string.Empty);
        }

        public void RemoveIpRange(string startIp, string endIp)
        {
            TunnelIpRangeElement ipRangeElement = FindIpRange(startIp, endIp);
            if (ipRangeElement == null)
            {
                throw new ArgumentException(Resources.SpecifiedIpAddressDoesntExistInTemplate);
            }

            RemoveElement(ipRangeElement.TemplateElement);
        }
    }
}
