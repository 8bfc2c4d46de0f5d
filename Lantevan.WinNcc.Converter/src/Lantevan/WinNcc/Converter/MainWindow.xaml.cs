/*
 * This window collects the DOS source folder and the SQL Server settings in a SettingsModel bound
 * as its data context, and it drives the conversion through routed commands. Starting a conversion
 * runs license validation, a trial connection and environment preparation in that order, stopping
 * with a message at the first failure. Only after all three pass is the window hidden and
 * ConversionStarted set. The conversion then runs on a background thread while a modal progress
 * window is shown. When that window closes, the main window closes itself, which the application
 * turns into process shutdown. In non-standalone mode the window signals an existing named event
 * once it has loaded.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Licensing;
using Lantevan.WinNcc.ServerDependencies;
using Stubs.SqlServer;
using Lantevan.WinNcc.Pipelines;
using Lantevan.WinNcc.Contracts;
using System.Threading;
using MessageBox = System.Windows.Forms.MessageBox;
using Lantevan.WinNcc.UICommon.Settings;

namespace Lantevan.WinNcc.Converter
{
    /// <summary>
    /// Главное окно Converter'а.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields (7)

        private readonly RoutedCommand checkConnectionCommand = new RoutedCommand();

        private readonly RoutedCommand closeCommand = new RoutedCommand();

        private readonly RoutedCommand convertCommand = new RoutedCommand();

        private readonly int networkNumber;

        private readonly SettingsModel settingsModel;

        private readonly RoutedCommand selectFolderComand = new RoutedCommand(); 

        #endregion Fields 

        #region Constructors (2)

        public MainWindow()
        {
            InitializeComponent();

            // The convert command is the only one with a CanExecute check; the other three are
            // always enabled.
            CommandBindings.Add(new CommandBinding(closeCommand, CloseHandler));
            CommandBindings.Add(new CommandBinding(selectFolderComand, SelectFolder));
            CommandBindings.Add(new CommandBinding(convertCommand, ConvertHandler, CanStartConverting));
            CommandBindings.Add(new CommandBinding(checkConnectionCommand, CheckConnectionHandler));

            // The settings model is created here, before anything reads it. The parameterized
            // constructor writes the server into it after this constructor has run.
            settingsModel = new SettingsModel();
            DataContext = settingsModel;
            Title = ConverterWindowSettings.Title;
            Loaded += WindowLoaded;
        }

        public MainWindow(int networkNumber, string server, bool isStandalone)
            : this()
        {
            // In non-standalone mode the window stays out of the taskbar and signals the named
            // event on Loaded; standalone mode skips both.
            IsStandalone = isStandalone;
            
            if (!IsStandalone)
                ShowInTaskbar = false;
            
            // ValidateLicense requires the license files in the chosen folder to carry this
            // number.
            this.networkNumber = networkNumber;
            settingsModel.WinNccDbServer = server;
        }

        #endregion Constructors 

        #region Properties (6)

        /// <summary>
        /// Проверка подключения к БД.
        /// </summary>
        public RoutedCommand CheckConnectionCommand
        {
            get { return checkConnectionCommand; }
        }

        /// <summary>
        /// Команда закрытия формы.
        /// </summary>
        public RoutedCommand CloseCommand
        {
            get { return closeCommand; }
        }

        /// <summary>
        /// Команда запуска конвертирования.
        /// </summary>
        public RoutedCommand ConvertCommand
        {
            get { return convertCommand; }
        }

        public bool IsStandalone { get; private set; }

        /// <summary>
        /// Команда выбора директории конвертирования.
        /// </summary>
        public RoutedCommand SelectFolderComand
        {
            get { return selectFolderComand; }
        }

        #endregion Properties

        #region Methods (8)

        // Private Methods (8) 

        private void CanStartConverting(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starting is enabled only while the settings model reports itself valid.
            e.CanExecute = settingsModel.IsValid;
        }

        private bool CheckConnection()
        {
            try
            {
                // A throwaway connection is opened and disposed only to prove that the settings
                // work. Any exception, whether from building or from opening the connection, is
                // reported as false rather than propagated.
                ConnectionBuilder connectionBuilder = new ConnectionBuilder(settingsModel.ConnectionString, null);
                using (SqlConnection trialConnection = connectionBuilder.GetDbConnection())
                {
                    trialConnection.Open();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void CheckConnectionHandler(object sender, ExecutedRoutedEventArgs e)
        {
            bool connectionState = CheckConnection();
            string message =  connectionState ?
                Properties.Resources.ConnectionIsSet : Properties.Resources.CouldNotConnectToServer;
            MessageBox.Show(message, UICommon.Properties.Resources.ConvertionNccDatabase);
        }

        private void CloseHandler(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void ConvertHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The license is checked against the selected folder before any database contact.
            // PrepareConversion initializes services with the connection strings, and it runs only
            // once the server has proved reachable.
            if(!ValidateLicense())
            {
                return;
            }

            if (!CheckConnection())
            {
                MessageBox.Show(Properties.Resources.CouldNotConnectToSqlServerWithSettings, Properties.Resources.Error);
                return;
            }
            if (!PrepareConversion())
            {
                MessageBox.Show(Properties.Resources.CriticalError, Properties.Resources.Error);
                return;
            }

            // Collapsing hides the window but keeps it open while the progress window is shown.
            // From the point where ConversionStarted is set, the process exit code becomes 0.
            Visibility = Visibility.Collapsed;
            ConversionStarted = true;
            var convertProgress = new ConvertingProgressModel(settingsModel.DosNccFolder, settingsModel.ConnectionString,
                                                              Dispatcher);
            
            // BeginInvoke runs Convert on a thread-pool thread, and the model has been given this
            // window's Dispatcher. ShowDialog blocks this handler until the progress window is
            // closed, which it cannot be before completion.
            new Action(convertProgress.Convert).BeginInvoke(null, null);
            new ConvertingProgressWindow(convertProgress).ShowDialog();

            btnClose.Content = Properties.Resources.close;
            // Closing the main window raises the Closed event that the application turns into
            // shutdown.
            Close();
        }

        /// <summary>
        /// The application's Closed handler reads this flag to choose the exit code.
        /// </summary>
        public bool ConversionStarted { get; private set; }

        private bool PrepareConversion()
        {
            try
            {
                
                // Any failure here, including creating the data catalog, is logged and turned into
                // false, which the caller reports as a critical error.
                ServiceLocatorManager.InitializeConverterPrototype(settingsModel.ConnectionString, 
                    settingsModel.JournalsConnectionString);

                // если каталог с файлами записи журналов пустой - создаем каталог по умолчанию
                if (!Directory.Exists(ApplicationCatalogConstants.ConverterDataCatalog))
                {
                     Directory.CreateDirectory(ApplicationCatalogConstants.ConverterDataCatalog);
                }

            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
                return false;
            }
            return true;
        }
        private void SelectFolder(object sender, ExecutedRoutedEventArgs e)
        {
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
                                          {
                                              Description = Properties.Resources.SelectDatabaseFolder, 
                                              ShowNewFolderButton = false, 
                                              RootFolder = Environment.SpecialFolder.MyComputer
                                          };
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                settingsModel.DosNccFolder = folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// The method reads lantevan.reg from the chosen folder, plus a second one from its DB
        /// subfolder when that file exists. A parse failure of either file shows the no-license
        /// message. Both numbers must equal the network number given at startup. For example, with
        /// 12 passed in, a root file for 12 and a DB file for 15 fail, while a root file for 12 and
        /// no DB file pass.
        /// </summary>
        private bool ValidateLicense()
        {
            var licenseParser = new LicenseRegFileParser();
            LicenseInfo licenseInfo = null;
            LicenseInfo licenseInfoDb = null;
            try
            {
                licenseInfo = licenseParser.Parse(Path.Combine(settingsModel.DosNccFolder, "lantevan.reg"));

                string dbLocalization = Path.Combine(settingsModel.DosNccFolder, "DB", "lantevan.reg");
                if(File.Exists(dbLocalization))
                {
                    licenseInfoDb = licenseParser.Parse(dbLocalization);
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
                MessageBox.Show(Properties.Resources.NoValidLicenseFileForNetwork, Properties.Resources.Error);
                return false;
            }
            if (networkNumber != licenseInfo.NetworkInformation.NetworkNumber ||
                (licenseInfoDb != null && networkNumber != licenseInfoDb.NetworkInformation.NetworkNumber))
            {
                MessageBox.Show(string.Format(Properties.Resources.NoValidLicenseWithNumberFileForNetwork, networkNumber),
                                Properties.Resources.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// инициализируем событие открытия формы для возможности изменения параметров запуска
        /// ConverterRunMutex, который создан кверей для запуска 
        /// найденного при запуске процесса (этот найденный процесс инициализировал запуск 2го и выход)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Standalone runs skip the signal entirely.
            if (IsStandalone)
            {
                return;
            }

            try
            {
                // The name has to match exactly the name under which the event was created;
                // OpenExisting throws if no such handle exists.
                const string ConverterMutexName = @"ConverterRunMutex_{2AA38677-EED7-422B-9E88-1604CAF64B87}";
                // находим мьютекс, который создал переданный процесс
                EventWaitHandle waitHandle = EventWaitHandle.OpenExisting(ConverterMutexName);
                waitHandle.Set();
            }
            catch(Exception ex)
            {
                // A failure to open or set the event is only logged; the window stays open and
                // usable.
                WinNccLogger.WriteError(ex, "Converter");
            }
        } 

        #endregion Methods 
    }
}
