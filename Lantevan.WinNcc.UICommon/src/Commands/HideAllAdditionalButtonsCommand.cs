using Lantevan.WinNcc.UICommon.CustomControl;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Команда очищает все дополнительные кнопки у диалогового окна
	/// </summary>
	public class HideAllAdditionalButtonsCommand : CommandBase
	{
		/// <see cref="HideAllAdditionalButtonsCommand"/>
		public HideAllAdditionalButtonsCommand()
		{
			ParameterType = CommandParameterType.None;
		}

		/// <see cref="CommandBase"/>
		protected override bool CanExecuteCommand(object parameter)
		{
			var ctrl = parameter as CustomListBox;
			if (ctrl == null) return false;
			// Can execute only when the argument is a CustomListBox that still shows extra
			// buttons.
			return ctrl.VisibleItems > 0;
		}

		/// <see cref="CommandBase"/>
		protected override void ExecuteCommand(object parameter)
		{
			var ctrl = parameter as CustomListBox;
			if (ctrl == null) return;

			if (ctrl.VisibleItems > 0)
			{
				// Setting the count to 0 hides every extra button, and the redraw is forced so the
				// change shows at once.
				ctrl.VisibleItems = 0;
				ctrl.InvalidateVisual();
			}
		}
	}
}
