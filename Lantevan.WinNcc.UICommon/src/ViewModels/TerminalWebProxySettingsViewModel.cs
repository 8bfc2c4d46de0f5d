/*
 * Edits a terminal's web proxy configuration. On construction it loads the proxy servers and
 * exclusions from the context's terminal wrapper into bindable string properties, and
 * PrepareToSave writes them back into the same settings object. HTTP is the primary entry. When
 * "all protocols" is on, the HTTP address and port are copied into FTP, SOCKS and SSL, and saving
 * emits a single "all" server. Validation is answered per bound property name: an HTTP address is
 * required while the proxy is on, and the other protocols may be left blank. Exclusions are
 * managed by add, edit and delete commands that open a modal dialog and reject duplicates,
 * ignoring case and surrounding spaces.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Commands;
    using Contracts;
    using Contracts.ConfigSettings.Terminal;
    using Contracts.Dto;
    using Contracts.Terminal;
    using Dialogs;
    using ViewModels.Terminal;
    using Core.Extensions;
    using Core.Validation;
    using Lantevan.WinNcc.UICommon.Dialogs;
    using Properties;
    using System.Windows;
    using Lantevan.WinNcc.Contracts.Validation;

    /// <summary>
    /// View model behind the "TerminalWebProxySettingsTemplate" template, working on the
    /// TerminalWebProxySettings reached through Context.Proxy.TerminalWrapper.
    /// </summary>
    public class TerminalWebProxySettingsViewModel : DtoObjectViewModel
    {
        public TerminalWebProxySettingsViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "TerminalWebProxySettingsTemplate";
            // Created here so the list is empty rather than null when InitViewModel returns early
            // for unset settings; otherwise InitViewModel replaces it with the loaded exclusions.
            ExclusionViewModelsList = new ObservableCollection<TerminalWebProxyExclusionViewModel>();
            // InitViewModel runs before InitCommands, so the commands only see the collection as
            // it stands after loading.
            InitViewModel();
            InitCommands();
        }

        /// <summary>
        /// Protocol keys stored in TerminalProxyServerSettings.Protocol. "all" marks one server
        /// that serves every protocol and replaces the per-protocol entries.
        /// </summary>
        private const string All = "all";
        private const string Ftp = "ftp";
        private const string Http = "http";
        private const string Socks = "socks";
        private const string Ssl = "ssl";

        /// <summary>
        /// Holds the Add, Edit and Delete commands for the exclusion list, in that order, filled by
        /// InitCommands.
        /// </summary>
        public List<ICommand> ExclusionCommands { get; set; }

        public ObservableCollection<TerminalWebProxyExclusionViewModel> ExclusionViewModelsList { get; private set; }

        /// <summary>
        /// The FTP, SOCKS and SSL values are plain auto-properties without change notification. The
        /// HTTP setters and the UseProxyForAllProtocols setter raise notifications for them by name
        /// after changing them.
        /// </summary>
        public string FtpAddress { get; set; }
        public string FtpPort { get; set; }

        private string httpAddress;
        public string HttpAddress
        {
            get { return httpAddress; }
            set
            {
                httpAddress = value;
                // Mirrors the new value into the other three protocols only in all-protocols mode.
                // For example, entering "proxy1" here sets FtpAddress, SocksAddress and SslAddress
                // to "proxy1" as well.
                if (UseProxyForAllProtocols)
                {
                    FtpAddress = value;
                    SocksAddress = value;
                    SslAddress = value;

                    Notify(Names.FtpAddressName);
                    Notify(Names.SocksAddressName);
                    Notify(Names.SslAddressName);
                }
            }
        }

        private string httpPort;
        public string HttpPort
        {
            get { return httpPort; }
            set
            {
                httpPort = value;
                // Same mirroring as HttpAddress, applied to the three port properties.
                if (UseProxyForAllProtocols)
                {
                    FtpPort = value;
                    SocksPort = value;
                    SslPort = value;

                    Notify(Names.FtpPortName);
                    Notify(Names.SocksPortName);
                    Notify(Names.SslPortName);
                }
            }
        }

        public TerminalWebProxyExclusionViewModel SelectedExclusionViewModel { get; set; }

        public string SocksAddress { get; set; }
        public string SocksPort { get; set; }

        public string SslAddress { get; set; }
        public string SslPort { get; set; }

        private bool useProxy;
        public bool UseProxy
        {
            get { return useProxy; }
            set
            {
                // Also notifies the HTTP fields, because ValidateProperty skips their checks while
                // UseProxy is false. Toggling therefore makes bindings re-read them and re-run
                // their validation.
                useProxy = value;
                Notify("UseProxy");
                Notify(Names.HttpAddressName);
                Notify(Names.HttpPortName);
            }
        }

        private bool useProxyForAllProtocols;
        public bool UseProxyForAllProtocols
        {
            get
            {
                return useProxyForAllProtocols;
            }
            set
            {
                useProxyForAllProtocols = value;
                // Switching on copies the current HTTP values into the other protocols. Switching
                // off blanks them instead of restoring earlier entries, so per-protocol values
                // typed before enabling are lost.
                if (useProxyForAllProtocols)
                {
                    FtpAddress = HttpAddress;
                    FtpPort = HttpPort;
                    SocksAddress = HttpAddress;
                    SocksPort = HttpPort;
                    SslAddress = HttpAddress;
                    SslPort = HttpPort;
                }
                else
                {
                    FtpAddress = string.Empty;
                    FtpPort = string.Empty;
                    SocksAddress = string.Empty;
                    SocksPort = string.Empty;
                    SslAddress = string.Empty;
                    SslPort = string.Empty;
                }

                Notify("UseProxyForAllProtocols");
                Notify(Names.FtpAddressName);
                Notify(Names.FtpPortName);
                Notify(Names.SocksAddressName);
                Notify(Names.SocksPortName);
                Notify(Names.SslAddressName);
                Notify(Names.SslPortName);
            }
        }

        /// <summary>
        /// Read through Context.Proxy on every access rather than cached.
        /// </summary>
        private TerminalWrapper TerminalWrapper
        {
            get { return Context.Proxy.TerminalWrapper; }
        }

        private TerminalWebProxySettings WebProxySettings
        {
            get { return TerminalWrapper.WebProxySettings; }
        }

        public override void PrepareToSave()
        {
            // The mode is written even when the proxy is off. In that case the early return leaves
            // the existing server list and exclusions in the settings object untouched.
            WebProxySettings.Mode.Value = UseProxy ? "manual" : "off";
            if (!UseProxy)
            {
                return;
            }

            // The server list is rebuilt from scratch on every save, so entries for blanked
            // protocols disappear.
            WebProxySettings.Servers.Clear();
            if (UseProxyForAllProtocols)
            {
                // In all-protocols mode only the HTTP values are saved, under the "all" key,
                // because the other fields only mirror them.
                WebProxySettings.Servers.Add(new TerminalProxyServerSettings
                {
                    Protocol = All,
                    Address = HttpAddress,
                    Port = HttpPort,
                });
            }
            else
            {
                // The HTTP entry is always written. Validation requires its address while the
                // proxy is on, but its port may be empty.
                WebProxySettings.Servers.Add(new TerminalProxyServerSettings
                {
                    Protocol = Http,
                    Address = HttpAddress,
                    Port = HttpPort,
                });

                // An optional protocol is saved only when its address is not blank, and its port
                // is saved as entered, even if empty. For example, with FTP blank and SOCKS set to
                // "s1" with port "1080", the list becomes http then socks.
                if (!string.IsNullOrWhiteSpace(FtpAddress))
                {
                    WebProxySettings.Servers.Add(new TerminalProxyServerSettings
                    {
                        Protocol = Ftp,
                        Address = FtpAddress,
                        Port = FtpPort,
                    });
                }

                if (!string.IsNullOrWhiteSpace(SocksAddress))
                {
                    WebProxySettings.Servers.Add(new TerminalProxyServerSettings
                    {
                        Protocol = Socks,
                        Address = SocksAddress,
                        Port = SocksPort,
                    });
                }

                if (!string.IsNullOrWhiteSpace(SslAddress))
                {
                    WebProxySettings.Servers.Add(new TerminalProxyServerSettings
                    {
                        Protocol = Ssl,
                        Address = SslAddress,
                        Port = SslPort,
                    });
                }
            }

            // The stored exclusions are replaced by the current list, converted through each
            // item's ToModel.
            WebProxySettings.Exclusions = ExclusionViewModelsList.Select(x => x.ToModel()).ToList();
        }

        /// <summary>
        /// Returns the first error message for the named property, or the base class result when
        /// none of these checks fails. Each field is checked only when columnName matches it.
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {
            // With the proxy off, no field here is checked at all.
            if (!UseProxy)
            {
                return base.ValidateProperty(columnName);
            }

            if (columnName == Names.HttpAddressName)
            {
                // The HTTP address is the only field that must not be blank; allowEmpty stays
                // false.
                var message = ValidateAddress(HttpAddress);
                if (message != null)
                {
                    return message;
                }
            }

            if (columnName == Names.HttpPortName)
            {
                // The HTTP port is passed allowEmpty true, so a blank port passes and only a
                // non-blank invalid one is reported.
                var message = ValidatePort(HttpPort, true);
                if (message != null)
                {
                    return message;
                }
            }

            // In all-protocols mode the other fields only mirror HTTP, so they are not validated
            // separately.
            if (UseProxyForAllProtocols)
            {
                return base.ValidateProperty(columnName);
            }

            if (columnName == Names.FtpAddressName)
            {
                // From here on, blank address and port fields pass. An address is not required to
                // have a port, and a port is not required to have an address.
                var message = ValidateAddress(FtpAddress, true);
                if (message != null)
                {
                    return message;
                }
            }

            if (columnName == Names.FtpPortName)
            {
                var message = ValidatePort(FtpPort, true);
                if (message != null)
                {
                    return message;
                }
            }

            if (columnName == Names.SocksAddressName)
            {
                var message = ValidateAddress(SocksAddress, true);
                if (message != null)
                {
                    return message;
                }
            }

            if (columnName == Names.SocksPortName)
            {
                var message = ValidatePort(SocksPort, true);
                if (message != null)
                {
                    return message;
                }
            }

            if (columnName == Names.SslAddressName)
            {
                var message = ValidateAddress(SslAddress, true);
                if (message != null)
                {
                    return message;
                }
            }

            if (columnName == Names.SslPortName)
            {
                var message = ValidatePort(SslPort, true);
                if (message != null)
                {
                    return message;
                }
            }

            return base.ValidateProperty(columnName);
        }

        /// <summary>
        /// Compares case-insensitively after trimming. For example, " Host.Example " matches an
        /// existing "host.example".
        /// </summary>
        private bool AddressInExclusionList(string address, IEnumerable<TerminalWebProxyExclusionViewModel> exclusionList)
        {
            var item = address.ToUpperInvariant().Trim();
            var otherAddresses = exclusionList.Select(x => x.Address.ToUpperInvariant().Trim());
            return otherAddresses.Contains(item);
        }

        private DelegateCommand CreateAddCommand()
        {
            return new DelegateCommand
            {
                Name = Resources.add5,
                ExecuteDelegate = obj =>
                {
                    // At most 100 exclusions are allowed. The limit is checked before the dialog
                    // opens, so no dialog is shown once it is reached.
                    if (ExclusionViewModelsList.Count >= 100)
                    {
                        CustomMessageBox.Show(Resources.TerminalWebProxyMaxExclusionsReached);
                        return;
                    }

                    var exclusion = new TerminalWebProxyExclusionViewModel();
                    var page = CreateDialogPageViewModelForExclusion(exclusion);
                    // The dialog's OK action is replaced here. Returning without setting
                    // DialogResult leaves the dialog open after the duplicate message, so the user
                    // can correct the entry.
                    page.OkCommand.ExecuteDelegate = arg =>
                    {
                        var vm = (TerminalWebProxyExclusionDialogViewModel)page.ContextView;
                        if (AddressInExclusionList(vm.GetAddress(), ExclusionViewModelsList))
                        {
                            CustomMessageBox.Show(Resources.SelectedValueAlreadyInList);
                            return;
                        }

                        // The command argument is the dialog window. Setting DialogResult to true
                        // closes it as accepted.
                        var window = (Window)arg;
                        window.DialogResult = true;
                        // A fresh view model carrying the dialog's address is added, rather than
                        // the exclusion object that was handed to the dialog.
                        ExclusionViewModelsList.Add(new TerminalWebProxyExclusionViewModel { Address = vm.GetAddress() });
                    };
                    DialogService dialogService = new DialogService();
                    dialogService.ShowDialog(page);
                }
            };
        }

        private DelegateCommand CreateDeleteCommand()
        {
            return new DelegateCommand
            {
                Name = Resources.delete,
                ExecuteDelegate = obj =>
                {
                    // CanExecuteDelegate keeps this from running without a selection.
                    ExclusionViewModelsList.Remove(SelectedExclusionViewModel);
                },
                CanExecuteDelegate = obj => SelectedExclusionViewModel != null
            };
        }

        /// <summary>
        /// Builds a fixed-size modal page around a dialog view model for the given exclusion. OK
        /// stays disabled until the dialog has no validation errors and reports a modification, so
        /// an unchanged entry cannot be confirmed.
        /// </summary>
        private DialogPageViewModel CreateDialogPageViewModelForExclusion(TerminalWebProxyExclusionViewModel exclusion)
        {
            var exclusionViewModel = new TerminalWebProxyExclusionDialogViewModel(exclusion);
            return new DialogPageViewModel
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                CanResize = false,
                ShowMaximizeButton = false,
                ShowMinimizeButton = false,
                ContextView = exclusionViewModel,
                DialogTitle = Resources.TerminalWebProxyExclusionDialogHeader,
                OkCommand =
                {
                    CanExecuteDelegate = x => exclusionViewModel.GetValidationErrors().Count() == 0
                    && exclusionViewModel.IsModified()
                }
            };
        }

        private DelegateCommand CreateEditCommand()
        {
            return new DelegateCommand
            {
                Name = Resources.Edit6,
                ExecuteDelegate = obj =>
                {
                    var page = CreateDialogPageViewModelForExclusion(SelectedExclusionViewModel);
                    page.OkCommand.ExecuteDelegate = arg =>
                    {
                        var vm = (TerminalWebProxyExclusionDialogViewModel)page.ContextView;
                        // The selected item itself is left out of the duplicate check, so keeping
                        // its own address does not count as a clash.
                        if (AddressInExclusionList(vm.GetAddress(), ExclusionViewModelsList.Where(x => !Equals(x, SelectedExclusionViewModel))))
                        {
                            CustomMessageBox.Show(Resources.SelectedValueAlreadyInList);
                            return;
                        }

                        var window = (Window)arg;
                        // The existing item is updated in place before the dialog closes, so no
                        // item is added or removed.
                        SelectedExclusionViewModel.Address = vm.GetAddress();
                        window.DialogResult = true;
                    };

                    DialogService dialogService = new DialogService();
                    dialogService.ShowDialog(page);
                },
                CanExecuteDelegate = obj => SelectedExclusionViewModel != null
            };
        }

        private void InitCommands()
        {
            ExclusionCommands = new List<ICommand>();

            ExclusionCommands.Add(CreateAddCommand());
            ExclusionCommands.Add(CreateEditCommand());
            ExclusionCommands.Add(CreateDeleteCommand());
        }

        private void InitViewModel()
        {
            // When the settings are not set, every field keeps its default, so UseProxy stays
            // false and the exclusion list stays empty.
            if (!WebProxySettings.IsSet)
            {
                return;
            }

            UseProxy = true;
            // Single() expects the "all" entry to be the only server and throws if the list holds
            // more than one entry.
            if (WebProxySettings.Servers.Any(x => x.Protocol == All))
            {
                var allServer = WebProxySettings.Servers.Single();
                // The HTTP values are assigned before UseProxyForAllProtocols is turned on. That
                // setter then copies the loaded HTTP values into the other protocols; the reverse
                // order would copy empty values.
                HttpAddress = allServer.Address;
                HttpPort = allServer.Port;
                UseProxyForAllProtocols = true;
            }
            else
            {
                // Without an "all" entry, exactly one "http" server must exist or Single throws.
                // FTP, SOCKS and SSL may each be absent, but SingleOrDefault still throws on
                // duplicates.
                var httpServer = WebProxySettings.Servers.Single(x => x.Protocol == Http);
                HttpAddress = httpServer.Address;
                HttpPort = httpServer.Port;

                var ftpServer = WebProxySettings.Servers.SingleOrDefault(x => x.Protocol == Ftp);
                if (ftpServer != null)
                {
                    FtpAddress = ftpServer.Address;
                    FtpPort = ftpServer.Port;
                }

                var socksServer = WebProxySettings.Servers.SingleOrDefault(x => x.Protocol == Socks);
                if (socksServer != null)
                {
                    SocksAddress = socksServer.Address;
                    SocksPort = socksServer.Port;
                }

                var sslServer = WebProxySettings.Servers.SingleOrDefault(x => x.Protocol == Ssl);
                if (sslServer != null)
                {
                    SslAddress = sslServer.Address;
                    SslPort = sslServer.Port;
                }
            }

            // This replaces the empty collection created in the constructor, wrapping each stored
            // exclusion in its own view model.
            ExclusionViewModelsList = new ObservableCollection<TerminalWebProxyExclusionViewModel>
                (
                    WebProxySettings.Exclusions.ConvertAll(
                        x => new TerminalWebProxyExclusionViewModel(x)
                        {
                        }
                        )
                 );
        }

        /// <summary>
        /// Returns null when the value is acceptable, otherwise an error message. A blank value
        /// passes only with allowEmpty; any other value must be a valid Unicode DNS name or an IP
        /// address.
        /// </summary>
        private string ValidateAddress(string value, bool allowEmpty = false)
        {
            if (allowEmpty && string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(value))
            {
                return Resources.DnsIsNotSet;
            }

            if (!DnsNameValidator.ValidateUnicodeDnsName(value) && !IpAddressValidator.Validate(value))
            {
                return Resources.CheckDnsOrIPCorrectness;
            }

            return null;
        }

        /// <summary>
        /// Uses the same pattern as ValidateAddress: blank passes only with allowEmpty, and
        /// anything else must satisfy PortValidator.
        /// </summary>
        private string ValidatePort(string value, bool allowEmpty = false)
        {
            if (allowEmpty && string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(value))
            {
                return Resources.PortIsNotSet;
            }

            if (!PortValidator.Validate(value))
            {
                return Resources.PortIsIncorrect;
            }

            return null;
        }

        /// <summary>
        /// Property names are resolved from expressions, so the strings used for Notify and for
        /// matching columnName in ValidateProperty follow property renames.
        /// </summary>
        private static class Names
        {
            public static readonly string FtpAddressName = NameOf<TerminalWebProxySettingsViewModel>.Property(x => x.FtpAddress);
            public static readonly string FtpPortName = NameOf<TerminalWebProxySettingsViewModel>.Property(x => x.FtpPort);
            public static readonly string HttpAddressName = NameOf<TerminalWebProxySettingsViewModel>.Property(x => x.HttpAddress);
            public static readonly string HttpPortName = NameOf<TerminalWebProxySettingsViewModel>.Property(x => x.HttpPort);
            public static readonly string SocksAddressName = NameOf<TerminalWebProxySettingsViewModel>.Property(x => x.SocksAddress);
            public static readonly string SocksPortName = NameOf<TerminalWebProxySettingsViewModel>.Property(x => x.SocksPort);
            public static readonly string SslAddressName = NameOf<TerminalWebProxySettingsViewModel>.Property(x => x.SslAddress);
            public static readonly string SslPortName = NameOf<TerminalWebProxySettingsViewModel>.Property(x => x.SslPort);
        }
    }
}
