/*
 * Maps Enter and left double-click in the network group view to editing a NetworkGroupDto, passing
 * the view model as the bound command parameter.
 */
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.ViewModels;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.Actions
{
    public static class NetworkGroupActions
    {
        public static InputBindingCollection Create(IViewModel view)
        {
            // Each gesture gets its own command instance.
            var actions = new InputBindingCollection
            {
                ActionManager.CreateAction(new KeyGesture(Key.Enter), new EditObjectCommand<NetworkGroupDto>(), view, string.Empty),
                ActionManager.CreateAction(new MouseGesture {MouseAction = MouseAction.LeftDoubleClick}, new EditObjectCommand<NetworkGroupDto>(), view, string.Empty)
            };
            return actions;
        }
    }
}
