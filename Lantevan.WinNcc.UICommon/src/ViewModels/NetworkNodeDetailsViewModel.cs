/*
 * Base view model for a network node's details, which can add DNS and WINS server tabs as child
 * views that share its context. Each Delete method first passes the owner id to the matching tab's
 * DeleteDnsAndWinsServers. It then removes entries from the node's own DnsServers or WinsServers
 * list, but only entries whose NetworkNodeId equals the node's Id. The two-argument overloads keep
 * the entries whose address appears in a semicolon-separated list. AddDnsServersTab or
 * AddWinsServersTab must run before the matching Delete methods, because the tab fields are set
 * only there.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Абстрактная модель представления для сетевого устройства.
    /// </summary>
    public abstract class NetworkNodeDetailsViewModel : TabbedViewModel
    {
        protected const string SettingsGroupName = "SettingsGroupName";
        /// <summary>
        /// Null until AddDnsServersTab runs, and the DNS Delete methods call through it.
        /// </summary>
        private DnsServerTabViewModel dnsServerTabViewModel;
        /// <summary>
        /// Null until AddWinsServersTab runs, and the WINS Delete methods call through it.
        /// </summary>
        private WinsServerTabViewModel winsServerTabViewModel;

        protected NetworkNodeDetailsViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
        }           

        /// <summary>
        /// The list filter uses the context node's Id, not ownerNodeId, so only entries belonging
        /// to the node itself leave its DnsServers list.
        /// </summary>
        public void DeleteDnsServer(int ownerNodeId) 
        {
            dnsServerTabViewModel.DeleteDnsAndWinsServers(ownerNodeId);
            var node = Context.Value as NetworkNodeDto;

            //Удаляем сервера
            var dnsServersToDelete = node.DnsServers.Where(x => x.NetworkNodeId == node.Id).ToList();
            node.DnsServers.RemoveAll(x => dnsServersToDelete.Contains(x));
        }

        /// <summary>
        /// Same two steps as the one-argument DeleteDnsServer, applied to the WINS tab and
        /// WinsServers.
        /// </summary>
        public void DeleteWinsServer(int ownerNodeId) 
        {
            winsServerTabViewModel.DeleteDnsAndWinsServers(ownerNodeId);
            var node = Context.Value as NetworkNodeDto;

            //Удаляем сервера
            var winsServersToDelete = node.WinsServers.Where(x => x.NetworkNodeId == node.Id).ToList();
            node.WinsServers.RemoveAll(x => winsServersToDelete.Contains(x));
        }

        public void DeleteDnsServer(int ownerNodeId, string address) 
        {
            
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            var addresses = address.Split(new[] { ';' });

            dnsServerTabViewModel.DeleteDnsAndWinsServers(ownerNodeId);
            var node = Context.Value as NetworkNodeDto;

            //Удаляем сервера
            var dnsServersToDelete = node.DnsServers.Where(x => x.NetworkNodeId == node.Id && addresses.Contains(x.Address) == false).ToList();
            
            node.DnsServers.RemoveAll(x => dnsServersToDelete.Contains(x));
          
        }

        /// <summary>
        /// Same rule as the DNS overload, applied to WinsServers: listed addresses are kept.
        /// </summary>
        public void DeleteWinsServer(int ownerNodeId, string address) 
        {

            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            
            var addresses = address.Split(new[] { ';' });
            winsServerTabViewModel.DeleteDnsAndWinsServers(ownerNodeId);
            var node = Context.Value as NetworkNodeDto;

            //Удаляем сервера
            var winsServersToDelete = node.WinsServers.Where(x => x.NetworkNodeId == node.Id && addresses.Contains(x.Address) == false).ToList();
            node.WinsServers.RemoveAll(x => winsServersToDelete.Contains(x));
        }

        /// <summary>
        /// Добавляет вкладку "DNS-серверы" в список дочерних ViewModel.
        /// </summary>
        /// <param name="description"> Описание для вкладки.</param>
        protected void AddDnsServersTab(string description)
        {
            // The tab gets this view model's Context, so it edits the same node DTO that the
            // Delete methods filter.
            dnsServerTabViewModel = new DnsServerTabViewModel(Context)
            {
                GroupName = SettingsGroupName,
                ViewModelTemplate = "DnsServersTemplate",
                Name = Resources.DnsServers,
                Description = description,
                HelpTopicIdentifier = "DNS_WINS_servers_settings.htm"
            };

            AddChildView(dnsServerTabViewModel);
        }

        /// <summary>
        /// Добавляет вкладку "WINS-серверы" в список дочерних ViewModel.
        /// </summary>
        /// <param name="description"> Описание для вкладки.</param>
        protected void AddWinsServersTab(string description)
        {
            // Built like the DNS tab and shares its help topic, but uses its own template and
            // name.
            winsServerTabViewModel = new WinsServerTabViewModel(Context)
            {
                GroupName = SettingsGroupName,
                ViewModelTemplate = "WinsServersTemplate",
                Name = Resources.WinsServers,
                Description = description,
                HelpTopicIdentifier = "DNS_WINS_servers_settings.htm"
            };

            AddChildView(winsServerTabViewModel);
        }
    }
}
