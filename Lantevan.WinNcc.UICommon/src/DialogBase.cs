/*
 * Base window for dialogs that, once its native handle exists, shows or hides the minimize,
 * maximize and close buttons and the title icon according to a DialogViewModelBase data context.
 * It does this by editing the Win32 window style bits. It also exposes helpers to bring a window
 * to the front by its title, close a dialog whether or not it was shown modally, and find the
 * active or main window.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Lantevan.WinNcc.UICommon.Dialogs;

namespace Lantevan.WinNcc.UICommon
{
    public class DialogBase : Window, IWinNccWindow
    {
        #region Constants

        private const int CloseBox = 0x80000; // constant for hiding close button

        private const int ExDlgModalFrame = 0x00000001; // constant for hiding icon

        /// <summary>
        /// Index used with GetWindowLong and SetWindowLong to read or write the extended window
        /// style.
        /// </summary>
        private const int GwlExStyle = -20;

        /// <summary>
        /// Index used with GetWindowLong and SetWindowLong to read or write the basic window style.
        /// </summary>
        private const int GwlStyle = -16;

        private const int MaximizeBox = 0x10000; // constant for hiding maximize button

        private const int MinimizeBox = 0x20000; // constant for hiding minimize button

        #endregion

        #region Properties

        public Guid Id { get; set; }

        /// <summary>
        /// Получает значение, указывающие была ли отображена кнопка закрытия для данного окна
        /// </summary>
        protected bool ShowCloseButton { get; private set; }

        #endregion Properties

        #region Methods

        #region Public Methods

        /// <summary>
        /// Сделать окно активным для пользователя, поверх остальных
        /// </summary>
        /// <param name="windowTitle">Заголовок окна</param>
        public static void SetForegroundWindow(string windowTitle)
        {
            // With a null class name, FindWindow matches any top-level window whose title equals
            // windowTitle exactly, and it returns 0 when none is found.
            int hwnd = FindWindow(null, windowTitle);
            SetForegroundWindow(hwnd);
        }

        /// <summary>
        /// Setting DialogResult throws InvalidOperationException when the window was not opened
        /// with ShowDialog. In that case the window is closed instead, so the same call ends both
        /// modal and modeless dialogs.
        /// </summary>
        public void SetDialogResult(bool? result)
        {
            try
            {
                DialogResult = result;
            }
            catch (Exception)
            {
                Close();
            }
        }

        #endregion Public Methods

        #region Protected Methods

        protected Window GetActiveWindow()
        {
            // Prefers the window that currently has focus. If none is active, for example while
            // the application is in the background, it falls back to the window whose DataContext
            // is MainView. The result can still be null.
            Window activeWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive);

            if (activeWindow == null)
            {
                activeWindow = Application.Current.Windows.OfType<Window>()
                   .FirstOrDefault(window => window.DataContext is ViewModels.MainView);
            }

            return activeWindow;
        }

        /// <summary>
        /// The native handle exists only from SourceInitialized onward, so the style bits are
        /// applied here and not in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            if (this.DataContext is ViewModels.DialogViewModelBase)
            {
                var dlgModel = this.DataContext as ViewModels.DialogViewModelBase;

                this.SetWindowStyle(dlgModel.ShowMinimizeButton,
                                       dlgModel.ShowMaximizeButton,
                                       dlgModel.ShowCloseButton,
                                       dlgModel.ShowTitleIcon);
            }
        }

        /// <summary>
        /// Установить стиль окна: видимость кнопок Min, Мax и иконки
        /// </summary>
        /// <param name="showMinimize">Кнопка Min</param>
        /// <param name="showMaximize">Кнопка Max</param>
        /// <param name="showCloseBox">Кнопка Close</param>
        /// <param name="showTitleIcon">Иконка приложения</param>
        protected void SetWindowStyle(bool showMinimize = true,
                                          bool showMaximize = true,
                                          bool showCloseBox = true,
                                          bool showTitleIcon = true)
        {
            // Records the close-button choice for derived dialogs, then reads the current style
            // once, sets or clears each button bit, and writes it back in one call at the end.
            this.ShowCloseButton = showCloseBox;
            IntPtr wnd = new WindowInteropHelper(this).Handle;
            int windowStyles = GetWindowLong(wnd, GwlStyle);

            if (showMaximize)
            {
                windowStyles |= MaximizeBox;
            }
            else
            {
                windowStyles &= ~MaximizeBox;
            }

            if (showMinimize)
            {
                windowStyles |= MinimizeBox;
            }
            else
            {
                windowStyles &= ~MinimizeBox;
            }

            if (showCloseBox)
            {
                windowStyles |= CloseBox;
            }
            else
            {
                windowStyles &= ~CloseBox;
            }

            // Hiding the icon adds the modal-frame extended style and clears Icon. With
            // showTitleIcon true, the extended style is left as it is, so an icon hidden earlier
            // is not restored.
            if (!showTitleIcon)
            {
                int exStyle = GetWindowLong(wnd, GwlExStyle);
                SetWindowLong(wnd, GwlExStyle, exStyle | ExDlgModalFrame);
                Icon = null;
            }

            SetWindowLong(wnd, GwlStyle, windowStyles);
        }

        #endregion Protected Methods

        #endregion Methods

        #region **IWinNccWindow Explicit Implement**

        /// <summary>
        /// Explicit implementations forward to the Window members, so callers working through
        /// IWinNccWindow get the same behaviour.
        /// </summary>
        bool IWinNccWindow.IsActive
        {
            get
            {
                return this.IsActive;
            }
        }

        void IWinNccWindow.Close()
        {
            this.Close();
        }

        #endregion

        #region Win32 API Declarations

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern int FindWindow(string className, string windowName);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr handle, int index);

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern int SetForegroundWindow(int hwnd);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr handle, int index, int newLong);

        #endregion Win32 API Declarations
    }
}
