/*
 * Opens the session audit log in a separate modeless window. The view model is resolved from the
 * Unity container under the name "SessionLog" and becomes the DataContext of a
 * SessionLogPresenter, which is used as the window content.
 */
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Presenters;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Unity;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда журнала сеанса.
    /// </summary>
    public class ShowSessionLogCommand : CommandBase
    {
        protected override void ExecuteCommand(object parameter)
        {
            var window = new Window();
            var viewModel = WinNcc.Factories.ModelsFactory.Container.Resolve<SessionLogViewModel>("SessionLog");
            var presenter = new SessionLogPresenter {DataContext = viewModel};            
            // The owner is the currently active application window, or null when none is active.
            window.Owner = Application.Current.Windows.Cast<Window>().Where(window1 => window1.IsActive).FirstOrDefault();
            window.Content = presenter;
            window.ShowInTaskbar = false;
            window.Title = Resources.AuditJournal;
            window.Height = 600;
            window.Width = 800;
            window.Show();
        }
    }
}
