/*
 * Builds a fixed-size dialog whose only action quits the application. The content is a simple
 * message box, the window buttons and Cancel are hidden, and OK is renamed and rewired to shut
 * down.
 */
using System;
using System.Windows;

using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Предоставляет модель представления диалога блокирующего сообщения.
	/// </summary>
	public class BlockDialogPageViewModel : DialogPageViewModel
	{
		/// <summary>
		/// Инизиализирует новый экземпляр класса <see cref="BlockDialogPageViewModel"/>.
		/// </summary>
		public BlockDialogPageViewModel()
		{
			this.ContextView = new SimpleMessageBoxViewModel
			{
				ViewModelTemplate = "BlockingDialogTemplate",
				Name = Resources.BlockDialogPageViewModelName,
				Description = string.Format(Resources.BlockDialogPageViewModelDescription, Environment.NewLine)
			};
			this.DialogTitle = Resources.ApplicationTitle;

			// The base constructor has already turned on resizing and the maximize button, so
			// these assignments override it.
			this.CanResize = false;
			this.ShowMaximizeButton = false;
			this.ShowMinimizeButton = false;
			this.ShowCloseButton = false;
			this.Size = new Size(420.0, 240.0);

			this.CancelCommand.IsVisible = false;
			this.OkCommand.Name = Resources.CloseApplicationButtonDescription;
			// Replaces the base delegate that set the dialog result, so OK closes the whole
			// application rather than just the dialog.
			this.OkCommand.ExecuteDelegate = obj => Application.Current.Shutdown();
		}
	}
}
