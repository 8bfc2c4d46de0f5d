/*
 * Configures an object-editing dialog page whose OK and Accept buttons save the tabbed view
 * through a hidden ModifyObjectCommand. OK sets the window's DialogResult to true only when the
 * save reports success. Accept saves and leaves the dialog open. Accept is enabled only while the
 * tabbed view has changes and no validation errors.
 */
using System;
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Представляет модель представления страницы с закладками для диалога редактирования объекта.
    /// </summary>
    public class EditObjectDialogPageViewModel: DialogPageViewModel
    {
        private readonly ModifyObjectCommand modifyObjectCommand;
        public EditObjectDialogPageViewModel()
        {
            MinWidth = 800;
            MinHeight = 600;

            // The lambdas read the modifyObjectCommand field when they run, not when they are
            // created, and it is assigned at the end of the constructor.
            OkCommand.ExecuteDelegate = async o =>
                                            {
                                                // The parameter o is cast to the dialog's Window.
                                                // Setting its DialogResult to true closes it, and
                                                // that happens only when ExecuteAsync returns true.
                                                if (await modifyObjectCommand.ExecuteAsync(ContextView as TabbedViewModel))
                                                {
                                                    ((Window)o).DialogResult = true;
                                                }
                                            };

            AcceptCommand.ExecuteDelegate = async (o) =>
                                                    {
                                                        await modifyObjectCommand.ExecuteAsync(ContextView as TabbedViewModel);
                                                    };

            // Any exception while checking changes or validation is logged under "Presentation"
            // and leaves the button disabled by returning false.
            AcceptCommand.CanExecuteDelegate = (o) =>
            {
                try
                {
                    var tabbedView = ContextView as TabbedViewModel;
                    if (tabbedView == null)
                        return false;

                    var validationErrors = tabbedView.GetValidationErrors();
                    return tabbedView.HasChanges() && !validationErrors.Any();
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "Presentation");
                }

                return false;
            };

            // The command is hidden and added to this page's Commands. The OK and Accept delegates
            // call it with the current tabbed view.
            modifyObjectCommand = new ModifyObjectCommand {IsVisible = false};
            this.Commands.Add(modifyObjectCommand);
        }
    }
}
