/*
 * Builds a resizable conflict-check dialog that picks its content view model from the check type
 * and lets the user save the listed conflicts to a text file. The constructor sets the window
 * metadata, creates the content and wires three commands: OK saves, continue closes with a true
 * result, and close closes with a false result. Saving passes each conflict to
 * GetItemDescriptions, which yields indented lines recursively, and writes a blank line after each
 * conflict.
 */
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.UICommon.ViewModels.Conflicts.ConflictItems;

namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts
{
    /// <summary>
    /// Представляет диалог, отображающий конфликты
    /// </summary>
    public class ConflictsDialogPageViewModel : Dialogs.DialogPageViewModel
    {
        public ConflictsDialogPageViewModel(ConflictCheckType conflictCheckType, 
                                            ConflictCheckReasonType conflictCheckReason = ConflictCheckReasonType.None)
        {
            HelpTopicIdentifier = "Verifying_Network_Configuration.htm";
            DialogIdentifier = "E317C5D2-8B26-4C91-8270-B403184A5632";
            DialogTitle = Resources.CheckingNetworkConfiguration;
            Size = new Size(680, 440);
            MinWidth = 680;
            MinHeight = 440;
            SizeToContent = SizeToContent.Manual;

            CanResize = true;
            ShowMaximizeButton = true;
            ShowMinimizeButton = false;

            // Only three check types assign ContextView. If ContextView is not a
            // ConflictsViewModel, saving does nothing and continue stays enabled.
            switch(conflictCheckType)
            {
                case ConflictCheckType.Network:
                    ContextView = new NetworkConflictsViewModel();
                    break;

                case ConflictCheckType.Dictionary:
                    ContextView = new DictionaryConflictsViewModel(conflictCheckReason);
                    break;

                case ConflictCheckType.Export:
                    ContextView = new ImportConflictsViewModel();
                    break;
            }

            OkCommand.Name = Resources.SaveToFile2;
            OkCommand.ExecuteDelegate = arg =>
            {
                var viewModel = ContextView as ConflictsViewModel;

                if(viewModel != null)
                {
                    var dialog = new Microsoft.Win32.SaveFileDialog
                    {
                        CheckPathExists = true,
                        AddExtension = true,
                        OverwritePrompt = true,
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        FileName = string.Format("{0:yyyyMMddHHmm}", DateTime.Now),
                        Filter = Resources.TextFiles + " (*.txt)|*.txt|" + Resources.AllFiles + " (*.*)|*.*"
                    };

                    bool? result = dialog.ShowDialog(DialogService.GetActiveWindow());

                    // Writes only when the user confirmed; a cancelled dialog yields false or null
                    // and nothing is saved.
                    if(result.GetValueOrDefault() && result.HasValue)
                    {
                        SaveData(dialog.FileName, viewModel);
                    }
                }
            };

            CancelCommand.Name = Resources.btnContinue;
            // Continue is hidden for network checks, so there the user can only save or close.
            CancelCommand.IsVisible = conflictCheckType != ConflictCheckType.Network;
            // The command parameter must be the dialog Window; setting DialogResult to true closes
            // it with a true result.
            CancelCommand.ExecuteDelegate = arg => ((Window)arg).DialogResult = true;
            
            // Continue is disabled while HasErrorConflicts is true, so the dialog cannot return
            // true past those conflicts.
            CancelCommand.CanExecuteDelegate = arg =>
            {
                var viewModel = ContextView as ConflictsViewModel;
                return viewModel == null || !viewModel.HasErrorConflicts;
            };

            AcceptCommand.IsVisible = true;
            AcceptCommand.Name = Resources.close;
            AcceptCommand.ExecuteDelegate = arg => ((Window)arg).DialogResult = false;
        }

        /// <summary>
        /// Yields the item's description prefixed by tabString, then either its segments or its
        /// participants, lazily and recursively. Segments always get a single-tab prefix, whatever
        /// the parent's depth. Example: a top-level item with participants A and B yields "desc",
        /// "\tA", "\tB".
        /// </summary>
        private IEnumerable<string> GetItemDescriptions(ConflictItemViewModel item, string tabString = null)
        {
            if(item != null)
            {
                yield return tabString + item.GetFormatedConflictDescription();

                // A segment item's participants are never written; only its segments are expanded.
                var segment = item as SegmentConflictItemViewModel;

                if(segment != null)
                {
                    foreach(string description in segment.Segments.SelectMany(s => GetItemDescriptions(s, "\t")))
                    {
                        yield return description;
                    }
                }
                else if(item.Participants != null)
                {
                    foreach(var participant in item.Participants)
                    {
                        yield return (tabString == null ? "\t" : tabString + "\t") + participant.ParticipantDetails;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the file with append set to false, so an existing file is overwritten.
        /// StreamWriter's default UTF-8 encoding is used.
        /// </summary>
        private void SaveData(string fileName, ConflictsViewModel viewModel)
        {
            using(var writer = new System.IO.StreamWriter(fileName, false))
            {
                foreach(ConflictItemViewModel item in viewModel.Conflicts)
                {
                    foreach(string description in GetItemDescriptions(item))
                    {
                        writer.WriteLine(description);
                    }
                    writer.WriteLine();
                }

                writer.Flush();
                writer.Close();
            }
        }
    }
}
