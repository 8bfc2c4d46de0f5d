using System.Windows.Input;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления окна первого запуска (своя сеть пуста): начальное развертывание сети или конвертация базы ЦУС.
    /// </summary>
    public class FirstStartViewModel : ViewModel
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public FirstStartViewModel()
        {
            ViewModelTemplate = "FirstStartTemplate";
            Name = Resources.ApplicationTitle;
            StartInitialNetworkDeploymentCommand = new StartInitialNetworkDeploymentCommand();
            ConvertDosNccDatabaseCommand = new ConvertDosNccDatabaseCommand();
        }

        /// <summary>
        /// Команда запуска мастера начального развертывания сети.
        /// </summary>
        public ICommand StartInitialNetworkDeploymentCommand { get; private set; }

        /// <summary>
        /// Команда конвертации базы данных ЦУС DOS.
        /// </summary>
        public ICommand ConvertDosNccDatabaseCommand { get; private set; }
    }
}
