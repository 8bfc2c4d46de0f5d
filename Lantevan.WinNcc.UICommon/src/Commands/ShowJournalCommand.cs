/*
 * Shows a journal's details in a resizable dialog whose OK button saves the report to a file.
 * ExecuteCommand accepts either a collection view model, whose selected item's BaseDto context
 * supplies the journal, or a JournalDto directly. The OK delegate opens a SaveFileDialog in a
 * folder stored in local settings for the journal's kind, audit or envelopes. It hands the chosen
 * path to the report's save delegate and then writes that folder back to settings. OK is enabled
 * only while the report has at least one filtered item.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    #region Namespaces

    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Factories;
    using Lantevan.WinNcc.Models;
    using Lantevan.WinNcc.UICommon.Collections;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.Settings;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
    using Lantevan.WinNcc.UICommon.ViewModels.Journals;

    using Unity;
    using Microsoft.Win32;

    #endregion

    /// <summary>
    /// Отображает журнал в режиме только для чтения.
    /// </summary>
    [DefaultCommand(
        typeof(JournalDto),
        "openJournal",
        Icon = "imgDetails",
        DisplayIndex =1,
        GenericCommandArguments = new Type[] { typeof(JournalDto) },
        ParameterType = CommandParameterType.CollectionSelectedItem)]

    [DefaultContextMenuCommand(
        typeof(JournalDto),
        "open",
        Icon = "imgReport",
        DisplayIndex =0,
        GenericCommandArguments = new Type[] { typeof(JournalDto) },
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    public class ShowJournalCommand : CommandBase
    {
        /// <summary>
        /// The execute command.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        protected override void ExecuteCommand(object parameter)
        {
            // A null parameter leaves the command without effect.
            if (parameter == null)
            {
                return;
            }

            JournalDto journalDto = null;

            // Two parameter shapes are supported: a collection view model, or the journal itself.
            if (parameter is ICollectionViewModel)
            {
                var selectedItem = ((ICollectionViewModel)parameter).SelectedItem;
                if (selectedItem == null)
                {
                    return;
                }

                journalDto = selectedItem.GetContext<BaseDto>().Value as JournalDto;
            }
            else
            {
                // A non-null parameter that is neither a collection view model nor a JournalDto
                // throws InvalidCastException.
                journalDto = (JournalDto)parameter;
            }

            var view = new JournalDetailsViewModel(journalDto);

            // The identifier gets the journal's Id appended, so each journal gets its own
            // identifier; for example, Id 42 yields the fixed prefix followed by "-42". Accept is
            // hidden and OK is relabelled as save to file.
            var dialog = new DialogPageViewModel
            {
                DialogTitle = String.Format(Resources.journal, journalDto.Name),
                Size = new Size(800, 610),
                MinWidth = 800,
                MinHeight = 600,
                UseEnterForOKCommand = false,
                DialogIdentifier = String.Format("0CF9389C-CF3F-4466-8404-E94C327AEA97-{0}", journalDto.Id),
                AcceptCommand = { IsVisible = false },
                CanResize = true,
                ShowMaximizeButton = true,
                ShowMinimizeButton = false,
                ShowTitleIcon = false,
                ShowGradientBackground = true,
                OkCommand = { Name = Resources.saveToFile}
            };

            // The whole save step is skipped while the view has no ReportView.
            dialog.OkCommand.ExecuteDelegate = (o) =>
            {
                var reportViewModel = view.ReportView;
                if (reportViewModel != null)
                {
                    // Settings are resolved from the container under the registration name
                    // "Settings".
                    var settingsManager = ModelsFactory.Container.Resolve<SettingsManager>("Settings");
                    // Throws InvalidOperationException when the journal contains neither audit nor
                    // envelope data.
                    var initialDirectory = GetInitialDirectory(settingsManager, view);

                    var saveFileDialog = new SaveFileDialog
                    {
                        AddExtension = true,
                        DefaultExt = "csv",
                        Filter = Resources.fileTypes,
                        CheckPathExists = true,
                        OverwritePrompt = true,
                        InitialDirectory = initialDirectory.FullName
                    };

                    var fileDialogResult = saveFileDialog.ShowDialog(DialogService.GetActiveWindow());
                    // Only an explicit false from the file dialog stops here; on cancel, neither
                    // the file nor the stored folder changes.
                    if (fileDialogResult == false)
                    {
                        return;
                    }

                    // The save delegate is optional. The folder is stored below even when it is
                    // null.
                    if (view.ReportView.SaveDataDelegate != null)
                    {
                        view.ReportView.SaveDataDelegate(saveFileDialog.FileName);
                    }

                    // Stores the folder that holds the chosen file, so the next save starts there.
                    SaveInitialDirectory(settingsManager, view, new FileInfo(saveFileDialog.FileName).DirectoryName);
                }
            };

            // OK is enabled only when the report exists, its FilteredItems is not null and that
            // list holds at least one item.
            dialog.OkCommand.CanExecuteDelegate = (o) =>
            {
                var reportViewModel = view.ReportView;
                bool enabled = reportViewModel != null &&
                               reportViewModel.FilteredItems != null &&
                               reportViewModel.FilteredItems.Any();

                return enabled;
            };

            dialog.CancelCommand.Name = Resources.close;
            dialog.ContextView = view;

            DialogService.ShowDialog(dialog);
        }

        // Audit is checked first, so a journal with both audit and envelope data updates only
        // AuditJournalReportPath. A journal with neither leaves settings unchanged.
        private void SaveInitialDirectory(SettingsManager settingsManager, JournalDetailsViewModel view, String newPath)
        {
            if (view.ContainsAudit())
            {
                settingsManager.LocalSettingsSection.AuditJournalReportPath = newPath;
                return;
            }

            if (view.ContainsEnvolopes())
            {
                settingsManager.LocalSettingsSection.EnvelopeJournalReportPath = newPath;
            }
        }

        // Uses the same order as SaveInitialDirectory, audit before envelopes, so both methods
        // always read and write the same setting for a given journal.
        private DirectoryInfo GetInitialDirectory(SettingsManager settingsManager, JournalDetailsViewModel view)
        {
            if (view.ContainsAudit())
            {
                var auditDirectory = new DirectoryInfo(settingsManager.LocalSettingsSection.AuditJournalReportPath);
                return auditDirectory;
            }

            if (view.ContainsEnvolopes())
            {
                var envelopeJournalReportPath = new DirectoryInfo(settingsManager.LocalSettingsSection.EnvelopeJournalReportPath);
                return envelopeJournalReportPath;
            }

            // Reached only when neither kind matches. The exception leaves the OK delegate before
            // any file dialog opens.
            throw new InvalidOperationException("Unexpected exception.");
        }
    }
}
