/*
 * Turns the import verification errors held by the wizard context into display lines, each flagged
 * as a conflict or not, and lets the user save those lines to a text file. When the page loads,
 * any conflict replaces the next page with a dead-end page whose Next button is disabled. Without
 * conflicts, the lines are copied into the context's InconsistentDataMessages for later pages, and
 * Next leads to the changes page built in the constructor. ImportVerifyData is assigned only
 * during page load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using System.ComponentModel;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Commands;
using Microsoft.Win32;
using System.IO;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
    public class NetworkInteractionShowImportConflictInconsistentDataViewModel : WizardPageViewModel
    {
        #region Fields
        
        /// <summary>
        /// A lazy sequence from GetErrorMessages, so every enumeration rebuilds the messages from
        /// the context's ErrorData; Item1 is the conflict flag and Item2 is the text.
        /// </summary>
        private IEnumerable<Tuple<bool, string>> importVerifyData;
        private bool isLoading;

        #endregion

        #region Constructors
       
        public NetworkInteractionShowImportConflictInconsistentDataViewModel(int networkNumber, LoadType loadType = LoadType.User)
        {
            this.HelpTopicIdentifier = "Processing_Partner_Network_Information_for_Single_Network.htm";
            this.LoadType = loadType;
            // This is the default next page; OnPageLoadedProtected replaces it when conflicts are
            // found.
            this.NextPage = new NetworkInteractionShowImportChangesPageViewModel(networkNumber, loadType);
            
            this.PageTitle = Properties.Resources.CheckingImportInformation;
            this.PageIcon = Helpers.ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgLoadNetworkInteraction");
            this.Description = Properties.Resources.ParametersOfNetworkAndImportInformationWhichCanAffectAbilityToWorkOfInteraction;
            this.AllowBack = true;
            this.AllowNext = false;
            this.ViewModelTemplate = "NetworkInteractionShowConflictInconsistentTemplate";
            this.DialogTitle = string.Format(Properties.Resources.NetworkInteractionOfNetwork, loadType == LoadType.User ? Properties.Resources.Loading : Properties.Resources.Processing, networkNumber);

            // Saving is always allowed; the command opens a file dialog and writes the message
            // lines.
            this.SaveLogCommand = new DelegateCommand()
            {
                ExecuteDelegate = SaveToFileExecuteCommand,
                CanExecuteDelegate = (o) => { return true; }
            };            
        }
      
        #endregion
        #region Properties
        
        public IEnumerable<Tuple<bool, string>> ImportVerifyData
        {
            get
            {
                return this.importVerifyData;
            }
        }

        public bool IsLoading
        {
            get
            {
                return this.isLoading;
            }
            private set
            {
                this.isLoading = value;
                this.Notify("IsLoading");
            }
        }
        
        public LoadType LoadType { get; private set; }
  
        public DelegateCommand SaveLogCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// An iterator that yields one tuple per error, in input order. The four Conflict error
        /// types set the flag to true; every other type sets it to false. A type with no case
        /// yields (false, empty string). For example, ConflictGatewayData yields (true, the gateway
        /// coordinator text).
        /// </summary>
        public IEnumerable<Tuple<bool, string>> GetErrorMessages(IEnumerable<ImportErrorDescription> data)
        {
            foreach (var error in data)
            {
                var isConflict = false;
                var message = string.Empty;

                switch (error.ErrorType)
                {
                    case ImportErrorType.ConflictNetworkNodesData:
                        isConflict = true;
                        message = Properties.Resources.NoInformationAboutNetworkNodes;
                        break;

                    case ImportErrorType.ConflictGatewayData:
                        isConflict = true;
                        message = Properties.Resources.NoInformationAboutGatewayCoordinator;
                        break;

                    case ImportErrorType.ConflictAppliedTasksData:
                        isConflict = true;
                        message = Properties.Resources.NoInformationAboutRolesOfNetworkNodes;
                        break;

                    case ImportErrorType.ConflictNccData:
                        isConflict = true;
                        message = Properties.Resources.NoInformationAboutNcc;
                        break;

                    case ImportErrorType.InconsistentUserInfo:
                        string userInnerId, userName;
                        // TryGetValue leaves the out string null when the key, the member name
                        // taken from the expression, is missing. With identifier "12" and name
                        // "A", the second format argument becomes " (A)"; with no name it is
                        // empty.
                        error.ObjectData.TryGetValue(UICommon.Helpers.HelperExtensions.GetMemberName<UserDto>(u => u.InnerNetworkIdentifier), out userInnerId);
                        error.ObjectData.TryGetValue(UICommon.Helpers.HelperExtensions.GetMemberName<UserDto>(u => u.Name), out userName);
                        message = string.Format(Properties.Resources.IncompleteInformationAboutUser, userInnerId, !string.IsNullOrEmpty(userName) ? string.Format(" ({0})", userName) : string.Empty);
                        break;

                    case ImportErrorType.InconsistentAppliedTasks:
                        string userId, userInnerNetworkName;
                        error.ObjectData.TryGetValue(UICommon.Helpers.HelperExtensions.GetMemberName<UserDto>(u => u.InnerNetworkIdentifier), out userId);
                        error.ObjectData.TryGetValue(UICommon.Helpers.HelperExtensions.GetMemberName<UserDto>(u => u.Name), out userInnerNetworkName);
                        message = string.Format(Properties.Resources.NoInformationAboutRolesAddedOnNode, userId, !string.IsNullOrEmpty(userInnerNetworkName) ? string.Format(" ({0})", userInnerNetworkName) : string.Empty);
                        break;

                    case ImportErrorType.InconsistentNodeInfo:
                        string nodeId, nodeName;
                        error.ObjectData.TryGetValue(UICommon.Helpers.HelperExtensions.GetMemberName<UserDto>(u => u.InnerNetworkIdentifier), out nodeId);
                        error.ObjectData.TryGetValue(UICommon.Helpers.HelperExtensions.GetMemberName<UserDto>(u => u.Name), out nodeName);
                        message = string.Format(Properties.Resources.IncompleteInformationAboutNetworkNode, nodeId, !string.IsNullOrEmpty(nodeName) ? string.Format(" ({0})", nodeName) : string.Empty);
                        break;

                    case ImportErrorType.IncorrectLicense:
                        message = Properties.Resources.LicenseFileDamaged;
                        break;

                    case ImportErrorType.IncorrectLicenseVersion:
                        message = Properties.Resources.UnableWorkWithReg;
                        break;

                    case ImportErrorType.InconsistentLicense:
                        var defaultText = Properties.Resources.LicenseFileWhichIsInImportInformationIsForAnotherNetwork;
                        string selectedText;
                        // Text stored under "License" in ObjectData, when present, replaces the
                        // default resource message.
                        message = error.ObjectData.TryGetValue("License", out selectedText) ? selectedText : defaultText;
                        break;

                    case ImportErrorType.InconsistentDivisionInfo:
                        string collectiveTypeIdentifier;
                        // This message has a single format argument, the collective type
                        // identifier, which is null when the key is absent.
                        error.ObjectData.TryGetValue(UICommon.Helpers.HelperExtensions.GetMemberName<LinkableNetworkObjectDto>(r => r.CollectiveTypeIdentifier), out collectiveTypeIdentifier);
                        message = string.Format(Properties.Resources.IncompleteInformationAboutDivision, collectiveTypeIdentifier);
                        break;

                    case ImportErrorType.InconsistentVariant:
                        message = Properties.Resources.CantLoadInformationAboutChangesVariantsOfNetworkNodesKeys;
                        break;
                }

                yield return new Tuple<bool, string>(isConflict, message);
            }
        }

        /// <summary>
        /// The cast throws if PageContext is not a NetworkInteractionLoadImportWizardContext.
        /// </summary>
        protected override void OnPageLoadedProtected()
        {
            var loadImportContext = (NetworkInteractionLoadImportWizardContext)this.PageContext;
            this.importVerifyData = this.GetErrorMessages(loadImportContext.ErrorData);
            // Any enumerates the lazy sequence only up to the first conflict.
            if (this.importVerifyData.Any(i => i.Item1 == true))
            {
                // The replacement page has Next disabled, so the wizard cannot go past conflicting
                // data; Back and Cancel remain available.
                this.NextPage = new WizardPageViewModel
                {
                    PageTitle = Properties.Resources.ImportInformationCantBeLoaded,
                    Description = Properties.Resources.ThereAreConflictDataInImportInformation,
                    AllowBack = true,
                    AllowNext = false,
                    AllowCancel = true,
                    DialogTitle = Properties.Resources.settingInternetworkInteraction
                };
            }
            else
            {
                // Clearing before AddRange keeps a reloaded page from duplicating messages in the
                // context.
                loadImportContext.InconsistentDataMessages.Clear();
                loadImportContext.InconsistentDataMessages.AddRange(this.importVerifyData);
            }

            // Next is enabled in both branches; where it leads depends on the branch above.
            this.AllowNext = true;
        }


        /// <summary>
        /// Writes only the text of each item, one per line, overwriting the chosen file. The
        /// suggested file name is formatted with the current date and time. If the dialog is
        /// cancelled, nothing is written.
        /// </summary>
        private void SaveToFileExecuteCommand(object param)
        {
            var saveFileDialog = new SaveFileDialog()
            {
                DefaultExt = "txt",
                CheckPathExists = true,
                InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                AddExtension = true,
                Filter = Properties.Resources.TextFileTypes,
                OverwritePrompt = true,
                FileName = string.Format(Properties.Resources.CheckingImportInformation2, DateTime.Now),
            };

            bool? savingResult = saveFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool; only true continues to the write.
            if (savingResult == true)
            {
                using (StreamWriter writer = new StreamWriter(saveFileDialog.FileName, false))
                {
                    foreach (Tuple<bool, string> item in this.importVerifyData)
                    {
                        writer.WriteLine(item.Item2);
                    }
                }
            }
        }

        #endregion
    }
}
