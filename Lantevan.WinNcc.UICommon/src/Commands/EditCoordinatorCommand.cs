/*
 * Specialises the generic object edit command for CoordinatorDto and configures it to receive a
 * single value as its parameter rather than a selected collection item.
 */
using System.Windows;
using Lantevan.WinNcc.Common;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Models;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class EditCoordinatorCommand : EditObjectCommand<CoordinatorDto>
    {
        public EditCoordinatorCommand()
        {
            ParameterType = CommandParameterType.SingleValue;
        }
    }
}
