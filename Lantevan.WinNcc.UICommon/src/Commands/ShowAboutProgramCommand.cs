/*
 * Shows the About window modally, without a taskbar entry, centred on the application window that
 * is currently active.
 */
using System.Linq;
using System.Windows;

namespace Lantevan.WinNcc.UICommon.Commands
{
	using Lantevan.WinNcc.UICommon.Presenters;

	/// <summary>
	/// Команда отображения окна о программе
	/// </summary>
	public class ShowAboutProgramCommand : CommandBase
	{
		#region Protected methods

		/// <summary>
		/// Выполняет команду
		/// </summary>
		/// <param name="parameter">Параметр</param>
		protected override void ExecuteCommand(object parameter)
		{
			// Owner is the first active window in Application.Current.Windows, or null when no
			// window is active.
			var presenter = new AboutProgramPresenter
			{
				ShowInTaskbar = false,
				Owner =
					Application.Current.Windows.OfType<Window>()
						.Where(w => w.IsActive)
						.FirstOrDefault(),
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			};

			presenter.ShowDialog();
		}

		#endregion Protected methods
	}
}
