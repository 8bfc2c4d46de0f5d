/*
 * Maps Enter and left double-click in the DNS segment view to editing a DnsSegmentDto, passing the
 * view model as the bound command parameter.
 */
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.ViewModels;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.Actions
{
    public static class DnsSegmentsActions
    {
        public static InputBindingCollection Create(IViewModel view)
        {
            // Each gesture gets its own command instance.
            var actions = new InputBindingCollection
            {
                ActionManager.CreateAction(new KeyGesture(Key.Enter), new EditObjectCommand<DnsSegmentDto>(), view, string.Empty),
                ActionManager.CreateAction(new MouseGesture {MouseAction = MouseAction.LeftDoubleClick}, new EditObjectCommand<DnsSegmentDto>(), view, string.Empty)
            };
            return actions;
        }
    }
}
