using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Enums;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Аргументы события загрузки данных.
    /// </summary>
    public class DataLoadedEventArgs : EventArgs
    {
    }
}
