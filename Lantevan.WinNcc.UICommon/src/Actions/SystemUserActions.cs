/*
 * Maps the system user view's gestures to user commands: Enter and left double-click edit, Ctrl+N
 * creates and Delete deletes.
 */
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.ViewModels;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.Actions
{
    public class SystemUserActions
    {
        public static InputBindingCollection Create(IViewModel view)
        {
            // Every command receives the view model through the empty path and is a separate
            // instance, including the two edit ones.
            var actions = new InputBindingCollection
            {
                ActionManager.CreateAction(new KeyGesture(Key.Enter), new EditSystemUserCommand(), view, string.Empty),
                ActionManager.CreateAction(new MouseGesture {MouseAction = MouseAction.LeftDoubleClick}, new EditSystemUserCommand(), view, string.Empty),
                ActionManager.CreateAction(new KeyGesture(Key.N, ModifierKeys.Control), new CreateSystemUserCommand(), view, string.Empty),
                ActionManager.CreateAction(new KeyGesture(Key.Delete), new DeleteSystemUserCommand(), view, string.Empty)
            };
            return actions;
        }
    }
}
