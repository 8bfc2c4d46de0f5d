using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.ViewModels;
using System;
using System.ComponentModel;

namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Something that runs a server operation and exposes its progress log. RequestId matches the
    /// Guid returned by the IClientService call.
    /// </summary>
    public interface IOperationLogSourceViewModel : IViewModel, INotifyPropertyChanged
    {
        // Вернем ViewModel, ассоциированный с сообщениями операции
        IOperationLogViewModel OperationLogViewModel
        {
            get;
        }

        // Заголовок операции
        string OperationTitle
        {
            get;
        }

        // Id запроса на операцию
        Guid RequestId
        {
            get;
        }
    }
}
