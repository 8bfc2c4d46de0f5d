/*
 * Control that edits a bound collection of IP address strings through add, edit and delete
 * commands. Add and edit open a modal dialog whose content is an IPAddressViewModel built from the
 * control's DataContext, and the collection changes only when the dialog returns true. The list's
 * rendered width is exposed as ListWidth so bindings can follow it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    public partial class OuterIPAddressListPresenter
    {
        public OuterIPAddressListPresenter()
           
        {
            InitializeComponent();
            AddCommand = new DelegateCommand() { ExecuteDelegate = OnAddCommand };
            EditCommand = new DelegateCommand() { ExecuteDelegate = OnEditCommand, CanExecuteDelegate = OnCanExecuteEdit };
            DeleteCommand = new DelegateCommand() { ExecuteDelegate = OnDeleteCommand, CanExecuteDelegate = OnCanExecuteDelete };
            // Only the buttons panel uses the control itself as DataContext, so its buttons can
            // bind to the commands while the rest of the control keeps the inherited view model.
            buttonsPanel.DataContext = this;
            // Updates ListWidth after every layout pass.
            lstIPAddress.LayoutUpdated += IpAddrListLayoutUpdated;


        }


        public static readonly DependencyProperty IPAddressesProperty = DependencyProperty.Register("IPAddresses",
            typeof (ObservableCollection<string>),
            typeof (OuterIPAddressListPresenter), new UIPropertyMetadata(null));

        public ICommandBase AddCommand { get; set; }

        public ICommandBase DeleteCommand { get; set; }

        public ICommandBase EditCommand { get; set; }

        public ObservableCollection<string> IPAddresses
        {
            get
            {
                return (ObservableCollection<string>) GetValue(IPAddressesProperty);
            }
            set
            {
                SetValue(IPAddressesProperty, value);
            }
        }

        /// <summary>
        /// Registered under the name "ListWidth" to match the CLR property below, not the field's
        /// name.
        /// </summary>
        public static readonly DependencyProperty IpListWidthProperty = DependencyProperty.Register(
            "ListWidth",
            typeof (double),
            typeof (OuterIPAddressListPresenter),
            new UIPropertyMetadata(0.0));

        public double ListWidth
        {
            get { return (double)GetValue(IpListWidthProperty); }
            set { SetValue(IpListWidthProperty, value); }
        }

        private static OuterIPAddressDialogModel CreateOuterIpAddressDialogModel()
        {
            OuterIPAddressDialogModel outerIPDialogModel = new OuterIPAddressDialogModel()
                                               {
                                                   DialogTitle = Properties.Resources.IPAddress2,
                                                   CanResize = false,
                                                   SizeToContent = SizeToContent.WidthAndHeight,
                                                   ShowMaximizeButton = false
                                               };
            return outerIPDialogModel;
        }

        private IPAddressViewModel CreateIpAddressViewModel(string ipAddress)
        {
            // The DataContext must be a DtoObjectViewModel, since its Context is read directly.
            // The whole collection is passed as IPAddressesToCheck, and OriginalIPAddress keeps
            // the value being edited.
            IPAddressViewModel ipAddressViewModel =
                    new IPAddressViewModel((DataContext as DtoObjectViewModel).Context as DtoContext)
                        {
                            IPAddressesToCheck = IPAddresses,
                            Parent = DataContext as DtoObjectViewModel,
                            IPAddress = ipAddress,
                            OriginalIPAddress = ipAddress,
                            ViewModelTemplate = "OuterIPAddressModalTemplate"
                        };
            return ipAddressViewModel;
        }

        private void IpAddrListLayoutUpdated(object sender, EventArgs e)
        {
            ListWidth = lstIPAddress.ActualWidth;
        }

        private void OnAddCommand(object parameter)
        {
            var dialogModel = CreateOuterIpAddressDialogModel();
            var viewModel = CreateIpAddressViewModel(string.Empty);
            dialogModel.ContextView = viewModel;

            var result = AddCommand.DialogService.ShowDialog(dialogModel);

            // A cancelled dialog or a missing collection leaves the list unchanged.
            if (result == true && IPAddresses != null)
            {
                IPAddresses.Add(viewModel.IPAddress);
            }
        }

        /// <summary>
        /// Delete needs one or more selected items. Edit needs exactly one, so several selected
        /// addresses disable Edit.
        /// </summary>
        private bool OnCanExecuteDelete(object parameter)
        {
            return lstIPAddress.SelectedItems != null && lstIPAddress.SelectedItems.Count > 0;
        }

        private bool OnCanExecuteEdit(object parameter)
        {
            return lstIPAddress.SelectedItems != null && lstIPAddress.SelectedItems.Count == 1;
        }

        private void OnDeleteCommand(object parameter)
        {
            // The selection is copied first, because removing items from IPAddresses also changes
            // SelectedItems while it is being read.
            foreach (string item in lstIPAddress.SelectedItems.OfType<string>().ToList())
            {
                IPAddresses.Remove(item);
            }
        }

        private void OnEditCommand(object parameter)
        {
            var ipAddress = lstIPAddress.SelectedItem as string;
            var dialogModel = CreateOuterIpAddressDialogModel();
            var viewModel = CreateIpAddressViewModel(ipAddress);

            dialogModel.ContextView = viewModel;

            if (EditCommand.DialogService.ShowDialog(dialogModel) == true)
            {
                // Keeps the edited address in place. For [a, b, c], editing b to d gives index 1,
                // so d is inserted at 1 and selected. If b is not found, d goes first and
                // SelectedIndex becomes -1.
                int insertIndex = IPAddresses.IndexOf(ipAddress);
                IPAddresses.Remove(ipAddress);
                IPAddresses.Insert(insertIndex >= 0 ? insertIndex : 0, viewModel.IPAddress);            
                lstIPAddress.SelectedIndex = insertIndex;
            }
        }

     
    }
}
