/*
 * Saves the own network's structure report as XML or HTML. After the user picks a file, the
 * service is asked to build the report. Completion arrives later through OnProgressChanged, which
 * fetches the report stream and writes it, converting XML to HTML when needed. If a backup or
 * restore starts during the build, the operation ends and a flag is set. The next completed block
 * event then tells the user that the report was aborted. A structure error event ends the
 * operation with its own message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.EventHandling.Common;
using System.Windows;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;
using System.Threading;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using System.Windows.Threading;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class ShowNetworkReportCommand : CommandWithBusyIndication
    {
        /// <summary>
        /// The folder of the executing assembly, used to find the per-language XSL file.
        /// </summary>
        private string CurrentProgrammDirectory
        {
            get
            {
                string executingAssemblyPath = Assembly.GetExecutingAssembly().Location;
                return Path.GetDirectoryName(executingAssemblyPath);
            }
        }

        /// <summary>
        /// Set when a backup or restore start ends the build; cleared once the matching completion
        /// has been reported to the user.
        /// </summary>
        bool backupingStarted = false;
        bool restoringStarted = false;
        string choosenFile;

        #region BaseCommand

        /// <summary>
        /// The command is enabled only after the own network exists.
        /// </summary>
        protected override bool CanExecuteCommand(object parameter)
        {
            return ClientGlobalParams.IsOwnNetworkCreated;
        }

        protected override void ExecuteCommand(object parameter)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            NetworkDto network = Service.GetOwnNetwork();
            // The default name is the network number followed by a timestamp down to the minute.
            saveFileDialog.FileName = string.Format("{0}_network_report_{1}", network.Number, DateTime.Now.ToString("yyyyMMddHHmm"));
            // The extension the user ends up with decides the output format in SaveReportFile.
            saveFileDialog.Filter = "eXtensible Markup Language file|*.xml" + "|Hyper Text Markup Language file (*.html)|*.html";
            saveFileDialog.Title = Properties.Resources.SaveNetworkReport;
            bool? result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                // The chosen file is stored before the build is requested, because the completion
                // handler reads it.
                StartOperation(null);
                choosenFile = saveFileDialog.FileName;

                try
                {
                    Service.CreateNetworkStructureReport();
                }
                catch (OperationCanceledException)
                {
                    OnOperationDone();
                }
                catch (Exception)
                {
                    // A failed build call sends no completion event either, so the busy window
                    // is closed here before the error is passed on.
                    OnOperationDone();
                    throw;
                }
            }
        }
        #endregion

        protected override void OnEventsOccured(object sender, VipNetEventArgs vipNetEventArgs)
        {
            // The base handler runs first; the report-specific checks follow.
            base.OnEventsOccured(sender, vipNetEventArgs);

            if (OperationStarted)
            {
                if (IsBackupingStartEvent(vipNetEventArgs))
                {
                    OnOperationDone();
                    backupingStarted = true;
                }
                else if (IsRestoringStartEvent(vipNetEventArgs))
                {
                    OnOperationDone();
                    restoringStarted = true;
                }
                else if (IsNetworkReportStructureErrorEvent(vipNetEventArgs))
                {
                    OnOperationDone();
                    ShowMessageBox(Properties.Resources.NetworkStructureWasChanged);
                }
            }
            else
            {
                // These checks run once a start event has already ended the operation, and each
                // one reports its abort only once.
                if (backupingStarted && IsBackupingOrRestoringCompliteEvent(vipNetEventArgs))
                {
                    backupingStarted = false;
                    ShowMessageBox(Properties.Resources.CreatedReportAbortedByBackuping);
                }

                if (restoringStarted && IsBackupingOrRestoringCompliteEvent(vipNetEventArgs))
                {
                    restoringStarted = false;
                    ShowMessageBox(Properties.Resources.CreatedReportAbortedByRestoring);
                }
            }
        }

        private bool IsBackupingOrRestoringCompliteEvent(VipNetEventArgs vipNetEventArgs)
        {
            // Only session-less events (SessionId equal to Guid.Empty) can count as completion;
            // every other event returns false.
            if (vipNetEventArgs.SessionId == Guid.Empty)
                return vipNetEventArgs.EventsData.OfType<BlockOperationEventData>().Any(i => i.BlockOperationType == BlockOperationType.Completed);
            return false;
        }

        private bool IsBackupingStartEvent(VipNetEventArgs vipNetEventArgs)
        {
            return vipNetEventArgs.EventsData.OfType<BlockOperationEventData>().Any(i => i.BlockOperationType == BlockOperationType.BackupingStarted);
        }

        private bool IsNetworkReportStructureErrorEvent(VipNetEventArgs vipNetEventArgs)
        {
            return vipNetEventArgs.EventsData.OfType<InformationData>().Any(i => i.MessageType == EventHandling.Common.MessageType.NetworkReportStructureError);
        }

        private bool IsRestoringStartEvent(VipNetEventArgs vipNetEventArgs)
        {
            return vipNetEventArgs.EventsData.OfType<BlockOperationEventData>().Any(i => i.BlockOperationType == BlockOperationType.RestoringStarted);
        }

        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            // Reacts only to completion of the report-building operation while it is running. The
            // finally block closes the busy window even if fetching or saving throws.
            if (OperationStarted && args.WorkState == WorkState.WorkCompleted && args.OperationType == LongRunningOperationType.NetworkStructureReportCreating)
            {
                try
                {
                    var reportStreamData = Service.GetNetworkStructureReport();
                    Stream reportStream = reportStreamData.Content;
                    SaveReportFile(choosenFile, reportStream);
                }
                finally
                {
                    OnOperationDone();
                }
            }
        }

        private void SaveReportFile(string fileName, Stream reportStream)
        {
            FileStream fileStream;

            string extention = Path.GetExtension(fileName);
            // The extension is compared in upper case, so "report.HTML" is transformed. An
            // extension other than .xml or .html writes nothing and raises no error.
            switch (extention.ToUpper())
            {
                case (".XML"):
                    using (fileStream = File.Create(fileName))
                    {
                        reportStream.CopyTo(fileStream);
                    }
                    break;

                case (".HTML"):
                    using (fileStream = File.Create(fileName))
                    {
                        TransformXMLToHTML(reportStream, fileStream);
                    }
                    break;
            }
        }

        private void TransformXMLToHTML(Stream reportStream, Stream fileStream)
        {
            using (XmlTextReader reader = new XmlTextReader(reportStream))
            using (XmlTextWriter writer = new XmlTextWriter(fileStream, System.Text.Encoding.UTF8))
            {
                // Without a resolver, the reader does not load external DTDs or entities
                // referenced by the report.
                reader.XmlResolver = null;

                XslCompiledTransform xslt = new XslCompiledTransform();
                // The stylesheet path is the program folder, then the two-letter UI language, then
                // network_report.xsl. For an English UI this is the "en" subfolder, and Load
                // throws if the file is absent there.
                xslt.Load(Path.Combine(CurrentProgrammDirectory, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "network_report.xsl"));

                xslt.Transform(reader, writer);
            }
        }

        private void ShowMessageBox(string message)
        {
            MessageBoxViewModel messageBoxViewModel = new MessageBoxViewModel
            {
                Caption = Properties.Resources.ApplicationTitle,
                YesButtonText = Properties.Resources.close,
                IsNoButtonVisible = false,
                Message = message
            };

            // The box is queued on the calling thread's dispatcher, so the event handler returns
            // before the message appears.
            Dispatcher.CurrentDispatcher.InvokeAsync(() => { CustomMessageBox.Show(messageBoxViewModel); }, DispatcherPriority.Normal);
        }
    }
}
