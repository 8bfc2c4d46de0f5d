/*
 * Base view model for list rows that belong to a network. It adds columns for the network name and
 * the description, and it supplies the object's name. The network's context is fetched by the
 * row's network id on first use. When change events arrive for that network, the cached context is
 * dropped so the name is read again.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Attributes;
using System.Collections.Generic;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public abstract class NetworkObjectInListViewModel : ItemInListViewModel
    {
        private DtoContext network;

        /// <summary>
        /// Turns the DTO into a context through ContextFactory and passes it to the other
        /// constructor.
        /// </summary>
        protected NetworkObjectInListViewModel(NetworkObjectDto dto)
            : this(ContextFactory.GetContextForDto(dto))
        {

        }

        protected NetworkObjectInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {

        }

        [Column("Network", CanFilter = false, IsVisible = true, DisplayIndex = 100)]
        public string NetworkName
        {
            get
            {
                return Network.Proxy.Name;
            }
        }

        [Column("Description", IsVisible = false, DisplayIndex = 70, ShowInContextMenu = true, CanChangeVisibility = true)]
        public string ObjectDescription
        {
            get
            {
                return DtoProxy.Description;
            }
        }

        public virtual string ObjectName
        {
            get
            {
                return DtoProxy.Name;
            }
        }

        protected DtoContext Network
        {
            get
            {
                // Lazy lookup by the row's NetworkId; the result is kept until
                // ProcessAdditionalActions clears it.
                if (network == null)
                {
                    network = ContextFactory.GetContext(DtoProxy.NetworkId, DomainModel.Network);
                }

                return network;
            }
        }

        public override string ToString()
        {
            return ObjectName;
        }

        protected override void ProcessAdditionalActions(IEnumerable<BaseEventData> eventsData)
        {
            // Nothing needs refreshing while the context was never loaded, because the next read
            // fetches it anyway.
            if (network != null)
            {
                DomainModel domainModel = DomainModel.Network;
                int networkId = network.Proxy.Id;
                if (HasObjectEvent(domainModel, new int[] { networkId }, eventsData))
                {
                    // Dropping the cache makes the next NetworkName read go through Network and
                    // resolve a fresh context, and Notify is then called for NetworkName.
                    network = null;
                    Notify(() => NetworkName);
                }
            }
        }
    }
}
