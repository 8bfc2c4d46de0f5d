/*
 * Backs a yes/no/cancel message dialog. Each instance draws a fresh DialogId and resolves the
 * dialog service from the shared container. Its three button commands then report true, false or
 * null for that id through the service. Button captions come from resource strings. The Yes and No
 * buttons start visible, while Cancel starts hidden because its visibility flag keeps the default
 * false. Of the display properties, only ShowAdditionalInfoInExpander raises a change notification
 * when set.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Factories;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class MessageBoxViewModel : ViewModel
    {
        /// <summary>
        /// Yes, No and Cancel have their execute delegates assigned in InitializeCommands. The
        /// hyperlink command is left as constructed.
        /// </summary>
        private readonly DelegateCommand cancelCommand = new DelegateCommand();
        private readonly DelegateCommand commandNo = new DelegateCommand();
        private readonly DelegateCommand hypeLinkCommand = new DelegateCommand();
        private readonly DelegateCommand yesCommand = new DelegateCommand();
        private bool showAdditionalInfoInExpander;

        public MessageBoxViewModel()
        {
            // The same id goes with every result this instance reports, so it is what links the
            // button presses to this particular dialog.
            DialogId = Guid.NewGuid();
            DialogService = ModelsFactory.Container.Resolve<IDialogService>();
            CancelButtonText = Resources.cancel;
            NoButtonText = Resources.No2;
            YesButtonText = Resources.Yes;
            IsNoButtonVisible = true;
            IsYesButtonVisible = true;
            InitializeCommands();
        }

        public string CancelButtonText { get; set; }

        public DelegateCommand CancelCommand
        {
            get { return cancelCommand; }
        }

        public string Caption { get; set; }

        public bool CollapseMessage { get; set; }

        public DelegateCommand CommandNo
        {
            get { return commandNo; }
        }

        public IDialogService DialogService { get; private set; }

        public DelegateCommand HypeLinkCommand
        {
            get { return hypeLinkCommand; }
        }

        public string HyperLinkText { get; set; }

        public bool IsCancelButtonVisible { get; set; }

        public bool IsNoButtonVisible { get; set; }

        public bool IsYesButtonVisible { get; set; }

        public string Message { get; set; }

        public string NoButtonText { get; set; }

        public bool ShowAdditionalInfo { get; set; }

        public bool ShowAdditionalInfoInExpander
        {
            get { return showAdditionalInfoInExpander; }
            set
            {
                showAdditionalInfoInExpander = value;
                // Unlike the auto-properties around it, this setter notifies, so a change after
                // the view is shown still reaches bindings on this property.
                Notify("ShowAdditionalInfoInExpander");
            }
        }

        public string TextAfterHyperLink { get; set; }

        public string TextBeforeHyperLink { get; set; }

        public string YesButtonText { get; set; }

        public DelegateCommand YesCommand
        {
            get { return yesCommand; }
        }

        private void InitializeCommands()
        {
            // Yes, No and Cancel map to true, false and null, giving the window a nullable result
            // in which null stands for cancel.
            YesCommand.ExecuteDelegate = param => DialogService.SetDialogResultForWindow(DialogId, true);
            CommandNo.ExecuteDelegate = param => DialogService.SetDialogResultForWindow(DialogId, false);
            CancelCommand.ExecuteDelegate = param => DialogService.SetDialogResultForWindow(DialogId, null);
        }
    }
}
