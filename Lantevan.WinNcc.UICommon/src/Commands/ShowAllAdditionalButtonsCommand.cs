using Lantevan.WinNcc.UICommon.CustomControl;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Команда отображения скрытых кнопок
	/// </summary>
	public class ShowAllAdditionalButtonsCommand : CommandBase
	{
		#region Constructor

		/// <summary>
		/// Конструктор
		/// </summary>
		public ShowAllAdditionalButtonsCommand()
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
				// Reveals everything in one step; for example 3 of 5 visible becomes 5, after
				// which CanExecuteCommand returns false.
				listBox.VisibleItems = listBox.Items.Count;
				listBox.InvalidateVisual();
            }
		}

		#endregion Protected methods
	}
}
