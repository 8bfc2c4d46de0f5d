/*
 * Gives the tunnel settings base view model its data from the endpoint in the shared context: the
 * endpoint as the node and its TunnelIPRanges as the range list.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class EndpointTunnelSettingsViewModel : TunnelSettingsViewModel
    {
        public EndpointTunnelSettingsViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        protected override NetworkNodeDto NodeDto
        {
            get { return Endpoint; }
        }

        protected override List<TunnelIPRangeDto> TunnelIPRangeDtos
        {
            get { return Endpoint.TunnelIPRanges; }
        }

        private EndpointDto Endpoint
        {
            get
            {
                // The context value is cast on every access rather than cached, so the node and
                // range list always follow the context's current value.
                var networkNode = Context.Value as EndpointDto;
                return networkNode;
            }
        }
    }
}
