using Lantevan.WinNcc.UICommon.CustomControl;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Команда отображения скрытых кнопок
	/// </summary>
	public class ShowAdditionalButtonCommand : CommandBase
	{
		#region Constructor

		/// <summary>
		/// Конструктор
		/// </summary>
		public ShowAdditionalButtonCommand()
		{
			ParameterType = CommandParameterType.None;
		}

		#endregion Constructor

		#region Protected methods

		/// <summary>
		/// Определяет возможность выполнения команды
		/// </summary>
		/// <param name="parameter">Параметр команды</param>
		/// <returns>Признак, может ли команда быть выполнена</returns>
		protected override bool CanExecuteCommand(object parameter)
		{
			var listBox = parameter as CustomListBox;
			if (listBox == null)
				return false;

			// Enabled only while some items are still hidden.
			return (listBox.VisibleItems < listBox.Items.Count);
		}

		/// <summary>
		/// Выполняет команду
		/// </summary>
		/// <param name="parameter">Параметр</param>
		protected override void ExecuteCommand(object parameter)
		{
			var listBox = parameter as CustomListBox;

			if (listBox == null)
				return;

			if (listBox.VisibleItems <= listBox.Items.Count - 1)
			{
				// One more item per call; for example 3 of 5 visible becomes 4, and after a second
				// call the command disables itself. The redraw makes the change show at once.
				listBox.VisibleItems = listBox.VisibleItems + 1;
                listBox.InvalidateVisual();
            }
		}

		#endregion Protected methods
	}
}
