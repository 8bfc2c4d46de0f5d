/*
 * Modifies a single DTO through the shared service. The command is enabled only for a BaseDto
 * parameter.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class GenericModifyCommand : CommandBase
    {

        public GenericModifyCommand()
        {
            ParameterType = CommandParameterType.CollectionSelectedItem;
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            return parameter is BaseDto;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var dto = parameter as BaseDto;
            // ModifyObjects takes a list, so the single item is wrapped in a one-element list.
            var dtos = new List<BaseDto> { dto };
            Service.ModifyObjects(dtos);
        }
    }
}
