using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards;
using Unity;
using Lantevan.WinNcc.UICommon.Helpers;


namespace Lantevan.WinNcc.UICommon.Dialogs
{
	/// <summary>
	/// Service for showing dialogs, windows and wizards.
	/// </summary>
	public class DialogService : IDialogService
	{
    	#region Fields


        /// <summary>
        /// Open non-modal windows keyed by window cookie, so showing the same cookie again reuses
        /// the window. Entries are removed when the window closes.
        /// </summary>
        private readonly Dictionary<string, IDialog> nonModalWindows = new Dictionary<string, IDialog>();


        #endregion


        #region Methods


        /// <summary>
        /// Sets the dialog result of the active window and closes it.
        /// </summary>
        /// <param name="dialogResult">Dialog result of the window.</param>
        public void SetDialogResultForActiveWindow(bool? dialogResult)
        {
            Window activeWindow = GetActiveWindow();

            if (activeWindow == null)
            {
                activeWindow = System.Windows.Application.Current.MainWindow;
            }

            if (activeWindow is IDialog)
            {
                IDialog activeDialog = activeWindow as IDialog;

                // A non-modal dialog is closed without a dialog result; setting DialogResult is
                // only valid on a window shown modally.
                if (!activeDialog.IsModal)
                {
                    activeWindow.Close();
                    return;
                }
            }

            // The main window is never closed from here.
            if (activeWindow != null && activeWindow is IWinNccWindow && ((IWinNccWindow)activeWindow).Id != WindowManager.MainWindowId)
            {
                activeWindow.DialogResult = dialogResult;
                activeWindow.Close();
            }
        }

        /// <summary>
        /// Closes the active wizard with a negative result.
        /// </summary>
        public void CloseActiveWizard()
        {
            Window activeWindow = GetActiveWindow();
            var wizard = activeWindow as WizardDialog;
            if (wizard != null)
            {
                activeWindow.DialogResult = false;
            }
        }

        /// <summary>
        /// Creates a dialog for the view model.
        /// </summary>
        /// <param name="model">Dialog view model.</param>
        /// <returns>IDialog.</returns>
        public IDialog CreateDialog(DialogPageViewModel model)
        {
            return InitializeDialog(model);
        }

        /// <summary>
        /// Finds an open non-modal window by its cookie.
        /// </summary>
        /// <param name="windowCookie">Cookie of the window.</param>
        /// <returns>The window, or null if there is none.</returns>
        public IDialog FindWindow(string windowCookie)
        {
            // Throws if the cookie is null, because Dictionary rejects null keys.
            if (!this.nonModalWindows.ContainsKey(windowCookie))
            {
                return null;
            }

            return this.nonModalWindows[windowCookie];
        }

        /// <summary>
        /// Shows a modal dialog.
        /// </summary>
        /// <param name="model">Dialog view model.</param>
        /// <returns>Dialog result of the window.</returns>
        public bool? ShowDialog(DialogPageViewModel model)
        {
            return InitializeDialog(model).ShowDialog(model);
        }

        /// <summary>
        /// Shows a modal dialog for the view model.
        /// </summary>
        /// <param name="model">Content view model.</param>
        /// <returns>Dialog result of the window.</returns>
        public bool? ShowDialog(IViewModel model)
        {
            return ShowDialog(new DialogPageViewModel { ContextView = model });
        }

        /// <summary>
        /// Shows a message box.
        /// </summary>
        /// <param name="message">Text of the message.</param>
        /// <param name="caption">Caption of the window.</param>
        /// <param name="buttons">Buttons to show.</param>
        /// <returns>Result of the message box.</returns>
        public bool? ShowMessageBox(string message, string caption,
            MessageBoxButton buttons = MessageBoxButton.OK)
        {
            return CustomMessageBox.Show(message, caption, buttons);
        }

        /// <summary>
        /// Shows a non-modal window.
        /// </summary>
        /// <param name="model">Dialog view model.</param>
        public void ShowWindow(DialogPageViewModel model)
        {
            IDialog dialog;

            // A window without a cookie is never tracked, so each call opens a new one.
            if (string.IsNullOrEmpty(model.WindowCookie) || !this.nonModalWindows.ContainsKey(model.WindowCookie))
            {
                dialog = this.InitializeDialog(model);
                if (!string.IsNullOrEmpty(model.WindowCookie))
                {
                    this.nonModalWindows.Add(model.WindowCookie, dialog);
                    dialog.Closed += this.NonModalWindowClosed;
                }
            }
            else
            {
                dialog = this.nonModalWindows[model.WindowCookie];
            }

            try
            {
                // Display errors are logged, not thrown, so callers do not fail when a window
                // cannot be shown.
                dialog.ShowWindow(model);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Presentation");
            }
        }

        /// <summary>
        /// Shows a non-modal window.
        /// </summary>
        /// <param name="model">Content view model.</param>
        /// <param name="windowCookie">Cookie of the window.</param>
        public void ShowWindow(IViewModel model, string windowCookie)
        {
            this.ShowWindow(new DialogPageViewModel { ContextView = model, WindowCookie = windowCookie });
        }

        /// <summary>
        /// Sets the dialog result of the window with the given id.
        /// </summary>
        /// <param name="windowId">Id of the window.</param>
        /// <param name="dialogResult">Dialog result; null closes the window.</param>
        public void SetDialogResultForWindow(Guid windowId, bool? dialogResult)
        {
            if (Application.Current != null)
            {
                var window = Application.Current.Windows.OfType<IWinNccWindow>().FirstOrDefault(x => x.Id == windowId);
                if (window != null)
                {
                    if (!dialogResult.HasValue)
                    {
                        window.Close();
                    } 
                    else
                    {
                        window.SetDialogResult(dialogResult);
                    }
                }
            }
        }

        /// <summary>
        /// Shows a wizard.
        /// </summary>
        /// <param name="model">Wizard view model.</param>
        /// <returns>Dialog result of the wizard.</returns>
        public bool? ShowWizard(WizardViewModel model)
        {
            return new WizardDialog().ShowDialog(model);
        }

        /// <summary>
        /// Creates and prepares a dialog window.
        /// </summary>
        /// <param name="model">Dialog view model.</param>
        /// <returns></returns>
        private IDialog InitializeDialog(DialogPageViewModel model)
        {
            var dialog = ModelsFactory.Container.Resolve<IDialog>();
            // Callers other than FindWindow get null back when the container yields no dialog or
            // the model is null; ShowDialog would then throw.
            if (dialog == null || model == null)
            {
                return null;
            }

            Window window = dialog as Window;

            if (window != null && model.ContextView != null)
            {
                AutomationProperties.SetAutomationId(window, model.ContextView.GetHash());
            }

            dialog.Id = model.DialogId;

            RoutedEventHandler handler = null;
            // The handler removes itself after the first Loaded event, so the initial focus is set
            // only once.
            handler = (sender, args) =>
            {
                DependencyObject parent = dialog as DependencyObject;
                TextBox textBoxFocused = VisualHelper.FindVisualChild<TextBox>(parent);
                if (textBoxFocused != null)
                {
                    FocusManager.SetFocusedElement(parent, textBoxFocused);
                }
                dialog.Loaded -= handler;
            };

            dialog.Loaded += handler;

            if (dialog is Window)
            {
                var dialogWindow = (dialog as Window);
                EventHandler activatedHandler = null;
                // Focus is set again on first activation, because focus set on Loaded can be lost
                // when the window activates. The model's default element is focused first, then
                // the first TextBox found.
                activatedHandler = (sender, args) =>
                {
                    dialogWindow.Focus();
                    SetDefaultFocus(model);
                    DependencyObject parent = dialog as DependencyObject;
                    TextBox textBoxFocused = VisualHelper.FindVisualChild<TextBox>(parent);
                    if (textBoxFocused != null)
                    {
                        FocusManager.SetFocusedElement(parent, textBoxFocused);
                    }
                    dialogWindow.Activated -= activatedHandler;
                };

                dialogWindow.Activated += activatedHandler;
            }
            return dialog;
        }

        private void NonModalWindowClosed(object sender, EventArgs e)
        {
            var nonModalWindow = (IDialog)sender;

            // Unsubscribing stops the closed window from staying referenced by this service.
            nonModalWindow.Closed -= this.NonModalWindowClosed;

            if (((IDialog)sender).ViewModel is DialogPageViewModel)
            {
                string windowCookie = (((IDialog)sender).ViewModel as DialogPageViewModel).WindowCookie;
                if (!string.IsNullOrEmpty(windowCookie))
                {
                    this.nonModalWindows.Remove(windowCookie);
                }
            }
        }

        /// <summary>
        /// Gets the active window of the application.
        /// </summary>
        /// <returns></returns>
        public Window GetActiveWindow()
        {
            if (Application.Current != null)
            {
                return Application.Current.Windows.Cast<Window>().Where(window => window.IsActive).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Selects all text of the focused element.
        /// </summary>
        /// <param name="defaultFocusedElement"></param>
        private void SelectAllTextForFocusedElement(IInputElement defaultFocusedElement)
        {
            // TextBoxBase is checked before PasswordBox; PasswordBox does not derive from it, so
            // it needs its own branch.
            var passwordBox = defaultFocusedElement as PasswordBox;
            var textBox = defaultFocusedElement as TextBoxBase;
            if (textBox != null)
            {
                textBox.SelectAll();
                return;
            }
            if (passwordBox != null)
            {
                passwordBox.SelectAll();
            }
        }

        /// <summary>
        /// Sets the focus to the default element.
        /// </summary>
        /// <param name="model"></param>
        private void SetDefaultFocus(DialogPageViewModel model)
        {
            if ((model == null) || (model.ContextView == null) || (model.ContextView.DefaultFocusedElement == null))
                return;
            // Focus is cleared first so the default element gets a fresh focus change.
            Keyboard.ClearFocus();
            var element = model.ContextView.DefaultFocusedElement;
            if (model.ContextView.IsSelectAllTextForDefaultFocusedElement)
                SelectAllTextForFocusedElement(element);
            element.Focus();
        }
        
		#endregion
	}
}
