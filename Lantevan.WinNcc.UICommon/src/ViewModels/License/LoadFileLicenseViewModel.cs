using System.IO;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;
using Microsoft.Win32;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    /// <summary>
    /// Модель представления загрузки файла лицензии: выбранный файл сразу проверяется сервером.
    /// </summary>
    public class LoadFileLicenseViewModel : DtoObjectViewModel
    {
        private string fileLicensePath;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="context">Контекст.</param>
        public LoadFileLicenseViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "LoadFileLicenseTemplate";
            ChooseFileCommand = new DelegateCommand { ExecuteDelegate = OnChooseFile };
        }

        /// <summary>
        /// Команда выбора файла лицензии.
        /// </summary>
        public ICommand ChooseFileCommand { get; private set; }

        /// <summary>
        /// Путь к файлу лицензии; при задании файл проверяется сервером.
        /// </summary>
        public string FileLicensePath
        {
            get
            {
                return fileLicensePath;
            }

            set
            {
                fileLicensePath = value;
                // An empty or null path clears the result without calling the server. Any other
                // path is read and checked right inside the setter, so a missing or unreadable
                // file throws from this assignment after the field already holds the new path.
                LicenseCheckResult = string.IsNullOrEmpty(value)
                    ? null
                    : service.CheckLicense(new LicenseContent { Content = File.ReadAllBytes(value), SessionId = service.SessionId });
                // All three names are raised because IsFileLicenseChoose is computed from
                // LicenseCheckResult and has no setter of its own to notify.
                Notify("FileLicensePath");
                Notify("LicenseCheckResult");
                Notify("IsFileLicenseChoose");
            }
        }

        /// <summary>
        /// Результат проверки выбранного файла лицензии.
        /// </summary>
        public LicenseInfoAfterCheck LicenseCheckResult { get; private set; }

        /// <summary>
        /// Выбран файл, прошедший проверку.
        /// </summary>
        public bool IsFileLicenseChoose
        {
            // A result that carries a non-empty ErrorMessage counts as not chosen, so a file the
            // server rejected leaves this false.
            get { return LicenseCheckResult != null && string.IsNullOrEmpty(LicenseCheckResult.ErrorMessage); }
        }

        private void OnChooseFile(object parameter)
        {
            var dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                Multiselect = false,
                Filter = string.Format("{0} (*.drametec,*.reg)|*.drametec;*.reg|{1} (*.*)|*.*", Resources.LicenceFile, Resources.AllFiles)
            };

            // ShowDialog returns a nullable bool, and only an explicit true assigns the path.
            // Cancel or close keeps the previous file and its check result.
            if (dialog.ShowDialog() == true)
            {
                FileLicensePath = dialog.FileName;
            }
        }
    }
}
