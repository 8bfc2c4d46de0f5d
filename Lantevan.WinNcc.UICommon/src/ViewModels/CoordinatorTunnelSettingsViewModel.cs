/*
 * Feeds the tunnel settings base class with the context value cast to CoordinatorDto, and takes
 * the tunnel IP ranges from that coordinator's TunnelIPRanges list.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	public class CoordinatorTunnelSettingsViewModel : TunnelSettingsViewModel
	{
		public CoordinatorTunnelSettingsViewModel(IModelContext<BaseDto> context) : base(context)
		{
		}

		private CoordinatorDto Coordinator
		{
			get
			{
				return Context.Value as CoordinatorDto;
			}
		}

		protected override NetworkNodeDto NodeDto => Coordinator;

		protected override List<TunnelIPRangeDto> TunnelIPRangeDtos => Coordinator.TunnelIPRanges;
	}
}
