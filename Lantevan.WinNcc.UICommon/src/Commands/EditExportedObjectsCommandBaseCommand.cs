/*
 * Base for commands that edit the exported objects of the network held in a collection's context.
 * It exposes that network and disables the command when none is available. The command also stays
 * enabled in read-only state.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.ViewModels;



namespace Lantevan.WinNcc.UICommon.Commands
{
	public abstract class EditExportedObjectsCommandBaseCommand : CommandWithBusyIndication
	{
		public EditExportedObjectsCommandBaseCommand()
		{
			this.ParameterType = CommandParameterType.Collection;

			this.EnabledInReadOnlyState = true;
		}


		protected NetworkDto TrustedNetworkDto
		{
			get
			{
				// Yields null when there is no context, when its value is null, or when the value
				// is a BaseDto that is not a NetworkDto.
				if (this.CommandContext != null && this.CommandContext.GetContext<BaseDto>().Value != null)
				{
					return this.CommandContext.GetContext<BaseDto>().Value as NetworkDto;
				}

				return null;
			}
		}


		protected override bool CanExecuteCommand(object parameter)
		{
			// Both the base conditions and a resolvable network are needed, so subclasses can use
			// TrustedNetworkDto without a null check once executed.
			return base.CanExecuteCommand(parameter) && this.TrustedNetworkDto != null;
		}
	}
}
