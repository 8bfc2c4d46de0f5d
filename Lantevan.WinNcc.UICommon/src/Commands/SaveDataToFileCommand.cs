/*
 * Asks the user for a target file in a save dialog and passes the chosen path to the view model's
 * save delegate, which does the actual writing.
 */
using System;
using System.Windows;

using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.ViewModels;

using Resources = Lantevan.WinNcc.UICommon.Properties.Resources;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда для сохранения строк журналов в файл.
    /// </summary>
    public class SaveDataToFileCommand : CommandBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SaveDataToFileCommand"/>
        /// </summary>
        public SaveDataToFileCommand()
        {
            ParameterType = CommandParameterType.None;
        }

        #region Overrides of CommandBase

        protected override void ExecuteCommand(object parameter)
        {
            // The command works only when the parameter is an ICollectionViewModel; any other
            // parameter, including null, makes it do nothing.
            var viewModel = parameter as ICollectionViewModel;
            if (viewModel != null)
            {
                // Starts in the user's Documents folder, appends .csv when the user types no
                // extension, and asks before overwriting an existing file.
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                                    {
                                        DefaultExt = "csv",
                                        CheckPathExists = true,
                                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                                        AddExtension = true,
                                        Filter = Resources.SaveDataToFileFilterDescription,
                                        OverwritePrompt = true
                                    };
                // The active window is passed as owner so the dialog stays modal to it.
                bool? isDialogResultTrue = saveFileDialog.ShowDialog(DialogService.GetActiveWindow());
                // The delegate runs only when the dialog returns true; false or null cancels, and
                // a view model without a delegate is skipped silently.
                if (isDialogResultTrue.GetValueOrDefault() && isDialogResultTrue.HasValue && viewModel.SaveDataDelegate != null)
                {
                    viewModel.SaveDataDelegate(saveFileDialog.FileName);
                }
            }
        }

        #endregion
    }
}
