using System;
using System.IO;
using System.Windows;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Microsoft.Win32;
using Unity;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Окно загрузки файла лицензии при запуске, когда у своей сети нет лицензии.
    /// ShowDialog возвращает true, если сервер установил лицензию.
    /// </summary>
    public partial class LoadLicenseFilePresenter : DialogBase
    {
        public LoadLicenseFilePresenter()
        {
            InitializeComponent();
        }

        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                Multiselect = false,
                Filter = $"{Properties.Resources.LicenceFile} (*.drametec,*.reg)|*.drametec;*.reg|{Properties.Resources.AllFiles} (*.*)|*.*"
            };
            if (dialog.ShowDialog(this) == true)
            {
                boxFilePath.Text = dialog.FileName;
                // Load stays disabled until a file has been chosen. A cancelled dialog keeps the
                // previous path and button state.
                btnLoad.IsEnabled = true;
            }
        }

        private void OnLoadClick(object sender, RoutedEventArgs e)
        {
            // The service is resolved outside the try, so a resolution failure is not caught by
            // the handler below.
            var service = ModelsFactory.Container.Resolve<IClientService>();
            bool success;
            try
            {
                var content = new LicenseContent
                {
                    Content = File.ReadAllBytes(boxFilePath.Text),
                    SessionId = service.SessionId
                };
                success = service.UpdateLicense(content).Success;
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                WinNccLogger.WriteError(ex, "Presentation");
                success = false;
            }

            if (!success)
            {
                // The window stays open, so another file can be chosen.
                CustomMessageBox.Show(Properties.Resources.FileIsDamagedOrDoesNotContainLlicenseInformation, Title);
                return;
            }

            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
