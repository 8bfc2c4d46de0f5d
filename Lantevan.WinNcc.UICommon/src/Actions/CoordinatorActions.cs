/*
 * Maps Enter and left double-click in the coordinator view to editing a NetworkNodeDto, with the
 * view model itself as the bound command parameter.
 */
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.ViewModels;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.Actions
{
    public static class CoordinatorActions
    {
        public static InputBindingCollection Create(IViewModel view)
        {
            // One command instance, with ParameterType set to CollectionSelectedItem, serves both
            // gestures.
            var command = new EditObjectCommand<NetworkNodeDto> { ParameterType = CommandParameterType.CollectionSelectedItem };

            var actions = new InputBindingCollection
            {
                ActionManager.CreateAction(new KeyGesture(Key.Enter), command, view, string.Empty),
                ActionManager.CreateAction(new MouseGesture {MouseAction = MouseAction.LeftDoubleClick}, command, view, string.Empty)
            };
            return actions;
        }
    }
}
