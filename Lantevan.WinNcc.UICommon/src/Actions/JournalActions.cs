/*
 * Maps Enter and left double-click in the journal view to ShowJournalCommand, with the view model
 * as the bound command parameter.
 */
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.ViewModels;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.Actions
{
    public class JournalActions
    {
        public static InputBindingCollection Create(IViewModel view)
        {
            // Each gesture gets its own command instance.
            var actions = new InputBindingCollection
            {
                ActionManager.CreateAction(new KeyGesture(Key.Enter), new ShowJournalCommand(), view, string.Empty),
                ActionManager.CreateAction(new MouseGesture {MouseAction = MouseAction.LeftDoubleClick}, new ShowJournalCommand(), view, string.Empty)
            };
            return actions;
        }
    }
}
