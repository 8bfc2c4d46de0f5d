/*
 * Defines the shared flow for commands that change the status of selected links. The command
 * parameter must be an ICollectionViewModel, and its selected item contexts are narrowed to
 * BaseLinkViewModel. The command can execute when at least one such link passes the subclass's
 * CanProcessItem and is not an own-network link. Execute may first show a confirmation box built
 * from the strings a subclass supplies. It then calls ProcessItem on each processable link and
 * sends their contexts to the service in one ModifyObjects call.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public abstract class ForeignLinkCommandBase : CommandBase
    {
        #region Constructors (1)

        protected ForeignLinkCommandBase()
        {
            DialogTitle = Resources.linksWithNetworkNodes;
        }

        #endregion Constructors

        #region Fields (1)

        private static readonly string StdAdditionalMessage =
            Resources.OperationWillBeExecutedOnlyOnLinksWhoseStateAllowThat;

        /// <summary>
        /// Holds the main text of the confirmation box. ForeignLinkProxyCommand overwrites it for
        /// each domain.
        /// </summary>
        private string confirmMessage = Resources.linksWithSelectedNetworkObjectsWillBeChanged;

        #endregion Fields

        #region Properties (1)

        public string ConfirmMessage
        {
            get { return confirmMessage; }

            set { confirmMessage = value; }
        }

        #endregion Properties

        #region Methods (6)

        // Protected Methods (3) 

        protected static IEnumerable<BaseLinkViewModel> GetLinkItems(ICollectionViewModel view)
        {
            // ToList takes a snapshot of the selection, so later enumeration does not re-run the
            // query over the live selection.
            return view.SelectedItemContexts.OfType<BaseLinkViewModel>().ToList();
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            // A hidden command context disables the command. With no context at all, this check is
            // skipped.
            if (CommandContext != null && !CommandContext.IsVisible)
            {
                return false;
            }
            var collectionViewModel = parameter as ICollectionViewModel;
            return (collectionViewModel != null) && CanExecuteCommandWithItems(GetLinkItems(collectionViewModel));
        }

        protected virtual bool CanProcessItem(BaseLinkViewModel item)
        {
            return false;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var model = parameter as ICollectionViewModel;
            if (model == null)
            {
                return;
            }
            // If no confirmation box is shown, canExecute stays true and the items are processed
            // at once.
            bool canExecute = true;

            string mainMessage = ConfirmMessage;
            string additionalMessage = StdAdditionalMessage;
            string actionTitle = Resources.execute;
            string caption = DialogTitle;

            // Subclasses may change any of the four strings. Returning false skips the dialog
            // entirely.
            if (GetConfirmBoxStrings(ref caption, ref mainMessage, ref additionalMessage, ref actionTitle))
            {
                MessageBoxViewModel viewModel = new MessageBoxViewModel
                                                {
                                                    Caption = caption,
                                                    YesButtonText = actionTitle,
                                                    NoButtonText = Resources.cancel,
                                                    Message = mainMessage,
                                                    Description = additionalMessage,
                                                    IsYesButtonVisible = true,
                                                    IsCancelButtonVisible = false,
                                                    IsNoButtonVisible = true,
                                                    ShowAdditionalInfo = false
                                                };

                // A null result from the box counts as cancel, the same as No.
                canExecute = CustomMessageBox.Show(viewModel, 400d) ?? false;
            }

            if (canExecute && model != null)
            {
                ExecuteCommandWithItems(GetLinkItems(model));
            }
        }

        protected virtual bool GetConfirmBoxStrings(ref string dialogTitle, ref string mainMessage, ref string additionalMessage, ref string actionTitle)
        {
            return false;
        }

        #endregion Methods 

        #region Methods

        private static bool CheckInSameNetwork(ILinkViewModel item)
        {
            return item.IsOwnNetworkLink;
        }

        private bool CanExecuteCommandWithItems(IEnumerable<BaseLinkViewModel> items)
        {
            // Own-network links never enable the command on their own. For example, a selection of
            // one own-network link plus one processable foreign link enables it.
            return items.Any(item => CanProcessItem(item) && (!CheckInSameNetwork(item)));
        }

        private void ExecuteCommandWithItems(IEnumerable<BaseLinkViewModel> items)
        {
            // Only CanProcessItem filters here, so own-network links that pass it are also changed
            // once the command runs.
            var processItems = items.Where(CanProcessItem).ToList();
            foreach (var item in processItems)
            {
                ProcessItem(item);
            }
            // Statuses are set on the view models first. Then each changed link's context value
            // goes to the service in one batch.
            Service.ModifyObjects(processItems.Select(item => item.Context.Value).ToList());
        }

        protected abstract void ProcessItem(BaseLinkViewModel item);

        #endregion
    }
}
