/*
 * Backs an About dialog. It exposes the assembly version, a mail link, a site link and a table of
 * network parameters taken from the own license, and it opens a license viewer on command. The
 * constructor wires the license command, loads the markup and binds Close and Escape to ending the
 * dialog with a true result. It also sets the data context to the network table, which reads the
 * license through the client service on first access and is cached from then on.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Commands;
using System.Collections.Generic;
using System.Reflection;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Core;
using Unity;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Interaction logic for AboutProgramPresenter.xaml
    /// </summary>
    public partial class AboutProgramPresenter: DialogBase
    {
        /// <summary>
        /// Cache behind NetworkParams; stays null until the first read, after which the same
        /// dictionary is returned every time.
        /// </summary>
        private IDictionary<string, string> networkParams;

        public AboutProgramPresenter()
        {
            // Created before InitializeComponent so the command already exists when the markup is
            // loaded; the property raises no change notification.
            ShowLicenseCommand = new DelegateCommand();
            ShowLicenseCommand.ExecuteDelegate = param =>
            {
                // Opens a modal license viewer owned by the active window. The path joins the
                // current culture's short name with license.rtf, so a short name of en gives
                // en\license.rtf.
                var dialog = new LicenseAgreementPresenter
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    FilePath = LocalizationManager.GetCurrentCultureShortName() + "\\license.rtf",
                    Owner = GetActiveWindow(),
                    ShowInTaskbar = false
                };
                dialog.ShowDialog();
            };

            InitializeComponent();
            // Escape is mapped to ApplicationCommands.Close below, so both the Close command and
            // the Escape key end the dialog with DialogResult true.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (x, y) => { DialogResult = true; }));
            // Reading NetworkParams here performs the one-time license lookup during construction.
            DataContext = NetworkParams;
            InputBindings.Add(new KeyBinding(ApplicationCommands.Close, Key.Escape, ModifierKeys.None));
        }

        public Version AssemblyVersion
        {
            get
            {
                // Returns the version of the assembly that holds this code, which need not be the
                // version of the running executable.
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }
        
        public string MailToUri
        {
            get
            {
                // Builds mailto:<address>?subject=<title> from resource strings; the parts are
                // concatenated without URI escaping.
                return "mailto:" + Properties.Resources.LantevanEmail + 
                    "?subject=" + Properties.Resources.NccTitle;
            }
        }

        public IDictionary<string, string> NetworkParams
        {
            get
            {
                if (networkParams == null)
                {
                    var client = ModelsFactory.Container.Resolve<IClientService>();

                    var license = client.GetOwnLicense();

                    networkParams = new Dictionary<string, string>();
                    // With no license the empty dictionary is still cached, so the lookup is not
                    // repeated for this dialog.
                    if (license != null)
                    {
                        networkParams.Add(Properties.Resources.NetworkNumber,
                            license.LicenseInfo.NetworkInformation.NetworkNumber.ToString());
                        // The expiry row is added only when a termination date is set; the network
                        // number row appears for every license that is found.
                        if (license.LicenseInfo.LicenseProperties.TerminationDate != null)
                        {
                            networkParams.Add(Properties.Resources.LicenceIsActiveTill,
                                license.LicenseInfo.LicenseProperties.TerminationDate.ToString());
                        }
                        
                    }
                }
                return networkParams;
            }
        }

        public DelegateCommand ShowLicenseCommand { get; private set; }

        public string SiteUrl
        {
            get
            {
                return "http://" + Properties.Resources.WwwLantevanRu;
            }
        }

        private void HyperlinklRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Hands the link to the shell to open with its default handler. Handled is set
                // only if that call returns; any exception leaves the event unhandled.
                Process.Start(e.Uri.AbsoluteUri);
                e.Handled = true;
            }
            catch { }
        }
    }
}
