using System;
using System.Windows;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Представляет базовую модель представления диалогового окна.
	/// </summary>
	public abstract class DialogViewModelBase : ViewModel
	{
		#region Fields

		private string dialogIcon = "imgApplication_title";
		private string dialogTitle = Resources.ApplicationTitle;
		/// <summary>
		/// Default dialog size is 800 by 600; derived dialogs replace it in their constructor, as
		/// the blocking dialog does with 420 by 240.
		/// </summary>
		private Size size = new Size(800.0, 600.0);

		#endregion

		#region Constructors

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DialogViewModelBase" />.
		/// </summary>
		public DialogViewModelBase()
		{
			// Each instance gets a fresh identifier, which the derived dialog page passes to its
			// content model and to the dialog service to find the window to close.
			DialogId = Guid.NewGuid();
			ShowCloseButton = true;
			ShowTitleIcon = true;
			UseEnterForOKCommand = true;
			// Enter runs the OK command and Esc runs the Cancel command by default; a derived
			// dialog turns these off when those keys must not close it.
			UseEscapeForCancelCommand = true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Получает или задает значение, указывающее необходимость изменения размера окна.
		/// </summary>
		public bool CanResize { get; set; }

		/// <summary>
		/// Получает или задает значение иконки, отображаемой в заголовке диалогового окна.
		/// </summary>
		public string DialogIcon
		{
			get
			{
				return dialogIcon;
			}
			set
			{
				dialogIcon = value;
			}
		}

		/// <summary>
		/// Получает или задает значение заголовка.
		/// </summary>
		public string DialogTitle
		{
			get
			{
				return dialogTitle;
			}
			set
			{
				dialogTitle = value;
				// Only the title raises a change notification, so changing the icon or size after
				// the window is shown will not update a bound view.
				Notify("DialogTitle");
			}
		}

		/// <summary>
		/// Получает или задает значение минимальной высоты.
		/// </summary>
		public int MinHeight { get; set; }

		/// <summary>
		/// Получает или задает значение минимальной ширины.
		/// </summary>
		public int MinWidth { get; set; }

		/// <summary>
		/// Получает или задает значение видимости кнопки закрытия окна диалога.
		/// <value>
		///   <c>true</c> - кнопка закрытия отображается,
		///   <c>false</c> - кнопка закрытия не отображается.
		/// </value>
		/// </summary>
		public bool ShowCloseButton { get; set; }

		/// <summary>
		/// Получает или задает значение, показывать ли градиентный фон диалога.
		/// </summary>
		public bool ShowGradientBackground { get; set; }

		/// <summary>
		/// Получает или задает значение видимости кнопки максимизации окна диалога.
		/// <value>
		///   <c>true</c> - кнопка максимизации отображается,
		///   <c>false</c> - кнопка максимизации не отображается.
		/// </value>
		/// </summary>
		public bool ShowMaximizeButton { get; set; }

		/// <summary>
		/// Получает или задает значение видимости кнопки сворачивания окна диалога.
		/// <value>
		///   <c>true</c> - кнопка сворачивания отображается,
		///   <c>false</c> - кнопка сворачивания не отображается.
		/// </value>
		/// </summary>
		public bool ShowMinimizeButton { get; set; }

		/// <summary>
		/// Получает или задает значение иконки, отображаемой в заголовке диалогового окна.
		/// <value>
		///   <c>true</c> - иконка отображается,
		///   <c>false</c> - иконка не отображается.
		/// </value>
		/// </summary>
		public bool ShowTitleIcon { get; set; }

		/// <summary>
		/// Получает или задает значение размера диалогового окна.
		/// </summary>
		public Size Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		/// <summary>
		/// Получает или задает значение выполнения команды OkCommand при нажатии клавиши Enter на диалоговом окне.
		/// <value>
		///   <c>true</c> - команда выполняется,
		///   <c>false</c> - в противном случае.
		/// </value>
		/// </summary>
		public bool UseEnterForOKCommand { get; set; }

		/// <summary>
		/// Получает или задает значение выполнения команды CancelCommand при нажатии клавиши Esc на диалоговом окне.
		/// <value>
		///   <c>true</c> - команда выполняется,
		///   <c>false</c> - в противном случае.
		/// </value>
		/// </summary>
		public bool UseEscapeForCancelCommand { get; set; }

		#endregion
	}
}
