/*
 * Defines the window contracts returned by the dialog service. IWinNccWindow carries a Guid
 * identity, an active flag, Close, and a nullable result. IDialog adds window events, position,
 * size, state, owner and the bound view model. It also adds ShowDialog, which returns a nullable
 * bool, and ShowWindow, which returns nothing.
 */
using System;
using System.ComponentModel.Design;
using System.Windows;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Dialogs
{
    public interface IWinNccWindow
    {
        Guid Id
        {
            get;
            set;
        }

        bool IsActive
        {
            get;
        }

        void Close();

        // ReSharper disable once InconsistentNaming
        void SetDialogResult(bool? result);
    }

    public interface IDialog : IWinNccWindow
    {
        event EventHandler Closed;
        event System.ComponentModel.CancelEventHandler Closing;
        event RoutedEventHandler Loaded;
        double Height { get; set; }

        bool IsModal
        {
            get;
        }

        double Left { get; set; }

        Window Owner { get; }

        double Top { get; set; }

        IViewModel ViewModel
        {
            get;
        }

        double Width { get; set; }

        #region NavigationFramework

        WindowState WindowState
        {
            get;
            set;
        }

        #endregion NavigationFramework

        /// <summary>
        /// Redeclared with new, so IDialog has its own Close; an implicit public Close on a class
        /// satisfies both this and IWinNccWindow.Close.
        /// </summary>
        new void Close();

        bool? ShowDialog(Lantevan.WinNcc.UICommon.ViewModels.Dialogs.DialogPageViewModel model);

        void ShowWindow(Lantevan.WinNcc.UICommon.ViewModels.Dialogs.DialogPageViewModel model);
    }

}
