using System.ComponentModel;
using System.Windows;

using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels.Dialogs
{
	/// <summary>
	/// Представляет модель диалоговую окна, отображаемого в данный момент.
	/// </summary>
	public class DialogPageViewModel : DialogViewModelBase
	{
		#region Constructors

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DialogPageViewModel" />.
		/// </summary>
		public DialogPageViewModel()
		{
			// OK and Cancel can run only when the command parameter is a Window, so a binding that
			// passes anything else leaves the buttons disabled.
			this.OkCommand.CanExecuteDelegate = o => o is Window;
			this.OkCommand.ExecuteDelegate = o => this.SetDialogResut(true);
			this.CancelCommand.CanExecuteDelegate = o => o is Window;
			this.CancelCommand.ExecuteDelegate = o => this.SetDialogResut(false);

			this.AcceptCommand.IsVisible = false;
			this.CanResize = true;
			this.SizeToContent = SizeToContent.Manual;

			// Buttons are added in this order, OK, Cancel, then Apply; Apply stays hidden until a
			// derived dialog makes it visible.
			this.Commands.Add(this.OkCommand);
			this.Commands.Add(this.CancelCommand);
			this.Commands.Add(this.AcceptCommand);

			this.ShowMaximizeButton = true;
			// An empty cookie means the window size is not saved to the configuration file.
			this.WindowCookie = string.Empty;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Получает объект команды <see cref="DelegateCommand" />, выполняющейния при нажатии на кнопку «Применить». 
		/// </summary>
		/// <value>Объект команды <see cref="DelegateCommand" />.</value>
		public DelegateCommand AcceptCommand
		{
			get
			{
				return this.acceptCommand;
			}
		}

		/// <summary>
		/// Получает объект команды <see cref="DelegateCommand" />, выполняющейния при нажатии на кнопку «Отмена».
		/// </summary>
		/// <value>Объект команды <see cref="DelegateCommand" />.</value>
		public DelegateCommand CancelCommand
		{
			get
			{
				return this.cancelCommand;
			}
		}

		/// <summary>
		/// Получает или задает модель представления диалога.
		/// </summary>
		public IViewModel ContextView
		{
			get
			{
				return this.contextView;
			}

			set
			{
				// The old listener is removed before the content is replaced, so a discarded
				// content model no longer drives this dialog's cursor.
				PropertyChangedEventManager.RemoveListener(this.contextView, this, "Cursor");
				this.contextView = value;

				if (this.contextView != null)
				{
					// The content gets the dialog's identifier so it can close its own window
					// through the dialog service.
					this.contextView.DialogId = this.DialogId;
					PropertyChangedEventManager.AddListener(this.contextView, this, "Cursor");
				}
			}
		}

		/// <summary>
		/// Получает или задает значение идентификатора диалога (используется посредством для выполнения события InputBindig).
		/// </summary>
		public string DialogIdentifier { get; set; }

		/// <summary>
		/// Получает или задает подвал диалога.
		/// </summary>
		public IViewModel FooterView { get; set; }

		/// <summary>
		/// Получает объект команды <see cref="DelegateCommand" />, выполняющейния при нажатии на кнопку «Ок». 
		/// </summary>
		/// <value>Объект команды <see cref="DelegateCommand" />.</value>
		public DelegateCommand OkCommand
		{
			get
			{
				return this.okCommand;
			}
		}

		/// <summary>
		/// Получает или задает значение, определяющее режим выравнивания размера окна по содержимому.
		/// </summary>
		public SizeToContent SizeToContent { get; set; }

		/// <summary>
		/// Получает или задает представление статуса, расположенного в нижней части диалога.
		/// </summary>
		public IViewModel StatusView { get; set; }

		/// <summary>
		/// Получает или задает значение cookie окна, используемое при сохранения размеров окна в конфигурационный файл, 
		/// если задано пустое значение, то настройки размера окна не сохраняются.
		/// </summary>
		public string WindowCookie { get; set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Задает значение, возвращаемое диалоговым окном (при необходимости закрывает окно).
		/// </summary>
		/// <param name="dialogResult">Возвращаемое значение.</param>
		public void SetDialogResut(bool? dialogResult)
		{
			// A true or false result closes the window through the service; which window is closed
			// depends only on the identifier.
			this.DialogService.SetDialogResultForWindow(this.DialogId, dialogResult);
		}

		#endregion

		#region Overriden methods

		/// <summary>
		/// Вызывается, когда свойство Cursor дочернего контекста модели представления было изменено.
		/// </summary>
		/// <param name="sender">Отправитель события.</param>
		/// <param name="propertyChangedEventArgs">Аргументы события.</param>
		protected override void OnChildPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (propertyChangedEventArgs.PropertyName == "Cursor")
			{
				// The content's cursor is copied to the dialog, so for example a wait cursor set
				// by the content shows over the whole window.
				this.Cursor = ((IViewModel)sender).Cursor;
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Предоставляет инструментарий для отображения представлений в диалоговых окнах.
		/// </summary>
		protected readonly IDialogService DialogService = ModelsFactory.Container.Resolve<IDialogService>();

		private readonly DelegateCommand acceptCommand = new DelegateCommand { Name = Resources.Apply };
		private readonly DelegateCommand cancelCommand = new DelegateCommand { Name = Resources.cancel };
		private readonly DelegateCommand okCommand = new DelegateCommand { Name = Resources.Ok };
		private IViewModel contextView;

		#endregion
	}
}
